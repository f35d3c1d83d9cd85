/*
 * Registers the user with the server. Awake reads the avatar and furniture code strings from the
 * param table, and Start sends both to the registration API. The scene moves on only when status
 * is 0.
 */
namespace Game
{
    public class TutorialRegistration : SceneBehaviour
    {
        /// <summary>
        /// These keys match the literal strings TutorialNavi1 uses, so that scene's values reach
        /// this one.
        /// </summary>
        public const string AVATAR_CODE_DATA = "AVATAR_CODE_DATA";
        public const string FUNITURE_CODE_DATA = "FUNITURE_CODE_DATA";

        private string m_AvatarServerCode;
        private string m_FurnitureServerCode;

        protected override void Awake()
        {
            base.Awake();

            if (this.ParamTable().ContainsKey(AVATAR_CODE_DATA))
            {
                this.m_AvatarServerCode = this.ParamTable<string>(AVATAR_CODE_DATA);
            }

            if (this.ParamTable().ContainsKey(FUNITURE_CODE_DATA))
            {
                this.m_FurnitureServerCode = this.ParamTable<string>(FUNITURE_CODE_DATA);
            }
        }

        void Start()
        {
            Network.Apis.Registration(m_AvatarServerCode, m_FurnitureServerCode, result2 =>
            {
                // サーバとの登録終了
                if (result2 != null && result2.status == 0)
                {
                    // A null result or nonzero status leaves the scene where it is, since no retry
                    // or error path is set here.
                    this.GotoNext(0, isAddHistory: false);
                }
            });
        }
    }
}
