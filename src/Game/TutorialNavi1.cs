/*
 * Passes avatar and furniture data through this scene unchanged. Awake copies the AVATAR_CODE,
 * AVATAR_CODE_DATA and FUNITURE_CODE_DATA entries out of the scene param table when they exist.
 * OnEnd writes them back before going to the first next state without adding history.
 */
namespace Game {
    public class TutorialNavi1 : SceneBehaviour {

        private Proto.User.AvatarCode[]  m_AvatarCode;
        private string m_AvatarServerCode;
        private string m_FurnitureServerCode;

        protected override void Awake () {
            base.Awake();

            if (this.ParamTable().ContainsKey("AVATAR_CODE")) {
                this.m_AvatarCode = this.ParamTable<Proto.User.AvatarCode[]>("AVATAR_CODE");
            }

            if (this.ParamTable().ContainsKey("AVATAR_CODE_DATA")) {
                this.m_AvatarServerCode = this.ParamTable<string>("AVATAR_CODE_DATA");
            }

            if (this.ParamTable().ContainsKey("FUNITURE_CODE_DATA")) {
                this.m_FurnitureServerCode = this.ParamTable<string>("FUNITURE_CODE_DATA");
            }
        }

        public void OnEnd () {
            if (this.m_AvatarCode != null) {
                this.ParamTable("AVATAR_CODE", this.m_AvatarCode);
            }

            // Null or empty strings are not written back, so a missing value stays missing for the
            // next scene.
            if (string.IsNullOrEmpty(this.m_AvatarServerCode) == false) {
                this.ParamTable("AVATAR_CODE_DATA", this.m_AvatarServerCode);
            }

            if (string.IsNullOrEmpty(this.m_FurnitureServerCode) == false) {
                this.ParamTable("FUNITURE_CODE_DATA", this.m_FurnitureServerCode);
            }

            this.GotoNext(0, isAddHistory:false);
        }
    }
}
