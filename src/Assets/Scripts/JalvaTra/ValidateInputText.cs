/*
 * Filters characters typed into the InputField on the same object. Start hooks ValidateInput to
 * onValidateInput, and each added character comes back unchanged unless it is half of a surrogate
 * pair or falls in a combining-mark, private-use or unassigned Unicode category. In those cases
 * '\0' is returned, which InputField treats as not adding the character.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

namespace Game.Common.UI
{
    public class ValidateInputText : MonoBehaviour
    {
        InputField m_Input;

        void Start()
        {
            m_Input = GetComponent<InputField>();
            m_Input.onValidateInput += ValidateInput;
        }

        char ValidateInput(string text, int charIndex, char addedChar)
        {
            //サロゲートペアは対象外とする
            if (char.IsSurrogate(addedChar))
            {
                // Each half of a pair arrives on its own and is dropped, so characters outside the
                // Basic Multilingual Plane cannot be entered.
                addedChar = (char)0x00;
            }
            else
            {
                UnicodeCategory category = char.GetUnicodeCategory(addedChar);

                // 結合文字・私用領域・未割り当ての文字は制限する
                if (category == UnicodeCategory.NonSpacingMark ||
                    category == UnicodeCategory.SpacingCombiningMark ||
                    category == UnicodeCategory.EnclosingMark ||
                    category == UnicodeCategory.Surrogate ||
                    category == UnicodeCategory.PrivateUse ||
                    category == UnicodeCategory.OtherNotAssigned)
                {
                    addedChar = (char)0x00;
                }
            }

            return addedChar;
        }
    }
}
