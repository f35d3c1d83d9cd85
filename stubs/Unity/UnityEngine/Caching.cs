// Stand-in for UnityEngine.Caching: the asset bundle cache; nothing is downloaded here, so it is empty and always ready.
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }

		public static long spaceOccupied { get { return 0L; } }

		/// <summary>The free space of the disk that holds the game's data folder.</summary>
		public static long maximumAvailableDiskSpace
		{
			get
			{
				try
				{
					return new DriveInfo(Path.GetFullPath(Engine.DataFolder ?? ".")).AvailableFreeSpace;
				}
				catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
				{
					return 0L;
				}
			}
		}

		public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }
	}
}
