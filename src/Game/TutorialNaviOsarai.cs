/*
 * Opens and closes a modal dialog with the state. On begin it shows the board and grows the dialog
 * from scale 0 to 1 over 0.2 seconds with OutBack, playing the OK sound. On end it shrinks the
 * dialog back to 0 with InBack and plays the cancel sound.
 */
namespace Game {
    using DG.Tweening;
    using UnityEngine;

    public class TutorialNaviOsarai : Arbor.StateBehaviour {
        [SerializeField] private RectTransform m_Dialog;
        [SerializeField] private GameObject    m_Board;

        public override void OnStateBegin () {
            this.m_Board.SetActive(true);
            this.m_Dialog.localScale = Vector2.zero;
            DOTween.To(() => this.m_Dialog.localScale.x, scale => this.m_Dialog.localScale = new Vector2(scale, scale), 1f, 0.2f)
                .SetEase(Ease.OutBack);
            Audios.PlaySe(Audios.Se.OK);
        }

        public override void OnStateEnd () {
            DOTween.To(() => this.m_Dialog.localScale.x, scale => this.m_Dialog.localScale = new Vector2(scale, scale), 0f, 0.2f)
                .SetEase(Ease.InBack)
                .OnComplete(() => {
                    // The board is hidden only once the shrink tween has finished, so it stays
                    // visible behind the closing animation.
                    this.m_Board.SetActive(false);
                });
            Audios.PlaySe(Audios.Se.Cancel);
        }
    }
}
