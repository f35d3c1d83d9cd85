/*
 * Full-screen colour fades kept under string keys. Each key owns a tFadeData whose child object
 * carries an 8x8 white sprite, and the sprite's tint is the fade colour. CreateFade builds or
 * rebuilds an entry and snaps it to transparent black. FadeRequest either sets a colour at once or
 * starts a timed fade. Update then steps every active entry each frame through UpdateFade, which
 * rescales the sprite to the screen and interpolates the colour. Awake creates the default
 * "system" entry, the key FadeRequest and isFadeActive use when none is given, and the object
 * survives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CaldeLin
{
    public class FadeControl : MonoBehaviour
    {
        /// <summary>
        /// Side of the generated texture in pixels. With pixelsPerUnit 1 the sprite is 8 units
        /// wide, and UpdateFade divides that back out when it scales the sprite to the screen.
        /// </summary>
        const float SPRITE_SIZE = 8;

        Camera mCamera;
        /// <summary>
        /// tFadeData can be null, so it is a reference type: changes made through a reference
        /// returned by SearchFadeData or taken in the update loop land on the stored entry.
        /// </summary>
        Dictionary<string, tFadeData> mFadeObjects = new Dictionary<string, tFadeData>();

        //----------------
        // 導入関数郡
        //----------------
        void Awake()
        {
            // Fadeコントロールシーンはクラッシュ対策保護に必要
            DontDestroyOnLoad(gameObject);

            // デフォルトフェードの作成
            CreateFade("system");
        }

        /// <summary>
        /// Adds an orthographic camera that draws only the "fade" layer, at depth 99 so it renders
        /// after lower-depth cameras, and clears only depth. Its view is exactly Screen.height
        /// units tall, because orthographicSize is half the view height.
        /// </summary>
        void CreateCamera()
        {
            //　魔術でいう、召喚枠用のカメラ作成
            mCamera = gameObject.AddComponent<Camera>();
            mCamera.clearFlags = CameraClearFlags.Depth;
            mCamera.cullingMask = LayerMask.GetMask("fade");
            mCamera.orthographic = true;    // 3D空間内に2D配置になってるのでこのカメラも2D平行で描画
            mCamera.depth = 99;
            mCamera.orthographicSize = Screen.height / 2f;   // この値に画面解像度拡大率を掛け算すれば解像度に合った描画が出来る

        }

        void Update()
        {
            // フェード関数
            UpdateFade();

            // Fadeコントロールシーンはクラッシュ対策保護に必要
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// フェード用スプライト等を作る初期化コール
        /// </summary>
        public void CreateFade(string key, string sortname = "fade", int order = 0)
        {
            // For an existing key the entry is reused and its settings overwritten, and a new
            // sprite object is still created and attached to it.
            tFadeData fadedata;
            // なければ新規で作成
            if (mFadeObjects.ContainsKey(key))
            {
                fadedata = mFadeObjects[key];
            }
            else
            {
                fadedata = new tFadeData();
                mFadeObjects.Add(key, fadedata);
            }
            fadedata.name = key;
            fadedata.mSortLayer = sortname;
            fadedata.mOrder = order;

            InitFade(ref fadedata);
            InitFadeSprite(ref fadedata);

            // Ends with an instant fade to transparent black so the new overlay starts invisible.
            FadeRequest(new Color(0, 0, 0, 0), 0, key);
        }

        /// <summary>
        /// Returns null for an unknown key, and callers test for that instead of catching an
        /// exception.
        /// </summary>
        public tFadeData SearchFadeData(string inkey)
        {
            tFadeData ret = null;
            if (mFadeObjects.ContainsKey(inkey))
            {
                ret = mFadeObjects[inkey];
            }
            return ret;
        }

        //----------------
        // Fade関数
        //----------------
        // Fade更新
        void UpdateFade()
        {
            // Each entry is stepped in turn. The dictionary itself is not changed inside the loop,
            // which foreach over it requires.
            foreach (KeyValuePair<string, tFadeData> data in mFadeObjects)
            {
                // 値渡しに変えて処理
                tFadeData funcdata = data.Value;
                UpdateFade(ref funcdata);
            }
        }

        /// <summary>
        /// Returns false only when the key is unknown. A positive time starts from the colour shown
        /// now, so a request made during a fade carries on from the current colour instead of
        /// jumping.
        /// </summary>
        public bool FadeRequest(Color intargetcolor, float time, string key = "system")
        {
            bool ret = false;
            tFadeData fadedata = SearchFadeData(key);
            if (fadedata != null)
            {
                // fadeのリクエスト受付で初期化。
                if (time == 0)
                {
                    // 時間が0ならちらつき防止に即時色変えて終了
                    fadedata.mFadeNowColor = fadedata.mFadeTargetColor = intargetcolor;
                    fadedata.mFadeActive = false;
                    fadedata.mFadeCounter = fadedata.mFadeTargetCounter = 0;

                    // The colour is pushed to the sprite here because UpdateFade touches only
                    // active entries.
                    SetFadeData(ref fadedata);
                }
                else
                {
                    // The colour at request time is kept as the start point of the interpolation.
                    fadedata.mFadeStockColor = fadedata.mFadeNowColor;
                    fadedata.mFadeTargetColor = intargetcolor;
                    fadedata.mFadeCounter = 0;
                    fadedata.mFadeTargetCounter = time;

                    fadedata.mFadeActive = true;
                }

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Returns false both for an unknown key and for a fade that has finished or was applied
        /// instantly.
        /// </summary>
        public bool isFadeActive(string key = "system")
        {
            bool ret = false;
            tFadeData fadedata = SearchFadeData(key);
            if (fadedata != null)
            {
                ret = fadedata.mFadeActive;
            }
            return ret;
        }

        void InitFade(ref tFadeData fadedata)
        {
            fadedata.mFadeActive = false;
            fadedata.mFadeCounter = 0;
            fadedata.mFadeTargetCounter = 0;
        }

        // Fadeカラー更新
        void UpdateFade(ref tFadeData fadedata)
        {
            // フェードを更新
            if (fadedata.mFadeActive)
            {
                // ｘ ｙ がカメラの最大値を定義してるので逆算で適正なサイズにしてかませばいける
                if (null != Camera.main)
                {
                    // Scales the sprite to cover the main camera's view. With orthographicSize 5
                    // on a 1136-pixel-high screen, basebias is 10 / 1136 / 8, the y scale is 1.25,
                    // and the 8-unit sprite becomes 10 units tall, the full view height. The width
                    // follows the screen aspect.
                    float basebias = Camera.main.orthographicSize * 2 / Screen.height / SPRITE_SIZE;

                    fadedata.mSprRen.transform.localScale = new Vector3(Screen.width * basebias, Screen.height * basebias, 1);
                }
                else
                {
                    // Without a main camera, the fixed scale set at sprite creation is used.
                    fadedata.mSprRen.transform.localScale = new Vector3(256, 256, 1);
                }

                // Time.deltaTime makes the fade follow scaled game time.
                fadedata.mFadeCounter += Time.deltaTime;
                if (fadedata.mFadeCounter >= fadedata.mFadeTargetCounter)
                {
                    // 設定
                    fadedata.mFadeNowColor = fadedata.mFadeTargetColor;
                    fadedata.mFadeActive = false;
                }
                else
                {
                    // t is the duration divided by the elapsed time, so dividing each difference
                    // by t moves the colour by the elapsed fraction. With 2 seconds total and 0.5
                    // elapsed, t is 4 and every channel is a quarter of the way from start to
                    // target.
                    float t = (fadedata.mFadeTargetCounter / fadedata.mFadeCounter);

                    fadedata.mFadeNowColor.r = fadedata.mFadeStockColor.r + ((fadedata.mFadeTargetColor.r - fadedata.mFadeStockColor.r) / t);
                    fadedata.mFadeNowColor.g = fadedata.mFadeStockColor.g + ((fadedata.mFadeTargetColor.g - fadedata.mFadeStockColor.g) / t);
                    fadedata.mFadeNowColor.b = fadedata.mFadeStockColor.b + ((fadedata.mFadeTargetColor.b - fadedata.mFadeStockColor.b) / t);
                    fadedata.mFadeNowColor.a = fadedata.mFadeStockColor.a + ((fadedata.mFadeTargetColor.a - fadedata.mFadeStockColor.a) / t);
                }
                SetFadeData(ref fadedata);
            }
        }
        //---------------------
        // フェード用色セット郡
        //---------------------
        void SetFadeData(ref tFadeData fadedata)
        {
            // Does nothing until InitFadeSprite has stored a renderer in the entry.
            if(fadedata.mSprRen   != null)
                fadedata.mSprRen.color = fadedata.mFadeNowColor;            
        }

        /// <summary>
        /// Builds the overlay under this object on the "fade" layer. A white 8x8 texture becomes a
        /// sprite with one pixel per unit and a centred pivot, so the renderer's tint alone gives
        /// any solid colour. The renderer takes the entry's sorting layer and order and is stored
        /// back into the entry.
        /// </summary>
        void InitFadeSprite(ref tFadeData dataname)
        {
            // テクスチャ生成
            GameObject fadespr = new GameObject(dataname.name + "/fadeobj");
            fadespr.transform.parent = transform;

            fadespr.transform.position = new Vector3(0, 0, 0);
            fadespr.transform.eulerAngles = new Vector3(0, 0, 0);
            // This local position overrides the world position set just above, putting the sprite
            // 568 units along this object's z axis.
            fadespr.transform.localPosition = new Vector3(0, 0, 568);
            fadespr.transform.localEulerAngles = new Vector3(0, 0, 0);
            fadespr.transform.localScale = new Vector3(256, 256, 1);
            fadespr.layer = LayerMask.NameToLayer("fade");

            Texture2D texture2d = new Texture2D(8, 8, TextureFormat.ARGB32, false);
            texture2d.name = dataname.name + "/fadeSpr";
            if (texture2d != null)
            {
                // All pixels are set to white so the tint is shown unchanged.
                Color[] cols = texture2d.GetPixels();
                for (int i = 0; i < cols.Length; i++)
                {
                    cols[i] = Color.white;
                }
                texture2d.SetPixels(cols);
                texture2d.Apply(false, false);
            }

            Rect coutrange = new Rect(0, 0, SPRITE_SIZE, SPRITE_SIZE);
            Sprite sprite = Sprite.Create(texture2d, coutrange, new Vector2(0.5f, 0.5f), 1);
  
            if (sprite != null)
            {
                // スプライトを生成
                sprite.name = dataname.name + "/FadeSprite";
            }

            SpriteRenderer render = fadespr.AddComponent<SpriteRenderer>();
            render.name = sprite.name;
            render.material.name = sprite.name;
            render.sprite = sprite;
            render.sortingLayerName = dataname.mSortLayer;
            render.sortingOrder = dataname.mOrder;
            fadespr.layer = LayerMask.NameToLayer("fade");

            // キャラクターを表示するオブジェクトに登録
            dataname.mSprRen = render;
            
            SetFadeData(ref dataname);

            return;
        }

        /// <summary>
        /// Returns the power of two just above indata. The loop starts at 2 &lt;&lt; 29 (2^30) and
        /// halves down to 32, returning i when indata lies in [i/2, i). So 100 gives 128 and 64
        /// gives 128, while values below 16, at or above 2^30, or negative come back unchanged.
        /// </summary>
        int DefScale(int indata)
        {
            // intはマイナス入って2^32で2^31で半分に切るけどintの性質上c#自動で2^30で切る
            for (int i = 2 << 29; i != 16; i >>= 1)
            {
                int boader = i >> 1;
                if (indata >= boader && indata < i)
                {
                    return i;
                }
            }
            return indata;
        }
    }
}
