// Stand-in for the Adstir video-ad SDK: no ad is ever loaded or shown; each load answers "no fill" (OnFailToLoad) on the frame clock.
using System;
using UnityStandIn;

public static class AdstirVideoAds
{
	public static void SetMediaUserID(string mediaUserId) { }

	public static void Init(string mediaId, int[] spots) { }
}

/// <summary>The rewarded video. Load answers OnFailToLoad, Show answers OnFailToStart, each in a later frame; CanShow is always false.</summary>
public static class AdstirVideoReward
{
	public static Action<int> OnLoad;
	public static Action<int> OnFailToLoad;
	public static Action<int> OnStart;
	public static Action<int> OnFailToStart;
	public static Action<int> OnComplete;
	public static Action<int> OnCancel;
	public static Action<int> OnFinish;
	public static Action<int> OnClose;

	public static void Load(int spot) { Engine.Later(() => OnFailToLoad?.Invoke(spot)); }

	public static bool CanShow(int spot) { return false; }

	public static void Show(int spot) { Engine.Later(() => OnFailToStart?.Invoke(spot)); }

	public static void AndroidResume() { }

	public static void AndroidPause() { }
}
