/*
 * Watches the frame rate and, at a 60 fps target, asks for quality changes through the
 * qualityChange delegate. DynamicQuality is a lazily created singleton. Its constructor finds or
 * creates a GameObject named DynamicQuality and makes sure it carries a DynamicQualityBehaviour.
 * That behaviour samples frame times in Update, smooths them into an FPS figure and raises +1 or
 * -1, then clears its samples so each request starts a fresh measurement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evrerel
{
    public class DynamicQuality
    {
        private static DynamicQuality _instance = null;

        private GameObject go = null;
        private DynamicQualityBehaviour behaviour;

        /// <summary>
        /// Must be assigned before FPS settles, because Update invokes it without a null check.
        /// </summary>
        public System.Action<int> qualityChange;

        public DynamicQuality()
        {
            if (go == null)
            {
                go = GameObject.Find("/DynamicQuality");
                if (go == null)
                {
                    go = new GameObject();
                    go.transform.parent = null;
                    go.name = "DynamicQuality";

                    behaviour = go.AddComponent<DynamicQualityBehaviour>();
                    // Only a newly created object is kept alive across scene loads; one that is
                    // found already is left as it is.
                    GameObject.DontDestroyOnLoad(go);
                }
                else
                {
                    behaviour = go.GetComponent<DynamicQualityBehaviour>();
                    if (behaviour == null)
                    {
                        behaviour = go.AddComponent<DynamicQualityBehaviour>();
                    }
                }
            }
        }

        public static DynamicQuality Instance
        {
            get
            {

                if (_instance == null)
                {
                    _instance = new DynamicQuality();
                }

                return _instance;
            }
        }

        public void Reset()
        {
            if (behaviour != null)
            {
                behaviour.Reset();
            }
        }
    }

    public class DynamicQualityBehaviour : MonoBehaviour
    {
        private double FPS = 0;
        private Queue<double> dts = new Queue<double>();

        private double prevdt = 0;

        public DynamicQualityBehaviour()
        {
        }

        private void Start()
        {
        }

        public void Reset()
        {
            dts.Clear();
            FPS = 0;
        }

        private void Update()
        {
            double dt = Time.deltaTime;

            // A frame is skipped if its dt is not positive, is 50 seconds or more, or has no
            // previous frame time to compare with.
            if (dt > 0 && dt < 50 && prevdt != 0)
            {
                // Frames whose time jumps against the previous one are ignored. For example,
                // prevdt 0.016 and dt 0.030 give a ratio of 1.875, which is rejected. prevdt still
                // updates below, even for a rejected frame.
                if (dt / prevdt > 0.6 && dt / prevdt < 1.6)
                {
                    dts.Enqueue(dt);
                    // From the 20th accepted sample on, FPS is recomputed over the 20 most recent
                    // samples, and then the oldest is dropped. A mean of 0.02 s gives FPS 50,
                    // which triggers nothing.
                    if (dts.Count >= 20)
                    {
                        FPS = 1 / dts.Average();
                        dts.Dequeue();
                    }
                }
            }

            prevdt = dt;

            // Reset sets FPS to zero after each request, so the next change needs another 20
            // accepted frames.
            if (FPS != 0)
            {
                if (Application.targetFrameRate == 60 && FPS > 55)
                {
                    DynamicQuality.Instance.qualityChange(1);
                    this.Reset();
                }
                else if (Application.targetFrameRate == 60 && FPS < 15)
                {
                    DynamicQuality.Instance.qualityChange(-1);
                    this.Reset();
                }
            }
        }
    }
}
