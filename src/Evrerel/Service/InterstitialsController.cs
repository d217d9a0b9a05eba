/*
 * Ties the ad rules to playable interstitials. When the IsSupported check passes, it creates an
 * AdCenter, parses the same rules into an AdInfo per adID (an ordered list of ad units), and
 * builds one InterstitialWaterfall per adID from cached ad objects. A show request goes through
 * AdCenter's delay and ignore checks, then either shows the waterfall or asks it to load. Each
 * rules update rebuilds everything when the parsed infos differ, and a closed ad triggers the next
 * load. SaveSessionLength keeps a running average of session length in PlayerPrefs for AdCenter's
 * percentage delays.
 */
using System;
using Evrerel.Service;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Service
{
    public class InterstitialsController
    {
        public string serverURL;
        public Func<bool> IsSupported;
        private const string mediumSessionKey = "MediumSession";

        private AdCenter adCenter;

        /// <summary>
        /// Maps adID to parsed config; replaced as a whole only when a rules load differs.
        /// </summary>
        private Dictionary<String, AdInfo> adInfos = new Dictionary<string, AdInfo>();
        private Dictionary<String, InterstitialWaterfall> interstitials = new Dictionary<string, InterstitialWaterfall>();

        /// <summary>
        /// Ad objects by unit ID, shared by every waterfall that lists the unit; null for
        /// unsupported types.
        /// </summary>
        private Dictionary<string, IInterstitialAd> adUnitToAd = new Dictionary<string, IInterstitialAd>();

        public InterstitialsController(Func<bool> IsSupported = null, string serverURL = null)
        {
            this.IsSupported = IsSupported;

            // Without support, adCenter stays null and nothing loads; TryToShowInterstitial checks
            // support again before touching it.
            if (!AdSupported)
            {
                return;
            }

            this.serverURL = serverURL;
            this.CreateAdCenter();
        }

        private bool AdSupported
        {
            get
            {
                if (IsSupported == null) { return false; }
                return IsSupported();
            }
        }

        private void CreateAdCenter()
        {
            // Defaults to 60 seconds until SaveSessionLength has stored an average.
            var sessionLength = PlayerPrefs.GetFloat(mediumSessionKey, 60);

            adCenter = new AdCenter(sessionLength);

            // AdCenter already loaded the rules in its constructor, before this handler could
            // subscribe, so the first parse is called directly.
            LoadInfos();

            adCenter.OnRulesUpdated += LoadInfos;
        }

        private void LoadInfos()
        {
            var dict = new Dictionary<String, AdInfo>();

            string errMessage = null;

            try
            {
                // If Rules is null, the loop throws, the catch records it, and the empty result is
                // compared like any other.
                var lst = adCenter.Rules as List<object>;
                foreach (var item in lst)
                {
                    var block = item as Dictionary<string, object>;
                    object obj;
                    var adID = string.Empty;

                    // Entries without adID or adUnits are skipped with an error log.
                    if (block.TryGetValue("adID", out obj))
                    {
                        adID = obj as string;
                    }
                    else
                    {
                        Debug.LogError("No Ad ID set");
                        continue;
                    }

                    if (!block.ContainsKey("adUnits"))
                    {
                        Debug.LogError("Ad " + adID + " has no adUnits tag");
                        continue;
                    }

                    var ad_units = new List<AdUnit>();

                    foreach (var d in (block["adUnits"] as List<object>).OfType<Dictionary<string, object>>())
                    {
                        d.TryGetValue("type", out obj);
                        if (obj == null)
                        {
                            Debug.LogError(adID + ": ad unit has no type");
                            continue;
                        }

                        var str = obj as String;
                        // Type names match case-insensitively: the check uppercases against the
                        // enum names and Parse ignores case, so "google" gives GOOGLE.
                        if (!Enum.GetNames(typeof(AdUnit.Types)).Contains(str.ToUpper()))
                        {
                            Debug.LogError("Unknown ad type: " + str);
                            continue;
                        }

                        var type = (AdUnit.Types)Enum.Parse(typeof(AdUnit.Types), str, true);

                        if (!d.TryGetValue("value", out obj))
                        {
                            Debug.LogError(adID + ": ad unit has no id");
                            continue;
                        }

                        // value is the unit ID used to create and cache the ad; unitID is only a
                        // display name for logs and analytics.
                        var id = obj as String;

                        var name = string.Empty;
                        if (d.TryGetValue("unitID", out obj))
                        {
                            name = obj as String;
                        }

						var androidVer = Device.GetAndroidSDKInt();
						// Units whose name contains "chartboost" are dropped when the reported
						// Android SDK level is above 25.
						if (name.ToLower().Contains("chartboost") && androidVer.HasValue && androidVer.Value > 25)
						{
							Debug.LogWarning("ADS: Skipping chartboost adUnit");
							continue;
						}

                        ad_units.Add(new AdUnit(type, id, name));
                    }

                    // An empty adID is checked only after its units are parsed; the entry is
                    // dropped and reported below.
                    if (string.IsNullOrEmpty(adID))
                    {
						errMessage = "No Ad ID";
                        continue;
                    }

                    var info = new AdInfo(adID, ad_units);

                    // A repeated adID makes Add throw; the catch keeps the entries parsed before
                    // it.
                    dict.Add(adID, info);
                }
            }
            catch (Exception e)
            {
                errMessage = "Exception: " + e.Message;
                Debug.LogError(e.Message);
            }

            // An error or an empty result is reported once per load, but the parsed entries are
            // still applied.
            if (!string.IsNullOrEmpty(errMessage) || dict.Count == 0)
            {
                Analytics.LogEvent("Ad", "Error", string.IsNullOrEmpty(errMessage) ? "No infos" : errMessage, true);
            }

            // look for differences
            var hasChanges = dict.Count != adInfos.Count || dict.Any(x => !adInfos.ContainsKey(x.Key) || !adInfos[x.Key].Equals(x.Value));
            // Equality compares adID and each unit's Type and ID in order; names and the delayed
            // and shown counters are ignored. Example: reordering two units counts as a change,
            // but renaming one does not.
            if (hasChanges)
            {
                Debug.Log("Ads: Interstital controller [New AdInfos were found]");

                // Every waterfall is rebuilt even if only one entry changed. Destroying a
                // waterfall destroys its ad objects, so the cache is emptied and they are made
                // anew.
                foreach (var waterfall in interstitials.Values)
                {
                    waterfall.Destroy();
                }

                interstitials.Clear();
                adUnitToAd.Clear();

                // New AdInfo objects start with zero counters; when nothing changed, the old ones
                // and their counts are kept.
                adInfos = dict;

                RequestInterstitials();
            }
            else
            {
				Debug.Log("Ads: Interstital controller [Same AdInfos were found]");
            }
        }

        /// <summary>
        /// Weighted running average, old value 5 to this session 1, using time since app start.
        /// Example: a stored 60 and a 120 s session give (60*5+120)/6 = 70.
        /// </summary>
        public void SaveSessionLength()
        {
            var sessionLength = PlayerPrefs.GetFloat(mediumSessionKey, 60f);
            sessionLength = sessionLength * 5 + Time.realtimeSinceStartup;
            PlayerPrefs.SetFloat(mediumSessionKey, sessionLength / 6f);
        }

        private void RequestInterstitials()
        {
            foreach (var id in adInfos.Keys)
            {
                RequestInterstitial(id);
            }
        }

        private void RequestInterstitial(string adId)
        {
            InterstitialWaterfall interstitial;
            // The waterfall and its handlers are made once per adID; later calls only refresh and
            // load it.
            if (!interstitials.TryGetValue(adId, out interstitial) || interstitial == null)
            {
                interstitial = CreateWaterfall(adInfos[adId]);

                // Logs which configured unit was shown and its position in the adID's list; the
                // lookup uses adInfos as it stands when the event fires.
                interstitial.OnShowAd += (string adUnit) =>
                {
                    AdInfo info;
                    if (adInfos.TryGetValue(adId, out info))
                    {
                        var index = -1;
                        for (int i = 0; i < info.adUnits.Count; i++)
                        {
                            if (info.adUnits[i].ID.Equals(adUnit))
                            {
                                index = i;
                                break;
                            }
                        }

                        if (index != -1)
                        {
                            Debug.Log("AdsWaterfall " + info.adUnits[index].Name + " " + index);
                            Analytics.LogEvent("AdsWaterfall", info.adUnits[index].Name, index.ToString(), true);
                        }
                    }
                };

                // Closing an ad starts loading the next one for the same adID.
                interstitial.OnAdClosed += (sender, e) =>
                {
                    RequestInterstitial(adId);
                };

                interstitial.OnAdFailedToLoad += (sender, e) =>
                {
					Analytics.LogEvent("Ad", "FailedToLoad", true);
                };

                interstitials[adId] = interstitial;
            }

            // Refresh first rebuilds failed or shown sources, then LoadAd requests every idle one.
            interstitial.Refresh();
            interstitial.LoadAd();
        }

        private InterstitialWaterfall CreateWaterfall(AdInfo info)
        {
            var adList = new List<IInterstitialAd>();
            // Units of unsupported types come back null and are left out, so a waterfall may hold
            // fewer sources than its config lists.
            foreach (var adUnit in info.adUnits)
            {
                var ad = GetOrCreateAd(adUnit.Type, adUnit.ID);
                if (ad != null)
                {
                    adList.Add(ad);
                }
            }

            return new InterstitialWaterfall(adList);
        }

        private IInterstitialAd GetOrCreateAd(AdUnit.Types type, string adUnit)
        {
            IInterstitialAd ad;
            if (adUnitToAd.TryGetValue(adUnit, out ad))
            {
                return ad;
            }

            // Only GOOGLE creates an ad object; OGURY, UNITY and any other type leave ad null.
            switch (type)
            {
                case AdUnit.Types.GOOGLE:
                    ad = new GoogleInterstitialAd(adUnit);
                    break;
                case AdUnit.Types.OGURY:
                    Debug.LogWarning("Ad type \"ogury\" is present in config but ogury ads are not enabled in project");
                    break;
                case AdUnit.Types.UNITY:
                    Debug.LogWarning("Ad type \"unity\" is present in config but unity ads are not enabled in project");
                    break;
                default:
                    Debug.LogWarning("Unsupported ad type: " + type.ToString());
                    break;
            }

            // Unsupported types are cached as null, so their warnings are logged once per unit
            // until the rules change; CreateWaterfall skips the nulls.
            adUnitToAd.Add(adUnit, ad);

            return ad;
        }

        /// <summary>
        /// Unsupported or unknown adIDs do nothing.
        /// </summary>
        public void TryToShowInterstitial(string adID)
        {
            if (!AdSupported)
            {
                return;
            }

            AdInfo info;
            if (!adInfos.TryGetValue(adID, out info))
            {
                return;
            }

			TryToShowInterstitial(info);
        }

		private void TryToShowInterstitial(AdInfo info)
		{
            Analytics.LogEvent("Ad", "Try", info.adID, true);
			// Delay is checked first, so delayed attempts do not touch AdCenter's ignore window;
			// ShouldIgnoreAd counts every call it receives, even when the ad then turns out not to
			// be loaded.
			if (adCenter.ShouldDelayAd(info.adID))
            {
                Analytics.LogEvent("Ad", "Delay", info.adID, true);
                info.delayed++;
                return;
            }

            if (adCenter.ShouldIgnoreAd(info.adID))
            {
                Analytics.LogEvent("Ad", "Ignore", info.adID, true);
                return;
            }

            InterstitialWaterfall interstitial;
            if (interstitials.TryGetValue(info.adID, out interstitial) && interstitial != null && interstitial.IsLoaded)
            {
                Analytics.LogEvent("Ad", "Show", info.adID, true);

                info.shown++;
                interstitial.Show();
            }
            else
            {
                // A missing or unloaded waterfall is asked to load; nothing is shown on this call.
                Analytics.LogEvent("Ad", "NotLoaded", info.adID, true);
                RequestInterstitial(info.adID);
            }
		}

        /// <summary>
        /// Unsubscribes before destroying AdCenter, then destroys each waterfall and, with it, the
        /// ad objects.
        /// </summary>
        public void Destroy()
        {
			Debug.Log("Ads: Destroy controller");

            if (this.adCenter != null)
            {
                this.adCenter.OnRulesUpdated -= LoadInfos;

                this.adCenter.Destroy();
            }

            foreach (var waterfall in interstitials.Values)
            {
                waterfall.Destroy();
            }
        }

        private class AdUnit : IEquatable<AdUnit>
        {
            public enum Types
            {
                GOOGLE,
                OGURY,
                UNITY
            }

            public AdUnit(Types type, string id, string name = "")
            {
                Type = type;
                ID = id;
                Name = name;
            }

            public Types Type { get; set; }
            public String ID { get; set; }
            public String Name { get; set; }

            public bool Equals(AdUnit other)
            {
                return Type.Equals(other.Type) && ID.Equals(other.ID);
            }
        }

        /// <summary>
        /// Config for one adID; delayed counts attempts held back by the delay and shown counts ads
        /// shown, and neither is part of equality.
        /// </summary>
        private class AdInfo : IEquatable<AdInfo>
        {
            public string adID { get; private set; }
            public List<AdUnit> adUnits;
            public int delayed;
            public int shown;

            public AdInfo(string adID, List<AdUnit> units)
            {
                this.adID = adID;
                this.adUnits = units;
            }

            public bool Equals(AdInfo other)
            {
                return this.adID.Equals(other.adID) && this.adUnits.SequenceEqual(other.adUnits);
            }
        }
    }
}
