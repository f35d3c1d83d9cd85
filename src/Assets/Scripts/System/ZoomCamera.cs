/*
 * Zooms an orthographic camera onto a target and back using DOTween. ZoomIn works only from
 * ZoomOut. It saves the camera position and size, then over one second moves to the target's x/y,
 * keeping this object's z, and tweens orthographicSize to the field value. ZoomOut works only from
 * ZoomIn and reverses both. Calls in any other state are ignored and never call endfunc.
 */
using UnityEngine;
using DG.Tweening;

public class ZoomCamera : MonoBehaviour {

    #region Enum

    enum State
    {
        ZoomIn,
        Zooming,
        ZoomOut,
    }

    #endregion

    #region Field

    /// <summary>
    /// 注視ターゲット
    /// </summary>
    [SerializeField]
    Transform target;

    /// <summary>
    /// ズーム用のカメラ
    /// </summary>
    [SerializeField]
    Camera zoomCamera;

    /// <summary>
    /// カメラ座標
    /// </summary>
    Vector3 cameraPos;

    /// <summary>
    /// ズーム時の描写範囲（orthographicSize）。
    /// </summary>
    [SerializeField]
    float othographicSize = 110.0f;

    /// <summary>
    /// ズーム範囲計算に使用する一時変数
    /// </summary>
    float tempOthographicSize = 110.0f;

    /// <summary>
    /// ステータス管理用
    /// </summary>
    State state = State.ZoomOut;

    #endregion

    #region Method

    /// <summary>
    /// 注視ターゲットにズームインする。
    /// </summary>
    public void ZoomIn(System.Action endfunc)
    {
        if (state != State.ZoomOut)
        {
            return;
        }
        state = State.Zooming;

        cameraPos = zoomCamera.transform.position;

        Vector3 movePos = new Vector3(target.position.x, target.position.y, this.transform.position.z);
        zoomCamera.transform.DOMove(movePos, 1.0f).OnComplete(()=>
            {
                // The state changes when the move tween completes, while endfunc runs when the
                // separate size tween completes. The two tweens have the same length.
                state = State.ZoomIn;  
            });

        tempOthographicSize = zoomCamera.orthographicSize;

        DOTween.To(() => tempOthographicSize, (_othographicSize) =>
            {
                zoomCamera.orthographicSize = _othographicSize;
            }, othographicSize, 1.0f).OnComplete(() => 
                {
                    // endfunc is called without a null check, so callers must pass a delegate.
                    endfunc();
                });
        
    }

    /// <summary>
    /// ズームアウトする。
    /// </summary>
    public void ZoomOut(System.Action endfunc)
    {
        if (state != State.ZoomIn)
        {
            return;
        }
        state = State.Zooming;

        zoomCamera.transform.DOMove(cameraPos, 1.0f).OnComplete(()=>
            {
                state = State.ZoomOut;
            });

        DOTween.To(() => othographicSize, (_othographicSize) =>
            {
                zoomCamera.orthographicSize = _othographicSize;
            }, tempOthographicSize, 1.0f).OnComplete(() => 
                {
                    endfunc();
                });

    }

    #endregion
}
