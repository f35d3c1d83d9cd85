using GameSystem.UI;
using UnityEngine;

namespace Game
{
    //宇宙人キャラクター分のキャラクタータイプフィラー
    public class AddAlienTypeContentFiller : ListContentFiller<AddAlienTypeItem, AddAlienGetNew.TypeItemData>
    {
    }
}
