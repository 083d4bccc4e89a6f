/*
 * Reads a four-digit ad configuration string, sets up the ad SDKs, and exposes readiness flags as
 * statics for other code. Start creates a user ID if none is stored, launches checkOnline, and
 * runs a full initStuff using the cached configuration. checkOnline fetches a fresh string, stores
 * it, may disable ads, and reruns initStuff without re-subscribing, then sets adManagerReady. SDK
 * callbacks only flip the static ready and more-apps flags.
 */
using UnityEngine;
using System.Collections;

public class nwAdManager : MonoBehaviour
{
    public static bool adManagerReady = false;
    public static bool vungleInitialized = false;
    public static bool cbVidReady = false;
    public static bool superSonicAdReady = false;
    public static bool superSonicVidReady = false;
    public static bool superSonicAdInitialized = false;
    public static bool vungleVidReady = false;
    public static nwAdManager instance;
    /// <summary>
    /// Time.time of the last more-apps close or load failure, set by the callbacks below.
    /// </summary>
    public static float moreAppsCloseTime = 0f;
    public static bool moreAppsOpen = false;
    public static int adInterval = 3;
    public static int adStart = 5;
    float ratio = 0.5f;

    private static bool _adsEnabled = true;

    public static bool adsEnabled
    {
        get { return _adsEnabled; }
        set { _adsEnabled = value; }
    }


    void Start()
    {

        PlayerPrefs.SetInt("menu_session", 0);
        if (PlayerPrefs.GetInt("paymodel", 0) != 1)
        {
            // Destroy is deferred to the end of the frame, so the rest of Start still runs even
            // when the pay model is not 1.
            Destroy(this);
        }

        DontDestroyOnLoad(this);
        instance = this;
        // A UID shorter than 2 characters counts as missing; a new GUID is stored and a NEW_USER
        // event is sent.
        if (PlayerPrefs.GetString("UID", string.Empty).Length < 2)
        {
            System.Guid myGUID = System.Guid.NewGuid();
            PlayerPrefs.SetString("UID", myGUID.ToString());
            nwAnalytics.Instance.sendEventWith("USER_EVENT", "NEW_USER", "NEW_USER", 1);
        }

        StartCoroutine("checkOnline");
        initStuff();
        // Debug builds clear purchase transactions and reset the four V_ flags on every launch.
        if (Debug.isDebugBuild)
        {
            Unibiller.clearTransactions();

            PlayerPrefs.SetInt("V_HG", 0);

            PlayerPrefs.SetInt("V_EA", 0);

            PlayerPrefs.SetInt("V_CO", 0);

            PlayerPrefs.SetInt("V_TR", 0);
        }
    }

    /// <summary>
    /// A close and a load failure are handled the same way: moreAppsOpen is cleared and the time is
    /// stamped.
    /// </summary>
    private void didCloseMoreApps(ChartboostSDK.CBLocation loc)
    {
        moreAppsOpen = false;
        moreAppsCloseTime = Time.time;
    }

    private void failedMoreApps(ChartboostSDK.CBLocation loc, ChartboostSDK.CBImpressionError err)
    {
        moreAppsOpen = false;
        moreAppsCloseTime = Time.time;
    }

    /// <summary>
    /// moreAppsOpen is set by a click, not by the screen being shown.
    /// </summary>
    private void didClickMoreApps(ChartboostSDK.CBLocation loc)
    {
        moreAppsOpen = true;
    }

    private void initStuff(bool fullinit = true)
    {
        // Digit positions: 0 is adStart, 1 is adInterval, 2 is the network ratio, 3 is the content
        // flag, where 9 disables ads; a non-digit character makes int.Parse throw.
        string adString = PlayerPrefs.GetString("adString", "5550");
        if (adString.Length < 4) adString = "5550";
        adInterval = int.Parse(adString[1].ToString());
        adStart = int.Parse(adString[0].ToString());
        PlayerPrefs.SetInt("contentAvailable", int.Parse(adString[3].ToString()));
        if (int.Parse(adString[3].ToString()) == 9)
        {
            adsEnabled = false;
        }
        // Example with "5550": adStart is 5, adInterval is 5 and ratio is 5/5 = 1, so n rounds a
        // random 0..1 to 0 or 1 about evenly.
        float adRatio = float.Parse(adString[2].ToString());
        if (adString.Length >= 2) ratio = adRatio / 5f;
        int n = Mathf.RoundToInt(Random.Range(0f, 1f) * ratio);
        // A ratio digit of 0 or 1 forces "ss" and 9 forces "cb"; for other digits the chance of
        // "cb" grows with the digit, being 0 for 2 and about half for 5.
        if (adRatio <= 1f) n = 0;
        if (adRatio >= 9f) n = 1;
        if (n == 0) PlayerPrefs.SetString("asys", "ss");
        else PlayerPrefs.SetString("asys", "cb");
        // Handlers are subscribed only on a full init, so the later call from checkOnline does not
        // register them twice.
        if (fullinit)
        {
            GameObject go = new GameObject();

            Supersonic.init();
            Supersonic.initRewardedVideo("YOUR_SUPERSONIC_APP_KEY", PlayerPrefs.GetString("UID", string.Empty));
            SupersonicEvents.onRVInitSuccessEvent += RVInitSuccess;
            SupersonicEvents.onRVInitFailEvent += RVInitFail;

            nwAdManager.vungleInitialized = true;
            VungleAndroid.init("YOUR_VUNGLE_APP_ID");
            VungleAndroidManager.onCachedAdAvailableEvent  += onCachedAdAvailableEvent;

            ChartboostSDK.Chartboost.didCloseMoreApps += didCloseMoreApps;
            ChartboostSDK.Chartboost.didFailToLoadMoreApps += failedMoreApps;
            ChartboostSDK.Chartboost.didClickMoreApps += didClickMoreApps;
            ChartboostSDK.Chartboost.didCacheRewardedVideo += CBvidCached;
            ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        }
    }

    private void didFailToLoadRewardedVideo(ChartboostSDK.CBLocation loc, ChartboostSDK.CBImpressionError err)
    {
        Debug.LogError(err);
    }

    private void CBvidCached(ChartboostSDK.CBLocation loc)
    {
        cbVidReady = true;
    }


    void onCachedAdAvailableEvent() {
        vungleVidReady = true;   
    }
    
    /// <summary>
    /// Successful rewarded-video init marks the SDK as initialized and a video as available.
    /// </summary>
    void RVInitSuccess(System.Collections.Generic.Dictionary<string, object> dict) {
        superSonicAdInitialized = true;
        superSonicVidReady = true;
    }
    
    void RVInitFail(string des) {
        superSonicVidReady = false;
    }


    void OnEnable()
    {
        
    }
    void ISInitSuccess()
    {
        Debug.Log("ISInitSuccess");
        superSonicAdInitialized = true;
    }

    void Update()
    {

    }

    IEnumerator checkOnline()
    {
        string addy = "http://adconfig.example/TP.php";
        // Pay model 0 uses a different config endpoint from every other pay model.
        if (PlayerPrefs.GetInt("paymodel", 0) == 0) addy = "http://adconfig.example/TPI.php";
        WWW www = new WWW(addy);
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            string stt = www.text;
            // Only a response of exactly 4 characters replaces the stored string; other successful
            // responses keep the previous one.
            if (stt.Length == 4)
            {
                PlayerPrefs.SetString("adString", www.text);
            }
        }
        else
        {
            // A failed request falls back to the default string.
            PlayerPrefs.SetString("adString", "5550");
            Debug.Log("meh");
        }
        // Any nonzero content digit disables ads here, a wider rule than the 9 that initStuff
        // checks; initStuff never sets adsEnabled back to true, so ads stay off.
        if (int.Parse(PlayerPrefs.GetString("adString", "5550")[3].ToString()) != 0)
        {
            adsEnabled = false;

        }
        // Recomputes the interval, start and network from the new string without re-registering
        // SDK events, then marks the manager ready.
        initStuff(false);
        adManagerReady = true;
    }
}
