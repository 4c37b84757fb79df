/*
 * Runs interstitial ads through the Google Mobile Ads SDK and rewarded video ads through Unity
 * Ads, with Vungle as the fallback. Start initializes both reward providers and loads the first
 * interstitial. A new interstitial is loaded whenever one closes, and whenever a show is attempted
 * before one is ready. ShowAd stores the reward type and box id in fields that the completion
 * callbacks read later to call NetManager. GameManger's CatchCount and FightCount limit
 * interstitials to every second catch and every fourth fight, or every third fight from player
 * level 10.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using System;
using UnityEngine.Advertisements;
using XHFrameWork;

namespace Beltera
{
    public class AdManager : MonoBehaviour
    {
        /// <summary>
        /// Each access looks the component up on Camera.main again instead of caching it, so the
        /// result is whatever AdManager sits on the current main camera.
        /// </summary>
        public static AdManager Instance
        {
            get
            {
               return Camera.main.GetComponent<AdManager>();
        }
    }
        /// <summary>
        /// ShowAd writes these two fields and the reward callbacks read them, so a reward always
        /// follows the most recent ShowAd request.
        /// </summary>
        private AdRwardType _rewardType;
        private int _boxid;
        InterstitialAd interstitial;

        void showad(){
            if (interstitial.IsLoaded())
            {
                interstitial.Show();
            }
        }

        void Start()
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
            RequestRewardVideo();
            RequestAdmob();
        }
        /// <summary>
        /// Waits waitTime, then polls every waitTime until the interstitial has loaded, then shows
        /// the login reward box with showad as its OK handler, so the ad appears only after the
        /// player confirms.
        /// </summary>
        IEnumerator WaitAndShowBox(float waitTime){
            yield return new WaitForSeconds(waitTime);
            while(!interstitial.IsLoaded()){
                yield return new WaitForSeconds(waitTime);
            }
            AudioManager.Main.PlayNewSound("Audio/coin");
            DDOLSingleton<WarningWindowManager>.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.BlueWarning, "Login Reward", "Gold: "+Singleton<GameManger>.Instance.LoginReward, "OK", String.Empty), showad, null);
           
        }
        void OnEnable()
        {
        }
        void OnDisable()
        {
        }

        public void RequestAdmob()
        {
                string adUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
                // Initialize an InterstitialAd.
                if (interstitial != null)
                {
                    // Each request builds a new InterstitialAd, so the previous one is destroyed
                    // before its reference is replaced.
                    interstitial.Destroy();
                }
                interstitial =new InterstitialAd(adUnitId);

                AdRequest request = new AdRequest.Builder().Build();

               // The close handler goes on the new object, so each closed interstitial starts
               // loading the next one right away.
               interstitial.OnAdClosed +=HandleOnAdClosed;

                 interstitial.LoadAd(request);
        
        }

        public void RequestRewardVideo()
        {
            Vungle.init("YOUR_VUNGLE_ANDROID_APP_ID", "YOUR_VUNGLE_IOS_APP_ID", "Test_Windows");
            // Removing before adding keeps repeated calls, such as the retry in ShowAd, from
            // stacking adFinished handlers.
            Vungle.onAdFinishedEvent -= adFinished;
            Vungle.onAdFinishedEvent += adFinished;
        }


        public void ShowAdmob()
        {
            if (interstitial!=null &&interstitial.IsLoaded())
            {
               // Setting the catch counter to 1 stops the next catch from showing another ad right
               // after this one.
               Singleton<GameManger>.Instance.CatchCount = 1;
                interstitial.Show();
            }
            else {
                // When no interstitial is ready, this call only starts a load and shows nothing,
                // and the caller is not told.
                RequestAdmob();
            }
 
        }
        /// <summary>
        /// Shows only when CatchCount is 0, then advances the counter and wraps it at 2. So 0 shows
        /// and becomes 1, and 1 skips and wraps to 0.
        /// </summary>
        public void ShowAdmobCatch() {
            if (Singleton<GameManger>.Instance.CatchCount == 0)
            {
                if (interstitial!=null  && interstitial.IsLoaded())
                {
                    interstitial.Show();
                }

                else
                {
                    RequestAdmob();
                }
            }
            // The counter advances even when the ad was not loaded, so a missed show waits for the
            // next turn of the cycle.
            Singleton<GameManger>.Instance.CatchCount = Singleton<GameManger>.Instance.CatchCount + 1;
                if (Singleton<GameManger>.Instance.CatchCount >= 2)
                {
                    Singleton<GameManger>.Instance.CatchCount = 0;
                }
           
        }
        public void ShowAdmobFight()
        {
            if (Singleton<GameManger>.Instance.FightCount == 0)
            {
                if (interstitial!=null && interstitial.IsLoaded())
                {
                    interstitial.Show();
                }
                else
                {
                    RequestAdmob();
                }
            }
            Singleton<GameManger>.Instance.FightCount = Singleton<GameManger>.Instance.FightCount + 1;
            // The period is 4 fights below level 10 and 3 from level 10. At level 12, counts 0, 1
            // and 2 give one show, and the third increment resets the counter to 0.
            int count = 4;
            if (Singleton<GameManger>.Instance.ThePlayer.level>=10)
            {
                count = 3;
            }

            if (Singleton<GameManger>.Instance.FightCount >= count)
            {
                Singleton<GameManger>.Instance.FightCount = 0;
            }
           
        }

            /// <summary>
            /// Tries the Unity Ads "rewardedVideo" placement first, then a Vungle ad. If neither is
            /// ready, it sets Vungle up again and warns the player.
            /// </summary>
            public void ShowAd(AdRwardType ad,int boxid)
        {
            this._rewardType = ad;
            this._boxid = boxid;
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
            }

            else if (Vungle.isAdvertAvailable())
            {
                var options = new Dictionary<string, object>();
                // Marks the Vungle play as a rewarded view.
                options["incentivized"] = true;
                Vungle.playAdWithOptions(options);
            }
            else
            {
                RequestRewardVideo();
                Singleton<UIManager>.Instance.ShowLabelWarning("Advertisement is not ready");
            }
        }

        public void HandleOnAdClosed(object sender, EventArgs args)
        {
            RequestAdmob();
        }

        /// <summary>
        /// Uses the same reward dispatch as the Finished branch of HandleShowResult. Reward types
        /// other than AdMoveBox and AdButton grant nothing.
        /// </summary>
        private void adFinished(AdFinishedEventArgs args)
        {
            if (_rewardType == AdRwardType.AdMoveBox)
                Singleton<NetManager>.Instance.HitAdBox(this._boxid);
            else if (_rewardType == AdRwardType.AdButton)
                Singleton<NetManager>.Instance.HitAdUI();
        }
        /// <summary>
        /// Only Finished grants the reward. Skipped and Failed just log.
        /// </summary>
        private void HandleShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Debug.Log("The ad was successfully shown.");
                    if (_rewardType == AdRwardType.AdMoveBox)
                        Singleton<NetManager>.Instance.HitAdBox(this._boxid);
                    else if (_rewardType == AdRwardType.AdButton)
                        Singleton<NetManager>.Instance.HitAdUI();
                    break;
                case ShowResult.Skipped:
                    Debug.Log("The ad was skipped before reaching the end.");
                    break;
                case ShowResult.Failed:
                    Debug.LogError("The ad failed to be shown.");
                    break;
            }
        }
    }
}
