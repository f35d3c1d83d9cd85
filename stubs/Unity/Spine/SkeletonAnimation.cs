// Stand-in for Spine.Unity's skeleton components (SkeletonRenderer, SkeletonAnimation, SkeletonGraphic): a skeleton and its animation state, advanced each frame.
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>A skeleton built from skeletonDataAsset at Awake (or when first read); nothing is drawn, though it has its MeshRenderer, as in Spine.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		/// <summary>The FlipX a skeleton is built with.</summary>
		public bool initialFlipX;
		Skeleton m_Skeleton;

		public Skeleton skeleton
		{
			get
			{
				Initialize(false);
				return m_Skeleton;
			}
		}

		public Skeleton Skeleton { get { return skeleton; } }

		/// <summary>Builds the skeleton from the data asset; again only when overwrite is set.</summary>
		public virtual void Initialize(bool overwrite)
		{
			if (m_Skeleton != null && !overwrite) { return; }
			m_Skeleton = skeletonDataAsset == null ? null : new Skeleton(skeletonDataAsset.GetSkeletonData(false)) { FlipX = initialFlipX };
		}

		void Awake() { Initialize(false); }
	}

	/// <summary>
	/// A skeleton with an AnimationState that its Update advances by Time.deltaTime, so an inactive or
	/// disabled one stands still. The serialized _animationName (with loop) is set on track 0 when it is initialized,
	/// as Spine does with the animation chosen in the inspector.
	/// </summary>
	public class SkeletonAnimation : SkeletonRenderer
	{
		[SerializeField] string _animationName;
		public bool loop;
		AnimationState m_State;

		public AnimationState state
		{
			get
			{
				Initialize(false);
				return m_State;
			}
		}

		public AnimationState AnimationState { get { return state; } }

		/// <summary>The animation current on track 0; setting it plays that one on track 0 with loop (an empty name clears the track).</summary>
		public string AnimationName
		{
			get
			{
				var entry = state?.GetCurrent(0);
				return entry == null ? _animationName : entry.animation.name;
			}
			set
			{
				_animationName = value;
				if (state == null) { return; }
				if (string.IsNullOrEmpty(value)) { state.ClearTrack(0); }
				else { state.SetAnimation(0, value, loop); }
			}
		}

		public override void Initialize(bool overwrite)
		{
			if (m_State != null && !overwrite) { return; }
			base.Initialize(overwrite);
			if (skeletonDataAsset == null) { return; }
			m_State = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			if (!string.IsNullOrEmpty(_animationName)) { m_State.SetAnimation(0, _animationName, loop); }
		}

		void Update()
		{
			m_State?.Update(Time.deltaTime);
		}
	}

	/// <summary>The UI form of a skeleton: the same state, started with startingAnimation (and startingLoop) when it is initialized.</summary>
	public class SkeletonGraphic : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string startingAnimation;
		public bool startingLoop;
		AnimationState m_State;

		public AnimationState AnimationState
		{
			get
			{
				Initialize(false);
				return m_State;
			}
		}

		public void Initialize(bool overwrite)
		{
			if (m_State != null && !overwrite) { return; }
			if (skeletonDataAsset == null) { return; }
			m_State = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			if (!string.IsNullOrEmpty(startingAnimation)) { m_State.SetAnimation(0, startingAnimation, startingLoop); }
		}

		void Awake() { Initialize(false); }

		void Update()
		{
			m_State?.Update(Time.deltaTime);
		}
	}
}
