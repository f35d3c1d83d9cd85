/*
 * Drives a Spine pet in a room: a meter shows a value out of ten as a fill and a count, and the
 * chosen idle animation follows the fill level. SetPetData swaps in skeleton data and, when a host
 * object is given, builds a polygon collider from the skeleton's bounding box in place of its
 * circle collider.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using GameSystem.Text;
using Game.Audio;

namespace Game.Room
{
    public class Pet : MonoBehaviour
    {
        [SerializeField] private Image meterImage;

        [SerializeField] private Text m_MeterText;

        [SerializeField]
        private Color m_BaseColor = new Color32(251, 255, 174, 255);

        [SerializeField]
        private Color m_MaxColor = Color.red;

        [SerializeField]
        public SkeletonAnimation skeletonAnimation;

        private bool flipx = false;

        private string idleAnim
        {
            get
            {
                var idle = "idle";
                // Thresholds on fill: 1 or more gives idle4, from 0.8 idle3, from 0.3 idle2, else
                // idle; e.g. value 5 fills 0.5 and picks idle2.
                if (this.meterImage.fillAmount >= 1f)
                {
                    idle = "idle4";
                }
                else if (this.meterImage.fillAmount >= 0.8f)
                {
                    idle = "idle3";
                }
                else if (this.meterImage.fillAmount >= 0.3f)
                {
                    idle = "idle2";
                }
                return idle;
            }
        }

        /// <summary>
        /// メーターを設定・ゲージも、数字もとして使う
        /// </summary>
        /// <param name="value"></param>
        public void SetMeter(int value, int max)
        {
            m_MeterText.text = string.Format("{0}/{1}", value.ToString(), max.ToString());
            this.meterImage.gameObject.transform.parent.gameObject.SetActive(true);
            // Fill always divides by 10, whatever max is passed; max only appears in the text.
            this.meterImage.fillAmount = (float)value / 10f;
            this.meterImage.color = m_BaseColor;
            if (value >= 10)
            {
                this.meterImage.color = m_MaxColor;
            }
            // Runs after the fill is set so idleAnim reads the new level.
            this.skeletonAnimation.state.SetAnimation(0, idleAnim, true);
        }

        public void OffMeter()
        {
            this.meterImage.gameObject.transform.parent.gameObject.SetActive(false);
        }

        // 喜ぶ
        public void Joy()
        {
            this.skeletonAnimation.state.SetAnimation(0, "joy", false);
            // Joy plays once on track 0 and the current idle is queued to loop after it.
            this.skeletonAnimation.state.AddAnimation(0, idleAnim, true, 0);
        }

        // ひっくり返す
        public void Flip()
        {
            this.flipx = true;
        }

        public bool SetPetData(GameObject inobj, SkeletonDataAsset skeletonDataAsset)
        {
            var isCreate = false;

            this.skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
            this.skeletonAnimation.Initialize(true);

            if (inobj != null)
            {
                // Creates a polygon from the bounding box named "collider"; only on success is the
                // object's CircleCollider2D turned off, leaving the circle in use otherwise.
                isCreate = Utility.CreatePolygonCollider2DByBoundingBox(inobj, this.skeletonAnimation.Skeleton, "collider") != null;
                if (isCreate)
                {
                    var col = inobj.GetComponent<CircleCollider2D>();
                    if (col != null)
                    {
                        col.enabled = false;
                    }
                }
            }

            var audioEventPlayer = this.GetComponent<SkeletonAudioEventPlayer>();
            if (audioEventPlayer != null)
            {
                audioEventPlayer.Init(this.skeletonAnimation);
            }
            // False when no host object was given or no polygon was built.
            return isCreate;
        }
    }
}
