/*
 * Static helpers for a Unity scene. They classify screen shape, bake an anaglyph copy of a texture
 * on the GPU and build a projection with no far plane. They also load numbered texture series from
 * Resources with fallback to lower suffixes, save a render texture as PNG, and find, create or
 * recolor components. The readback helpers swap RenderTexture.active and put the previous target
 * back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using Evrerel.Interface;

namespace lib
{
    public static class Utils
    {
        /// <summary>
        /// Divides the long side by the short one, so orientation doesn't matter, then picks the
        /// nearest reference ratio by splitting at midpoints. For example, 1.33 is below the first
        /// midpoint (about 1.42) and gives 0.
        /// </summary>
        public static int ScreenProportions {
            get {
                float max = Math.Max(Screen.width, Screen.height);
                float min = Math.Min(Screen.width, Screen.height);
                float par = max / min;
                // A ratio of 1.6 is below (1.51 + 1.79) / 2 = 1.65, so it gives 1.
                var proportions = new double[] { 1.3291139240506329, 1.5106382978723405, 1.7872340425531914 };
                if (par < (proportions[0] + proportions[1]) / 2.0) {
                    return 0;
                } else if (par < (proportions[1] + proportions[2]) / 2.0) {
                    return 1;
                }
                return 2;
            }
        }
        
        /// <summary>
        /// Appends l for landscape or p for portrait, as in 1l. A square screen counts as portrait.
        /// </summary>
        public static string ScreenProportionsAndOrientation {
            get {
                return ScreenProportions + (Screen.width > Screen.height ? "l" : "p");
            }
        }
    
        /// <summary>
        /// Returns a new Texture2D that the caller owns. The material and render texture are
        /// destroyed here.
        /// </summary>
        public static Texture MakeTextureAnaglyph(Texture texture, float offsetX)
        {
            Shader shader = Shader.Find("SolarSystem/MakeAnaglyph");
            Material material = new Material(shader);
            material.SetFloat("_OffsetX", offsetX);
            RenderTexture rendTexture = new RenderTexture(texture.width, texture.height, 0, RenderTextureFormat.ARGB32);
            Graphics.Blit(texture, rendTexture, material, 0);
            Texture2D newTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
            // ReadPixels reads from the active render texture, so the blit target is made active
            // for the copy.
            RenderTexture tempRT = RenderTexture.active;
            RenderTexture.active = rendTexture;
            newTexture.ReadPixels(new Rect(0f, 0f, newTexture.width, newTexture.height), 0, 0);
            newTexture.Apply();
            RenderTexture.active = tempRT;
            UnityEngine.Object.Destroy(rendTexture);
            UnityEngine.Object.Destroy(material);
            return newTexture;
        }

        /// <summary>
        /// Symmetric perspective projection with width and height measured at the near plane. The
        /// third row sends points at distance near to -1 in clip depth, and depth approaches 1 as
        /// distance grows without bound.
        /// </summary>
        public static Matrix4x4 GetInfiniteMatrix(float width, float height, float near) {
            Matrix4x4 matrix = new Matrix4x4();
            matrix[0, 0] = 2.0f * near / width;
            matrix[0, 1] = 0.0f;
            matrix[0, 2] = 0.0f;
            matrix[0, 3] = 0.0f;
            matrix[1, 0] = 0.0f;
            matrix[1, 1] = 2.0f * near / height;
            matrix[1, 2] = 0.0f;
            matrix[1, 3] = 0.0f;
            matrix[2, 0] = 0.0f;
            matrix[2, 1] = 0.0f;
            matrix[2, 2] = -1.0f;
            matrix[2, 3] = -2.0f * near;
            matrix[3, 0] = 0.0f;
            matrix[3, 1] = 0.0f;
            matrix[3, 2] = -1.0f;
            matrix[3, 3] = 0.0f;
            return matrix;
        }
        
        /// <summary>
        /// Loads path00, path01 and so on until the first missing index, so a gap ends the series.
        /// Returns null, not an empty array, when path00 is missing.
        /// </summary>
        public static Texture[] LoadTextures(string path) {
            int count = 0;
            List<Texture> list = null;
            while (true) {
                Texture texture = (Texture)Resources.Load(String.Format("{0}{1:00}", path, count), typeof(Texture));
                if (null == texture) {
                    break;
                }
                if (0 == count) {
                    list = new List<Texture>();
                }
                list.Add(texture);
                count++;
            }
            if (null != list) {
                return list.ToArray();
            }
            return null;
        }
        
        /// <summary>
        /// Fills each slot with path{idx:00}_L2, falling back to _L1 and then _L0. The first index
        /// with no level found stops the loop and leaves that slot and the later ones unchanged.
        /// </summary>
        public static void LoadTextures(string path, Texture[] textures) {
            for (int idx = 0; idx < textures.Length; idx++)
            {
                Texture texture = null;
                for (int detIdx = 2; detIdx >= 0; detIdx--) {
                    texture = (Texture)Resources.Load(String.Format("{0}{1:00}_L{2}", path, idx, detIdx), typeof(Texture));
                    if (null != texture) {
                        break;
                    }
                }
                if (null == texture) {
                    break;
                }
                textures[idx] = texture;
            }
        }

        /// <summary>
        /// Tries every level of one blur index before dropping to the next lower one, and returns
        /// the first hit or null. For 1 and 2 the order is 01_L2, 01_L1, 01_L0, 00_L2, 00_L1,
        /// 00_L0.
        /// </summary>
        public static Texture LoadTexture(string path, int BlurIndex, int LODIndex) {
            Texture texture = null;
            for (int blurIdx = BlurIndex; blurIdx >= 0; blurIdx--) {
                for (int detIdx = LODIndex; detIdx >= 0; detIdx--) {
                    texture = (Texture)Resources.Load(String.Format("{0}{1:00}_L{2}", path, blurIdx, detIdx), typeof(Texture));
                    if (null != texture) {
                        break;
                    }
                }
                if (null != texture) {
                    break;
                }
            }
            return texture;
        }
        
        /// <summary>
        /// RGB24 drops alpha from the saved PNG. An older file at the path is overwritten whole.
        /// </summary>
        public static void Texture2File(RenderTexture tex, string path) {
            RenderTexture tempRT = RenderTexture.active;
            RenderTexture.active = tex;
            int width = tex.width;
            int height = tex.height;
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();
            byte[] content = texture.EncodeToPNG();
            UnityEngine.Object.Destroy(texture);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) {
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(content);
                writer.Flush();
                writer.Close();
            }
            RenderTexture.active = tempRT;
        }
        
        /// <summary>
        /// GameObject.Find returns null when no active object has the name, and this call then
        /// throws instead of returning null.
        /// </summary>
        public static T FindComponent<T>(string objectName) where T : UnityEngine.Component {
            return GameObject.Find(objectName).GetComponent<T>();
        }

        /// <summary>
        /// Returns the component of type T on the root of the new instance of
        /// Resources/Prefabs/prefabName.
        /// </summary>
        public static T CreateComponent<T>(string prefabName) where T : UnityEngine.Component {
            return ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + prefabName))).GetComponent<T>();
        }
        
        /// <summary>
        /// Depth-first over the whole hierarchy. Nodes without Colored are skipped, but their
        /// children are still visited.
        /// </summary>
        public static void ColorizeRecursively(Transform transform, Color c) {
            if (null == transform) {
                return;
            }
            Colored colored = transform.GetComponent<Colored>();
            if (null != colored) {
                colored.color = c;
            }
            foreach (Transform child in transform) {
                ColorizeRecursively(child, c);
            }
        }
    }
}
