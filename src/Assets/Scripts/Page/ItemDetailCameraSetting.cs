/*
 * Asset that holds, for each avatar category, an array of camera settings, each made of an
 * orthographic size and an avatar position; new entries default to 80 and (0, -60, 1).
 */
namespace Game.Page
{
	using UnityEngine;
	using System;
	
	[CreateAssetMenu(menuName="Page (ItemDetail)/ItemDetailCameraSetting",fileName = "ItemDetailCameraSettingData")]
	public class ItemDetailCameraSetting:ScriptableObject
	{
		[Serializable]
		public class CameraData
		{
			public float				m_OrthographicSize	=	80.0f;
			public Vector3				m_AvatarPosition	=	new Vector3(0.0f,-60f,1.0f);
		}
		[Serializable]
		public class CategoryData
		{
			public Avatar.Category					m_category;
			public CameraData[]						m_NewCameraData;
		}
		
		public System.Collections.Generic.List<CategoryData>			m_CameraControlCategory =	new System.Collections.Generic.List<CategoryData>();
		
		
	}
}
