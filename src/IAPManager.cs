/*
 * Wraps the Unibill biller for one purchasable item. Initialize subscribes the handlers and starts
 * the biller, and OnBillerReady sets the flag that StartPurchase and RestoreTransactions require.
 * A completed purchase goes from OnPurchased into the VerifyAndDeliver coroutine, which posts the
 * receipt with a SHA-1 checksum to a server and checks the reply against a second hash. If the
 * reply matches, it marks the item as waiting on GameManager and opens the received window.
 * isRestorePurchase, set by whichever of StartPurchase or RestoreTransactions ran last, picks the
 * GA.API event for a success.
 */
using UnityEngine;
using System.Collections;
using Unibill;

public class IAPManager : Singleton<IAPManager> {
	public const string VITAMINS_IAP_ID = "com.valrerex.javelinmasters2.vitamins";
	
	/// <summary>
	/// Becomes true only when the biller reports SUCCESS or SUCCESS_WITH_ERRORS.
	/// </summary>
	private bool initialized = false;
	private bool isRestorePurchase = false;
	
	/// <summary>
	/// Handlers are attached before Initialise, so OnBillerReady is already subscribed when the
	/// biller reports its state.
	/// </summary>
	public void Initialize () {
		if (initialized)
			return;
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;
		
		Unibiller.onPurchaseCancelled += onCancelled;
		Unibiller.onPurchaseComplete += OnPurchased;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		Unibiller.onPurchaseRefunded += onPurchaseRefunded;
		
		Unibiller.Initialise();
	}
	
	/// <summary>
	/// On failure the biller errors are joined with spaces into the event name, and initialized
	/// stays false, so later purchase and restore calls stop early.
	/// </summary>
	void OnBillerReady(UnibillState state) {
		if (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS) {
			initialized = true;
		}
		else {
			string errors = string.Empty;
			foreach(UnibillError err in Unibiller.Errors) {
				errors += err + " ";
			}
			GA.API.Design.NewEvent("IAPInitFailure:" + state + ":" + errors, Singleton<GameManager>.Instance.gameStartCount);
		}
	}

	/// <summary>
	/// Falls back to the localized "Goodies_For Sale" text when the item is missing or the store
	/// gives no price string.
	/// </summary>
	public string GetVitaminsPriceString() {
		string priceString = STools.GetTextValue("Goodies_For Sale");
		PurchasableItem vitaminsIAP = Unibiller.GetPurchasableItemById(VITAMINS_IAP_ID);
		if (vitaminsIAP == null) {
			Debug.LogError("IAPManager::GetVitaminsPriceString - item for vitamins not found!");
		}
		else {
			if (!string.IsNullOrEmpty(vitaminsIAP.localizedPriceString))
				priceString = vitaminsIAP.localizedPriceString;
		}
		return priceString;
	}
	
	public bool VitaminsPurchased() {
		int purchases = Unibiller.GetPurchaseCount(VITAMINS_IAP_ID);
		bool retVal = purchases > 0;
		return retVal;
	}
	
	void OnTransactionsRestored (bool success) {
		string result = "Failed";
		if (success)
			result = "Success";
		GA.API.Design.NewEvent("Purchase:Restored:" + result);
	}
	
	/// <summary>
	/// Disables the activate button at once, before the coroutine starts.
	/// </summary>
	void OnPurchased (PurchasableItem item) {
		GameManager gm = Singleton<GameManager>.Instance;
		if (gm.goodiesWindow != null && gm.goodiesWindow.gameObject.activeInHierarchy) {
			gm.goodiesWindow.DisableActivateVitaminsButton();
		}
		StartCoroutine(VerifyAndDeliver(item));
	}
	
	IEnumerator VerifyAndDeliver(PurchasableItem item) {
		// Yields once, so the rest runs on a later frame, outside the biller callback.
		yield return true;
		
		GameManager gm = Singleton<GameManager>.Instance;
		string itemId = item.Id;
		string receipt = item.receipt;
		// The operating system string is URL-escaped because it goes into the query string.
		string url = "http://services.selsaren.example/verify-transaction.php?gid=javelin2&ver=" + Singleton<GameManager>.Instance.GetVersion() + "&os=" + Singleton<GameManager>.Instance.GetOS() + "&sysinfo_os=" + WWW.EscapeURL(SystemInfo.operatingSystem);
		string store = "unknown";
		int iosVersion = 0;

		store = "GooglePlay";
		// Hours, minutes and seconds are not zero-padded, so nine seconds past five past nine
		// reads 9:5:9; the server gets this string as ctime and must hash exactly it.
		string timeStr = Singleton<GameManager>.Instance.FormatAsDate(System.DateTime.Now) + " " + System.DateTime.Now.Hour + ":" + System.DateTime.Now.Minute + ":" + System.DateTime.Now.Second;
		// The checksum covers appKey, item, store, receipt and time; appKey itself is not sent, so
		// the server needs its own copy to check it.
		string tamperingSHA1 = STools.sha1(Singleton<SelsarenScoresApi>.Instance.appKey + ":" + itemId + "," + store + "," + receipt + "," + timeStr);
		if (iosVersion != 5 && iosVersion != 6)
		{
			WWWForm form = new WWWForm();
			form.AddField("item", itemId);
			form.AddField("pid", Singleton<GameManager>.Instance.PlayerId);
			form.AddField("store", store);
			form.AddField("receipt", receipt);
			form.AddField("ctime", timeStr);
			form.AddField("cs", tamperingSHA1);
			form.AddField("gppc", Singleton<GameManager>.Instance.googlePlayVitaminsPurchaseCode);
			if (gm.IsDebugLogging())
				form.AddField("debugbuild", 1);
			
			WWW request = new WWW(url, form);
			yield return request;
			if (!string.IsNullOrEmpty(request.error)) {
				// Only a 403 clears the biller's stored transactions; any other error logs and
				// stops, leaving them in place.
				if (request.error == "403") {
					Unibiller.clearTransactions();
					GA.API.Design.NewEvent("Purchase:Failed:VerificationDenied");
					yield break;
				}
				Logger.e("IAPManager::VerifyAndDeliver - error " + request.error + " while trying to verify purchase with server. ");
				GA.API.Design.NewEvent("Purchase:Failed:VerificationRequestError:" + request.error);
				yield break;
			}
			
			string response = request.text;
			// The reply must equal this hash exactly; any extra whitespace in the response fails
			// the check.
			string expectedResponse = STools.sha1(tamperingSHA1 + "," + store + "," + itemId + ":" + Singleton<SelsarenScoresApi>.Instance.appKey);
			if (response != expectedResponse) {
				Logger.e("IAPManager::VerifyAndDeliver - Unexpected response from server " + response + " vs " + expectedResponse + " (expected)");
				GA.API.Design.NewEvent("Purchase:Failed:InvalidVerifyAnswer");
				yield break;
			}
		}
		
		if (isRestorePurchase)
			GA.API.Design.NewEvent("Purchase:RestoredVerified:" + itemId);
		else
			GA.API.Business.NewEvent("Purchase:Success:" + itemId, item.isoCurrencySymbol, (int)(new System.Decimal(100) * item.priceInLocalCurrency));
		Singleton<GameManager>.Instance.vitaminsWaiting = true;
		Singleton<GameManager>.Instance.vwut = Time.time;
		Singleton<GameManager>.Instance.vwcs = PlayerControl.Calc(430803.5f, Singleton<GameManager>.Instance.vwut);
		// Each open goodies or settings window is swapped for the received window, but only while
		// vitaminsReceived is empty.
		if (Singleton<GameManager>.Instance.goodiesWindow != null && Singleton<GameManager>.Instance.goodiesWindow.gameObject.activeInHierarchy && string.IsNullOrEmpty(Singleton<GameManager>.Instance.vitaminsReceived)) {
			Singleton<GameManager>.Instance.goodiesWindow.DeactivateWindow();
			Singleton<GameManager>.Instance.EnableVitaminsReceivedWindow();
		}
		if (Singleton<GameManager>.Instance.settingsWindow != null && Singleton<GameManager>.Instance.settingsWindow.gameObject.activeInHierarchy && string.IsNullOrEmpty(Singleton<GameManager>.Instance.vitaminsReceived)) {
			Singleton<GameManager>.Instance.settingsWindow.DeactivateWindow();
			Singleton<GameManager>.Instance.EnableVitaminsReceivedWindow();
		}
	}
	
	void onCancelled(PurchasableItem item) {
		string itemId = string.Empty;
		if (item != null)
			itemId = item.Id;
		GA.API.Design.NewEvent("Purchase:Cancelled:" + itemId);
	}
	
	void onPurchaseFailed(PurchasableItem item) {
		string itemId = string.Empty;
		if (item != null)
			itemId = item.Id;
		string errors = string.Empty;
		foreach(UnibillError err in Unibiller.Errors) {
			errors += err + " ";
		}
		GA.API.Design.NewEvent("Purchase:FailErrors:" + errors);
	}
	
	void onPurchaseRefunded(PurchasableItem item) {
		string itemId = string.Empty;
		if (item != null)
			itemId = item.Id;
		GA.API.Design.NewEvent("Purchase:Refunded:" + itemId);
	}
	
	/// <summary>
	/// Looks only among non-consumable items. It reuses the stored purchase code unless it is
	/// missing or "restore", and sends the SHA-1 of appKey:code as the developer payload.
	/// </summary>
	public void StartPurchase(string itemId) {
		if (!initialized) {
			Logger.e("IAPManager::StartPurchase - IAP not initialized");
			GA.API.Design.NewEvent("Purchase:Failed:NoInit");
			return;
		}
		PurchasableItem[] items = Unibiller.AllNonConsumablePurchasableItems;
		PurchasableItem pitem = null;
		foreach (PurchasableItem item in items) {
			if (item.Id == itemId) {
				pitem = item;
				break;
			}
		}
		if (pitem == null) {
			Logger.e("IAPManager::StartPurchase - could not find purchasable item '" + itemId + "'");
			GA.API.Design.NewEvent("Purchase:Failed:ItemNotFound:" + itemId);
			return;
		}
		isRestorePurchase = false;
		GA.API.Design.NewEvent("Purchase:Initiated:" + itemId);
		string tmpPurchaseCode = Singleton<GameManager>.Instance.googlePlayVitaminsPurchaseCode;
		// The new code is saved before the purchase starts, so the stored code matches the payload
		// even if the app stops before the result arrives.
		if (string.IsNullOrEmpty(tmpPurchaseCode) || tmpPurchaseCode == "restore") {
			tmpPurchaseCode = STools.FormatAsTimestamp(System.DateTime.Now);
			Singleton<GameManager>.Instance.googlePlayVitaminsPurchaseCode = tmpPurchaseCode;
			SaveLoad.Save();
		}
		string devPayLoad = Singleton<SelsarenScoresApi>.Instance.appKey + ":" + tmpPurchaseCode;
		string devPayLoadSha1 = STools.sha1(devPayLoad);
		Unibiller.initiatePurchase(pitem, devPayLoadSha1);
	}
	
	/// <summary>
	/// Stores "restore" as the purchase code and saves it, sets isRestorePurchase, and clears local
	/// transactions before asking the biller to restore.
	/// </summary>
	public void RestoreTransactions() {
		if (!initialized) {
			Logger.e("IAPManager::RestoreTransactions - IAPManager not initialized!");
			GA.API.Design.NewEvent("Purchase:Restored:FailedNoInit");
			return;
		}
		
		Singleton<GameManager>.Instance.googlePlayVitaminsPurchaseCode = "restore";
		SaveLoad.Save();
		
		isRestorePurchase = true;
		Unibiller.clearTransactions();
		Unibiller.restoreTransactions();
	}

	public bool IsInitialized() {
		return initialized;
	}
}
