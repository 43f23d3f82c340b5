/*
 * Passes the game's ad, purchase, analytics and alert calls on to outside services, reached
 * through the static manager. Each ad call reads the saved DisableAds flag afresh, so buying or
 * restoring disableads stops ads at once, hides the banner and informs GameManager. The
 * instantskiplevel item is saved and reported to GameManager in the same way. Alert answers come
 * through an event that is hooked only while this object is enabled, and a Yes quits only when the
 * open alert is tagged Quit.
 */
using UnityEngine;

/// <summary>
/// Hands ads, purchases, analytics and the device's alerts on to their plugins. Ads show nothing
/// once PlayerPrefs DisableAds is 1.
/// </summary>
public class PluginManager : MonoBehaviour {
	public static PluginManager manager;
	/// <summary>Tags the open alert, so that its answer can be told apart.</summary>
	public static string etceteraMessageState = "";
	public static string googlePlayStoreURL = "https://play.google.com/store/apps/details?id=com.examplestudio.totalparking";

	public Camera loadingCamera;

	void Start() {
		// The first instance to start keeps the static slot, and a later copy does not replace it.
		if(manager == null)
			manager = this;
	}

	void OnEnable() {
		EtceteraAndroid.alertButtonClickedEvent += AlertButtonClicked;
	}

	void OnDisable() {
		EtceteraAndroid.alertButtonClickedEvent -= AlertButtonClicked;
	}

	void AlertButtonClicked(string button){
		if(etceteraMessageState == "Quit" && button == "Yes"){
			Application.Quit();
		}
		// Any answer clears the tag, so the next alert starts untagged.
		etceteraMessageState = "";
	}

	public void ToggleLoadingCamera(bool state){
		loadingCamera.enabled = state;
	}

	public void ToggleBannerAd(bool state){
		AdNetwork.ToggleBanner(state && PlayerPrefs.GetInt("DisableAds") != 1);
	}

	public void ShowInterstitialAd(){
		if(PlayerPrefs.GetInt("DisableAds") != 1)
			AdNetwork.ShowInterstitial("interstitial");
	}

	public void ShowChartboostAd(){
		if(PlayerPrefs.GetInt("DisableAds") != 1)
			AdNetwork.ShowInterstitial("chartboost");
	}

	public void PurchaseItem(string item){
		Store.Purchase(item, bought => {
			if(bought){
				ItemBought(item);
			}else{
				GameManager.manager.ShowEtceteraMessage("Purchase Failed", "The purchase was not completed.", "OK");
			}
		});
	}

	public void RestorePurchases(GameObject button){
		Store.RestorePurchases(items => {
			foreach(string item in items){
				ItemBought(item);
			}
			// Every restored item is applied first; the message appears only when the store
			// returned none.
			if(items.Length == 0){
				GameManager.manager.ShowEtceteraMessage("Restore Purchases", "No purchases to restore.", "OK");
			}
		});
	}

	/// <summary>
	/// Any id other than these two is ignored.
	/// </summary>
	void ItemBought(string item){
		if(item == "disableads"){
			PlayerPrefs.SetInt("DisableAds", 1);
			PlayerPrefs.Save();
			ToggleBannerAd(false);
			GameManager.manager.DisableAdsPurchased();
		}else if(item == "instantskiplevel"){
			PlayerPrefs.SetInt("InstantSkipLevel", 1);
			PlayerPrefs.Save();
			GameManager.manager.InstantSkipLevelPurchased();
		}
	}

	public void AddGALog(string log, float logValue){
		Analytics.LogEvent(log, logValue);
	}

	public void AddGALog(string log){
		Analytics.LogEvent(log);
	}

	public void OpenMoreAppsPage(){
		Application.OpenURL("market://search?q=pub:Example Studio");
	}
}
