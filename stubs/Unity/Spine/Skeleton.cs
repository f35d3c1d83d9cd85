// Stand-in for spine-csharp's posed skeleton (Skeleton, Slot, Bone, Attachment, RegionAttachment, BoundingBoxAttachment): slots, skin and flip as the game sets them.
namespace Spine
{
	/// <summary>A skeleton made from its data: a slot for each slot of the data, all on the one root bone; it starts in the default skin.</summary>
	public class Skeleton
	{
		public ExposedList<Slot> slots = new ExposedList<Slot>();
		public Skin skin;
		readonly Bone m_Root = new Bone("root");

		internal Skeleton(SkeletonData data)
		{
			foreach (var slotData in data.Slots) { slots.Add(new Slot(slotData, this, m_Root)); }
			skin = data.defaultSkin;
		}

		public ExposedList<Slot> Slots { get { return slots; } }

		public bool FlipX { get; set; }

		public Slot FindSlot(string slotName)
		{
			int index = FindSlotIndex(slotName);
			return index < 0 ? null : slots.Items[index];
		}

		public int FindSlotIndex(string slotName)
		{
			for (int i = 0; i < slots.Count; i++)
			{
				if (slots.Items[i].data.name == slotName) { return i; }
			}
			return -1;
		}

		internal Bone FindBone(string boneName) { return m_Root.m_Name == boneName ? m_Root : null; }

		public void SetSkin(Skin newSkin) { skin = newSkin; }
	}

	public class Slot
	{
		public readonly SlotData data;
		public readonly Bone bone;
		public Attachment attachment;
		internal UnityEngine.Color m_Color;

		internal Slot(SlotData data, Skeleton skeleton, Bone bone)
		{
			this.data = data;
			this.bone = bone;
			attachment = data.m_SetupAttachment;
			Skeleton = skeleton;
			m_Color = new UnityEngine.Color(1f, 1f, 1f, data.A);
		}

		public Skeleton Skeleton { get; }

		public Bone Bone { get { return bone; } }

		public Attachment Attachment
		{
			get { return attachment; }
			set { attachment = value; }
		}

		public float A
		{
			get { return m_Color.a; }
			set { m_Color.a = value; }
		}
	}

	/// <summary>A bone; the stand-in's bones stay at the skeleton's origin.</summary>
	public class Bone
	{
		internal readonly string m_Name;
		internal float m_WorldX;
		internal float m_WorldY;

		internal Bone(string name) { m_Name = name; }
	}

	public abstract class Attachment
	{
		protected Attachment(string name) { Name = name; }

		public string Name { get; }
	}

	/// <summary>An image shown on a slot.</summary>
	public class RegionAttachment : Attachment
	{
		internal RegionAttachment(string name) : base(name)
		{
		}
	}

	/// <summary>A polygon (x, y pairs in the bone's space) used for hit areas.</summary>
	public class BoundingBoxAttachment : Attachment
	{
		internal float[] m_Vertices = new float[0];

		internal BoundingBoxAttachment(string name) : base(name)
		{
		}
	}
}
