using UnityEngine;
using Spine.Unity;


namespace Game.Room
{
	// @class PetItemViewModel
	//
	// @date 2020/09/10
	//
	// @brief ペットの表示を管理
	public class PetItemViewModel : MonoBehaviour
	{
		//////////////////////////////////////////////////////
		// @Unity
		//////////////////////////////////////////////////////
		// View
		[SerializeField] private Pet pet = null;
		// Model
		[SerializeField] private RoomModel model = null;

        // Start is called before the first frame update
        void Awake()
		{
			model.OnInit += OnInit;
			model.OnAddItem += OnAddItem;
		}

		// Update is called once per frame
		void Update()
		{
		}

		private void OnInit()
		{
			UpdateView();
		}

        private void OnAddItem( Game.FurnitureShop.Kind kind , IItem item )
        {
			// Only pet additions refresh the view. Other kinds of item are ignored.
			if ( kind != FurnitureShop.Kind.Pet )
			{
				return;
			}
			UpdateView();
        }
        public void UpdateView()
        {
            var item = model.pet;
            // With no pet set, the current display is left as it is.
            if (item == null) return;

            PetItemData data = item.detail as PetItemData;
            // Only the skeleton data asset of the item's renderer is handed to the pet.
            pet.SetPetData(null, data.skeletonRenderer.skeletonDataAsset );
        }
    }
}
