/*
 * Deletes a file only when it exists, so a missing path is ignored without error.
 */
namespace GameSystem.IO
{
	/// <summary>
	/// ファイル操作.
	/// </summary>
	public static class File
	{
		public static void DeleteFile(string path)
		{
			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
		}
	}
}
