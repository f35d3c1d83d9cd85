/*
 * A debug page for browsing an avatar's Spine animations and skin colours. Start finds the
 * SkeletonAnimation under m_Avatar, lists every animation name in its skeleton data and dresses
 * the coordinator from the current slot's avatar code data. The forward and back buttons step a
 * wrapping index through that list and play the chosen animation looping on the Motion track. The
 * colour buttons step a wrapping colour index and restart a coroutine that applies the colour and
 * reattaches the outfit.
 */
using GameSystem;
using GameSystem.Pattern;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Spine;

using Game.Avatar;
using Game.Avatar.Coorde;

namespace Game.Debugger
{
    public class DebugAvatarAnimation : Game.Page.PageBehaviour
    {
        [SerializeField] Game.Avatar.Avatar m_Avatar;
        [SerializeField] AvatarCoordinator avatarcoordinator;


        List<string> animationNames = new List<string>();
        Spine.Unity.SkeletonAnimation skeletonAnimation;
        [SerializeField] Text text;

        int index = 0;


        [SerializeField] private Text colorText;
        private Coroutine colorchange;
        private int nowcolor = 0;   

        // Use this for initialization
        void Awake()
        {
            // Calls the PageBehaviour Awake explicitly so the base page setup still runs.
            base.Awake();
        }
        void Start()
        {
            skeletonAnimation = m_Avatar.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            animationNames = skeletonAnimation.skeletonDataAsset.GetAnimationStateData().skeletonData.Animations.Select(ani => { return ani.Name; }).ToList();
            avatarcoordinator.AttachCoorde(CoordeData.Create( CoordeModel.Instance.GetNowSlot.avatar_code_data ));
        }

        public void OnFowardAnimationButton()
        {
            // Wraps to the start, e.g. with 5 names index 4 goes to 0; index begins at 0, so the
            // first forward press plays the second name.
            index++;
            if (index >= animationNames.Count)
            {
                index = 0;
            }

            m_Avatar.Play(Avatar.Avatar.AnimationTrack.Motion, animationNames[index], true);
            text.text = animationNames[index];
        }

        public void OnBackAnimationButton()
        {
            index--;
            if (index < 0)
            {
                // Wraps to the last name when stepping back from 0.
                index = animationNames.Count -1 ; 
            }
            m_Avatar.Play(Avatar.Avatar.AnimationTrack.Motion, animationNames[index], true);
            text.text = animationNames[index];
        }

        public void OnBack()
        {
            GotoBack();
        }

        public void OnChangeSkinColor(int addsub)
        {
            // Wraps by one step in each direction, e.g. with 3 colours 2 + 1 becomes 0 and 0 − 1
            // becomes 2.
            nowcolor += addsub;
            if (nowcolor < 0) 
            {
                nowcolor = m_Avatar.m_SkinColor.Count - 1;
            }
            else if(nowcolor >= m_Avatar.m_SkinColor.Count) {
                nowcolor = 0;
            }
            colorText.text = nowcolor.ToString();

            // Stops a pending change so only the latest colour is applied.
            if (null != colorchange)
            {
                StopCoroutine(colorchange);
                colorchange = null;
            }
            colorchange = StartCoroutine("ChangeColor");



        }

        private IEnumerator ChangeColor()
        {
            yield return new WaitForEndOfFrame();
            
            // The colour is set on the coordinator first and the current outfit is then attached
            // again.
            avatarcoordinator.ChangeSkinColor(nowcolor);

            avatarcoordinator.AttachCoorde(CoordeData.Create(CoordeModel.Instance.GetNowSlot.avatar_code_data));
            yield return new WaitForEndOfFrame();
        }
    }
}
