using Game.UI;
using GameSystem.UI;

namespace Game.Page
{
    /// <summary>
    /// 投稿リストを管理する.
    /// </summary>
    public class PostContentFiller : ListContentFiller<PostItem, PostRoot.PostItemData>
    {
    }
}
