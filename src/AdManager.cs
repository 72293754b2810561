/*
 * Drives banner and interstitial ads by making static calls into an Android Java class. Only one
 * instance is kept, and it survives scene loads; any duplicate destroys itself in Start. Ads are
 * set up on the first ShowAds or ShowInterstitialAd call, and HideAds does nothing until that
 * setup has happened. When GameManager's AreVitaminsReallyReceived returns true, the show methods
 * return early and the interstitial query reports true.
 */
using UnityEngine;

public class AdManager : Singleton<AdManager>
{
    public GameObject testAdPlaceholder;

    void Start()
    {
        // A copy that is not the Singleton's Instance is destroyed and returns before reaching
        // DontDestroyOnLoad, so only one AdManager persists.
        if(this != Singleton<AdManager>.Instance)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    bool initialized = false;
    bool internetConnectionAvailable = false;
    bool internetConnectionTested = false;
    bool showingAd = false;

    public bool AdsInitialized()
    {
        return initialized;
    }

    void InitializeAds()
    {
        // The using block disposes the Java class handle after each call. Debug logging is
        // switched on natively before InitAds, so initialization itself can be logged.
        using(AndroidJavaClass jc = new AndroidJavaClass("com.selsaren.javelin2.JavelinMain"))
        {
            if(Singleton<GameManager>.Instance.IsDebugLogging())
            {
                jc.CallStatic("EnableLogging");
            }

            jc.CallStatic("InitAds");
        }

        // This is reached only if both native calls return; an exception from CallStatic leaves
        // initialized false.
        initialized = true;
    }

    public void ShowAds()
    {
        if(Singleton<GameManager>.Instance.AreVitaminsReallyReceived())
        {
            return;
        }

        if(!initialized)
        {
            InitializeAds();
            if(!initialized)
            {
                Debug.LogError("AdManager::ShowAds - show ads called before initialization and could not complete initialization (yet), returning");
                return;
            }
        }

        showingAd = true;

        using(AndroidJavaClass jc = new AndroidJavaClass("com.selsaren.javelin2.JavelinMain"))
        {
            jc.CallStatic("ShowAds");
        }
    }

    public void HideAds()
    {
        if(!initialized)
        {
            return;
        }

        showingAd = false;

        using(AndroidJavaClass jc = new AndroidJavaClass("com.selsaren.javelin2.JavelinMain"))
        {
            jc.CallStatic("HideAds");
        }
    }

    public void ShowInterstitialAd()
    {
        if(Singleton<GameManager>.Instance.AreVitaminsReallyReceived())
        {
            return;
        }

        // The banner is hidden before the interstitial is requested; before the first
        // initialization, HideAds returns without a native call.
        HideAds();

        if(!initialized)
        {
            InitializeAds();
            if(!initialized)
            {
                Debug.LogError("AdManager::ShowInterstitialAd - called before initialization and could not complete initialization (yet), returning");
                return;
            }
        }

        using(AndroidJavaClass jc = new AndroidJavaClass("com.selsaren.javelin2.JavelinMain"))
        {
            jc.CallStatic("ShowInterstitialAd");
        }
    }

    public void LoadInterstitialAd()
    {

    }

    public bool WasRequestedInterstitialAdDisplayed()
    {
        // Returns true without asking Java, so callers waiting on the interstitial treat it as
        // already shown.
        if(Singleton<GameManager>.Instance.AreVitaminsReallyReceived())
        {
            return true;
        }

        bool hasBeenDisplayed = false;
        using(AndroidJavaClass jc = new AndroidJavaClass("com.selsaren.javelin2.JavelinMain"))
        {
            hasBeenDisplayed = jc.CallStatic<bool>("IsInterstitialAdDisplayed");
        }
        return hasBeenDisplayed;
    }
    
    void OnApplicationQuit()
    {

    }

    void OnApplicationPause(bool paused)
    {

    }
}
