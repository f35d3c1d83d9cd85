/*
 * Defines the common data of a placed room item and six classes that implement it, one per Kind.
 * Each class returns a fixed kind. Only DecoItem lets decoId, scale and rotate be set; the other
 * classes always report -1, 1 and 0. Utility.ItemCode builds these items from a FurnitureCodeItem,
 * and Utility.ToFurnitureCode copies them back into one, so these fixed values are what gets
 * written for non-deco items.
 */
using Game.FurnitureShop;
using Proto.Room;
using Spine.Unity;

namespace Game.Room
{
	public interface IItem
	{
		int id { get; set; }
		int furnitureId { get; set; }
		int x { get; set; }
		int y { get; set; }
		bool inverse { get; set; }
		/// <summary>
		/// -1 is the value every class except DecoItem returns; Utility.ItemCode also takes a -1
		/// argument to mean the code's own decoId should be used.
		/// </summary>
		int decoId { get; }
		int scale { get; }
		int rotate { get; }
		/// <summary>
		/// Utility.CreateItem fills this once the item's asset data has loaded asynchronously, so
		/// it is unset until then.
		/// </summary>
		RoomItemDataBase detail { get; set; }
		Kind kind { get; }

		/// <summary>
		/// Holds the FurnitureCodeItem the item was built from; DecoItemView.OnLongTapStart returns
		/// it for a long-tapped renderer.
		/// </summary>
		FurnitureCodeItem code { get; set; }
	}
	
	public class RoomItem : IItem
	{
		public int id { get; set; }
		public int furnitureId { get; set; }
		public int x { get; set; }
		public int y { get; set; }
		public bool inverse { get; set; }
		public int decoId { get { return -1; } }
		public int scale { get { return 1; } }
		public int rotate { get { return 0; } }
		public RoomItemDataBase detail { get; set; }
		public Kind kind { get { return Kind.Room; } }
		/// <summary>
		/// Only RoomItem carries a renderer reference; RoomItem and WallItem have no category.
		/// </summary>
		public SkeletonRenderer drawObject { get; set; }
		public FurnitureCodeItem code {get; set;}

	}
	
	public class WallItem : IItem
	{
		public int id { get; set; }
		public int furnitureId { get; set; }
		public int x { get; set; }
		public int y { get; set; }
		public bool inverse { get; set; }
		public int decoId { get { return -1; } }
		public int scale { get { return 1; } }
		public int rotate { get { return 0; } }
		public RoomItemDataBase detail { get; set; }
		public Kind kind { get { return Kind.Wall; } }
		public FurnitureCodeItem code {get; set;}
	}
	
	public class HouseItem : IItem
	{
		public int id { get; set; }
		public int furnitureId { get; set; }
		public int x { get; set; }
		public int y { get; set; }
		public bool inverse { get; set; }
		public int decoId { get { return -1; } }
		public int scale { get { return 1; } }
		public int rotate { get { return 0; } }
		public RoomItemDataBase detail { get; set; }
		public Kind kind { get { return Kind.House; } }
		public Category category { get; set; }
		public FurnitureCodeItem code {get; set;}
	}
	
	public class DecoItem : IItem
	{
		public int id { get; set; }
		public int furnitureId { get; set; }
		public int x { get; set; }
		public int y { get; set; }
		public bool inverse { get; set; }
		/// <summary>
		/// Settable so that Utility.ItemCode can copy decoId, rotate, scale and position from the
		/// code.
		/// </summary>
		public int decoId { get; set; }
		public int scale { get; set; }
		public int rotate { get; set; }
		public RoomItemDataBase detail { get; set; }
		public Kind kind { get { return Kind.Deco; } }
		public Category category { get; set; }
		public FurnitureCodeItem code {get; set;}
	}
	
	public class FrameItem : IItem
	{
		public int id { get; set; }
		public int furnitureId { get; set; }
		public int x { get; set; }
		public int y { get; set; }
		public bool inverse { get; set; }
		public int decoId { get { return -1; } }
		public int scale { get { return 1; } }
		public int rotate { get { return 0; } }
		public RoomItemDataBase detail { get; set; }
		public Kind kind { get { return Kind.Frame; } }
		public Category category { get; set; }
		public FurnitureCodeItem code {get; set;}
	}
	
	public class PetItem : IItem
	{
		public int id { get; set; }
		public int furnitureId { get; set; }
		public int x { get; set; }
		public int y { get; set; }
		public bool inverse { get; set; }
		public int decoId { get { return -1; } }
		public int scale { get { return 1; } }
		public int rotate { get { return 0; } }
		public RoomItemDataBase detail { get; set; }
		public Kind kind { get { return Kind.Pet; } }
		public Category category { get; set; }
		public FurnitureCodeItem code {get; set;}
	}
}
