/// <summary>
/// ビルド日時.
/// </summary>
public static class BuildtimeInfo
{
	public static string DateTimeString()
	{
		// Takes the assembly file's last write time, in local time, as the build time.
		return System.IO.File.GetLastWriteTime(typeof(BuildtimeInfo).Assembly.Location).ToString("yyyy/MM/dd HH:mm");
	}
}
