// Stand-in for UnityEngine.Profiling.Profiler: the memory figures, taken from the .NET garbage collector.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		/// <summary>The bytes the runtime holds from the system for its heap (as of the last collection), at least what is allocated now.</summary>
		public static long GetTotalReservedMemoryLong() { return Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GC.GetTotalMemory(false)); }
	}
}
