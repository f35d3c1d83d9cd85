/*
 * Shows a caution screen. AnimationStart stores 1 under "Doui" in PlayerPrefs, activates this
 * object and plays "FadeIn" at speed 1. OnClick raises the Animator "Speed" float to 10, and
 * AnimationEnd hides the object and starts the title.
 */
using UnityEngine;

public class Opening_Caution : MonoBehaviour
{
    [SerializeField]
    private Animator m_Animator = default;
    [SerializeField]
    private Game.Title m_Title = default;

    private bool m_StartFlag = false;

    // ゲーム開始時の処理です.
    private void Start()
    {

    }

    private void Update()
    {
        if (m_StartFlag == false)
            return;  
    }

    private void SetSpeed(float indata)
    {
        m_Animator.SetFloat("Speed",indata);
    }

    public void AnimationStart()
    {
        PlayerPrefs.SetInt("Doui", 1);
        PlayerPrefs.Save();
        gameObject.SetActive(true);
        SetSpeed(1.0f);
        m_Animator.Play("FadeIn");
        m_StartFlag = true;
    }

    public void AnimationEnd()
    {
        gameObject.SetActive(false);
        m_Title.StartTitle();
    }

    public void OnClick()
    {
        SetSpeed(10.0f);
    }

}
