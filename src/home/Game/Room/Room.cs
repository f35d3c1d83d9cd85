/*
 * Sets up the room scene once at start. The avatar coordinator is dressed from the coordinate data
 * of the current slot in the CoordeModel singleton. The room model is then initialized with the
 * furniture code list held by RoomServerDataModel.
 */
using Game.Avatar;
using Game.Avatar.Coorde;
using GameSystem.Pattern;
using UnityEngine;

namespace Game.Room
{
    /// @class Room
    ///
    /// @date 2020/08/06
    ///
    /// @brief 部屋情報管理
    public class Room : MonoBehaviour
	{
        //////////////////////////////////////////////////////
        // @Unity
        //////////////////////////////////////////////////////
        // Model
        [SerializeField]
        private AvatarCoordinator coordinator = null;

        [SerializeField]
		private RoomModel m_RoomModel = null;

		void Start()
		{
            // Each step runs only when its reference is assigned in the inspector.
            if ( coordinator != null )
            {
                var coordeModel = Singleton<CoordeModel>.Instance;
                var coordeData = coordeModel.GetNowSlot;
                var cData = CoordeData.Create(coordeData.avatar_code_data);
                coordinator.AttachCoorde(cData, null);
            }

			if ( m_RoomModel != null )
			{
				var serverDataModel = Singleton<RoomServerDataModel>.Instance;
                m_RoomModel.Initialize(serverDataModel.furnitureCodeList);
			}
		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}
