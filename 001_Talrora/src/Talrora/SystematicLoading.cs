/*
 * Manages two loading overlays, each loaded from Resources and held as a static singleton: a full
 * panel and a smaller indicator that survives scene loads. Each Create does nothing while its
 * object still exists. CreateMini is also skipped while an object named SystematicLoadingPanel is
 * in the scene. The Destroy methods clear the static references, so the overlays can be created
 * again later.
 */
using UnityEngine;
namespace Talrora
{
	public class SystematicLoading : MonoBehaviour
	{
		static GameObject goLoading;
		
		public SystematicLoading ()
		{
		}
		#region SystematicLoading
		
		public static void Create()
		{
			if (goLoading != null) {
				return;
			}
			goLoading = Instantiate(Resources.Load("SystematicLoading/SystematicLoadingPanel")) as GameObject;
			// This exact name is what CreateMini looks up with GameObject.Find to decide whether
			// to skip the mini indicator.
			goLoading.name = "SystematicLoadingPanel";
		}
		public static void Destroy()
		{
			if (goLoading == null) {
				return;
			}
			Destroy(goLoading);
			goLoading = null;
		}
		#endregion
#region SystematicLoadingMini
		/// <summary>
		/// Static, so a position set through SetMiniPosition carries over to every indicator
		/// created afterward.
		/// </summary>
		static Vector3 miniPosition = new Vector3 (456f, 296f, -500f);
		
		public static GameObject goMini { private set; get;}
		public static void CreateMini() {
			GameObject goLoadingPanel = GameObject.Find ("SystematicLoadingPanel");
			if (goLoadingPanel != null) {
				return;
			}
			if (goMini != null) {
				return;
			}
			goMini = Instantiate(Resources.Load("SystematicLoading/SystematicLoadingIndicator")) as GameObject;
			goMini.transform.localPosition = miniPosition;
			goMini.transform.localScale = new Vector3 ( 0.5f, 0.5f, 1f);
			goMini.name = "SystematicLoadingMini";
			DontDestroyOnLoad (goMini);
		}
		public static void DestroyMini() {
			if (goMini == null) {
				return;
			}
			Destroy(goMini);
			goMini = null;
		}
		public static void SetMiniPosition( Vector3 pos ) {
			miniPosition = pos;
			if (goMini != null) {
				goMini.transform.localPosition = miniPosition;
			}
		}
		#endregion
	}
}
