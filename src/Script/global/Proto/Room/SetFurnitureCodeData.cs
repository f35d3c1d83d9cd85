/*
 * Response that carries only a status value inside tData.
 */
using System;
using Proto.Interface;

namespace Proto.Room
{
	[Serializable]
	public class SetFurnitureCodeData : ErrorCode
	{
		[Serializable]
		public struct tData
		{
			public int status;
		}

		public tData data;
	}
}
