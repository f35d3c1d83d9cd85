/// <summary>
/// Shared by FineData, PetBaitData, QuestClearData and PresentboxReceiveData, so field changes
/// reach all of them.
/// </summary>
[System.Serializable]
public class LevelInfo
{
    // レベルアップフラグ
    public bool level_up;
    // レベル
    public int lv;
    // 加算された経験値
    public int add_exp;
    // 元のレベル
    public int before_lv;
    // 現在のレベルになるまでに取得した経験値
    public int before_exp;
    // ボディセット変更フラグ
    public bool body_dist = false;
    // ボディID
    public int body_id;
    // レベルアップマスターデータ
    public LevelMast[] level_mast;
    // 報酬アイテム
    public CommonData.ItemInfo[]     level_up_bonus;

    [System.Serializable]
    public class LevelMast
    {
// レベル
        public int lv;
// 必要経験値
        public int exp;
// ステータス ( 0:無効 1:有効 )
        public byte status;
    }
}
