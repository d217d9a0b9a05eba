/*
 * Turns the remote "ads_config_json" list into per-adID blocks and decides, for each ad request,
 * whether it is still too early in the session and whether to skip it by chance. Rules load in the
 * constructor and again after each RemoteConfig fetch. Rules exposes the raw list and raises
 * OnRulesUpdated after a non-null load, so other code can parse it as well. Window counters start
 * from zero on each reload.
 */
using System;
using System.Collections.Generic;
using Evrerel.MathLib;
using UnityEngine;

namespace Evrerel.Service
{
    public class AdCenter
    {
        private readonly int windowLength = 10;
        private Dictionary<string, AdBlock> ads = new Dictionary<string, AdBlock>();
        private float mediumSessionLength;
        private object rules;

        public AdCenter(float sessionLength)
        {
            Debug.Log("Create AdCenter");
			
            this.mediumSessionLength = sessionLength;
			
            this.LoadRules();
            RemoteConfig.Instance.OnFetchComplete += this.LoadRules;
        }

        public event Action OnRulesUpdated;

        public object Rules
        {
            get
            {
                return this.rules;
            }

            // Only non-null values raise OnRulesUpdated, so clearing Rules at the start of a
            // reload notifies nobody.
            private set
            {
                this.rules = value;
                if (this.rules != null && this.OnRulesUpdated != null)
                {
                    this.OnRulesUpdated();
                }
            }
        }

        private void LoadRules()
        {
            Debug.Log("Getting rules");

            // While the reload runs, Rules is null; if the config value is missing it stays null
            // and no event fires.
            this.Rules = null;
            var rules = RemoteConfig.Instance.GetValue<List<object>>("ads_config_json");

            if (rules == null)
            {
                PrintError("LoadAds", "Can't parse file");
                return;
            }

            try
            {
                ads.Clear();

                var lst = rules as List<object>;
                if (lst == null)
                {
                    this.PrintError("LoadAds", "Can't find AdBlocks");
                    return;
                }

                // A duplicate adID makes Add throw; the catch below logs it, and the blocks read
                // before it stay in place.
                foreach (var block in lst)
                {
                    var dict = block as Dictionary<string, object>;

                    var ad = new AdBlock();

                    ad.adId = dict["adID"] as string;

                    if (dict.ContainsKey("adProbability"))
                    {
                        ad.adProbability = Mathf.Clamp01(Convert.ToSingle(dict["adProbability"]));
                    }

                    if (dict.ContainsKey("adDelayInSeconds"))
                    {
                        ad.adDelayInSeconds = Convert.ToSingle(dict["adDelayInSeconds"]);
                    }

                    if (dict.ContainsKey("adDelayInPercents"))
                    {
                        ad.adDelayInPercents = Convert.ToSingle(dict["adDelayInPercents"]);
                    }

                    // Only a block with coef uses the windowed quota in ShouldIgnoreAd.
                    if (dict.ContainsKey("coef"))
                    {
                        ad.coef = Convert.ToSingle(dict["coef"]);
                        ad.simpleIgnore = false;
                    }

                    this.ads.Add(ad.adId, ad);
                }
            }
            catch (Exception e)
            {
                this.PrintError("LoadAds", e.Message);
                return;
            }
            finally
            {
                // Set once the blocks are rebuilt, so OnRulesUpdated listeners see the new ones.
                this.Rules = rules;
            }


			Debug.Log("AdCenter: Rules loaded. " + ads.Count + " adBlocks found.");
        }

        private void PrintError(string name, string message)
        {
            Debug.LogError(string.Format("AdCenter.{0}: {1}", name, message));
        }



        /// <summary>
        /// Unknown ids are never delayed, and -1 disables each check. Example: adDelayInPercents
        /// 0.5 with a 60 s session delays until 30 s after app start.
        /// </summary>
        public bool ShouldDelayAd(string id)
        {
            if (!this.ads.ContainsKey(id))
            {
                return false;
            }

            var block = this.ads[id];
            if (block.adDelayInSeconds != -1 && Time.realtimeSinceStartup < block.adDelayInSeconds)
            {
                return true;
            }

            if (block.adDelayInPercents != -1 && Time.realtimeSinceStartup < block.adDelayInPercents * mediumSessionLength)
            {
                return true;
            }

            return false;
        }

        public bool ShouldIgnoreAd(string id)
        {
            if (!this.ads.ContainsKey(id))
            {
                return false;
            }

            var block = this.ads[id];
            // Without coef, the ad passes when the draw is at most adProbability.
            if (block.simpleIgnore)
            {
                if (UnityEngine.Random.Range(0f, 1f) > block.adProbability)
                {
                    return true;
                }

                return false;
            }

            // blocksTarget is the rounded count of ignores wanted per window, and prob is the
            // ignores still owed over the attempts left. Example: adProbability 0.7 gives
            // (int)(0.3*10+0.5) = 3, so prob starts at 3/10; after 7 tries with no ignore it is
            // 3/3 = 1, forcing the last three. Tries resets before reaching 10, so the divisor is
            // at least 1.
            var blocksTarget = (int)(Mathf.Clamp01(1f - block.adProbability) * windowLength + 0.5f);
            float prob = (float)(blocksTarget - block.blocks) / (windowLength - block.tries);
            if (prob < 1f)
            {
                // With coef 0.5 and 3 owed, 0.3 becomes 0.0375, which moves ignores toward the
                // window's end; a coef above 1 moves them earlier.
                prob = prob * Mathf.Pow(block.coef, blocksTarget - block.blocks);
            }

            prob = Mathf.Clamp01(prob);


            block.tries++;

            bool shouldBlock = false;
            // Once blocks reaches blocksTarget, prob is 0, so nothing more is ignored until the
            // reset.
            if (UnityEngine.Random.Range(0f, 1f) < prob)
            {
                shouldBlock = true;
                block.blocks++;
            }

            if (block.tries == windowLength)
            {
                block.tries = 0;
                block.blocks = 0;
            }

            return shouldBlock;
        }

        public void Destroy()
        {
            Debug.Log("ads : Destroy adcenter");

            if (RemoteConfig.HasInstance)
            {
                RemoteConfig.Instance.OnFetchComplete -= this.LoadRules;
            }
        }

        /// <summary>
        /// Per-adID state from one load; -1 marks an unset delay.
        /// </summary>
        private class AdBlock
        {
            public int tries = 0;
            public int blocks = 0;

            public string adId = string.Empty;

            public float adDelayInSeconds = -1f;
            public float adDelayInPercents = -1f;
            public float adProbability = 1f;

            public bool simpleIgnore = true;

            public float coef = 1f;
        }
    }
}
