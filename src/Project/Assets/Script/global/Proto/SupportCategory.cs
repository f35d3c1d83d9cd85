/*
 * Response listing support categories, each with an id, name and status.
 */
using System;

[Serializable]
public class SupportCategory : ErrorCode
{
	public Data data;
	[Serializable]
	public class Mast
	{
		public int id;
		public string name;
		public int status;
	}

	[Serializable]
	public class Data
	{
		public Mast[] mast;
	}
}
