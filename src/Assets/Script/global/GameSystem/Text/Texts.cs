/*
 * Static shortcuts into the TextManager singleton. Every text is looked up by three integers: the
 * Category value, the Family value and an id within them. The enums only supply those integers, so
 * their numbers, not their names, must match the text data. get and exists pass the integers
 * straight through, format feeds the looked-up text to string.Format, and the named helpers fix
 * the category and family.
 */
using UnityEngine;
using GameSystem.Pattern;
using GameSystem.Text;

namespace Game
{
    public static class Texts
    {
        //変更する際はTextManagerのDataRootIndexの部分も変更して下さい
        public enum Category
        {
            Common          = 0,
            Title           = 10,
            Update          = 20,
            Loading         = 30,
            RegistMail      = 40,
            Tutorial        = 50,
            Info            = 60,
            LoginBounus     = 70,
            Maintenance     = 80,
            MyPage          = 90,
            MainMenu        = 100,
            Status          = 110,
            BBS             = 120,
            Profile         = 130,
            RabbieHouse     = 140,
            Talk            = 150,
            Coorde          = 160,
            Room            = 170,
            ItemList        = 180,
            Quest           = 190,
            Town            = 200,
            Shop            = 210,
            ItemShop        = 220,
            Gacha           = 230,
            Rocket          = 240,
            FleaMarket      = 250,
            Mixir           = 260,
            Contest         = 270,
            Option          = 280,
            Mail            = 290,
            Friend          = 300,
            ItemDetail      = 310,
            ModelChange     = 320,
            AddAlien        = 330,
            PresentBox      = 340,

            SceneTitle      = 900,
            Error           = 1000,
        }

        /// <summary>
        /// These values are the second lookup integer and are also spaced by ten.
        /// </summary>
        public enum Family { Dialog = 0, Character = 10, Etc = 20, UI = 30, Format = 40, Scene = 50, Name = 60 }

        // Category.Title, Family.Etc のID
        public enum Etc
        {
            TutorialEntryMail_Comment       = 0,
            TutorialEntryMail_Regist_Title  = 1,
            TutorialEntryMail_Regist_Cancel = 2,
            TutorialEntryMail_Error0        = 3,
            TutorialEntryMail_Error1        = 4,
            TutorialEntryMail_Error2        = 5,
        }

        public static bool exists(Category category, Family family, int id)
        {
            return SingletonMonoBehaviour<TextManager>.Instance.ExistsText((int)category, (int)family, id);
        }

        public static string get(Category category, Family family, int id)
        {
            return SingletonMonoBehaviour<TextManager>.Instance.GetText((int)category, (int)family, id);
        }

        /// <summary>
        /// The coin, experience and gacha ticket labels are ids 0, 1 and 2 under Category.Common
        /// and Family.Name.
        /// </summary>
        public static string getCoinString()
        {
            return SingletonMonoBehaviour<TextManager>.Instance.GetText((int)Category.Common,(int)Family.Name,0);
        }
        public static string getExpString()
        {
            return SingletonMonoBehaviour<TextManager>.Instance.GetText((int)Category.Common, (int)Family.Name, 1);
        }
        public static string getGacheTicketString()
        {
            return SingletonMonoBehaviour<TextManager>.Instance.GetText((int)Category.Common, (int)Family.Name, 2);
        }

        /// <summary>
        /// Looks up the text under Family.Scene, with id defaulting to 0.
        /// </summary>
        public static string getSceneName(Category category,int id = 0)
        {
            return SingletonMonoBehaviour<TextManager>.Instance.GetText((int)category, (int)Family.Scene, id);
        }

        /// <summary>
        /// The looked-up text is the format string, so args must cover its placeholders or
        /// string.Format throws FormatException. A null text throws ArgumentNullException.
        /// </summary>
        public static string format(Category category, Family family, int id, params object[] args)
        {
            return string.Format(SingletonMonoBehaviour<TextManager>.Instance.GetText((int)category, (int)family, id), args);
        }
    }
}
