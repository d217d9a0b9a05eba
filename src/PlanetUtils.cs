/*
 * Helpers for planet rendering: a test of the planet disk against the sun disk as seen from the
 * camera that also places a flare, a lookup of texture files by platform and blur level, and a
 * path for high-detail surfaces under StoreEntry.StorageDir().
 */
using System;
using UnityEngine;
using System.IO;
using Evrerel;

public static class PlanetUtils
{
    /// <summary>
    /// Scales the sun's position and radius by the planet's distance over sunDistance so both
    /// bodies compare as if equally far, then works with angular radii AlphaS, AlphaP and
    /// separation Alpha. Returns 1 when the scaled sun is over twice the planet's radius, more than
    /// 90° from the planet direction, clear of the planet disk, or nearer than the planet; only an
    /// overlap sets flarePosition.
    /// </summary>
    public static float CalculateSunIntersection(float planetRadius, 
        Vector3 planetLastPosition, Vector3 sunPosition, Vector3 cameraPosition,
         float sunDistance, float sunRadius, ref Vector3 flarePosition)
    {
        Vector3 cameraToPlanet = planetLastPosition - cameraPosition;

        float magnitude = cameraToPlanet.magnitude;   // расстояние до планеты
        float rmag = magnitude / sunDistance;
        sunPosition *= rmag;
        sunRadius *= rmag;
        float distance = magnitude;      //planet's distance to camera

        Vector3 cameraToSun = sunPosition - cameraToPlanet;
        float distance2 = cameraToSun.magnitude;

        float sinAlphaS = sunRadius / distance;
        float sinAlphaP = planetRadius / distance;

        if (sunRadius / planetRadius > 2) 
        {
            return 1;
        }

        float cosAlpha = Vector3.Dot(sunPosition, cameraToPlanet) / (distance * distance);
        if (cosAlpha < 0)
        {
            return 1;
        }
        
        float AlphaS = Mathf.Asin(sinAlphaS);
        float AlphaP = Mathf.Asin(sinAlphaP);
        float Alpha = Mathf.Acos(cosAlpha);
        
        if (AlphaS + AlphaP < Alpha)
        {
            return 1;
        }
        if (magnitude > sunDistance)
        {
            return 1;
        }
        
        float AlphaIP = (float)Math.PI / 2 - Alpha / 2;
        float x = distance * sinAlphaP / Mathf.Sin(AlphaP + AlphaIP);
        float ratioIP = x / distance2;

        // The flare sits midway between p1 and p2, both on the line through the planet and the
        // scaled sun, moved back by the camera position.
        Vector3 p1 = (1 - ratioIP) * cameraToPlanet + ratioIP * sunPosition;
        float AlphaSP = AlphaIP - AlphaS;
        float s = distance * sinAlphaS / Mathf.Sin(AlphaSP);
        float ratioSP = s / distance2;
        Vector3 p2 = -ratioSP * cameraToPlanet + (1 + ratioSP) * sunPosition;

        flarePosition = cameraPosition + (p1+p2)/2;

        // The two formulas meet at Alpha = AlphaS - AlphaP, e.g. AlphaS 0.01 and AlphaP 0.005 give
        // 0.5 at Alpha 0 and 0.75 at Alpha 0.01.
        return AlphaS > Alpha + AlphaP ? (AlphaS - AlphaP) / AlphaS : (AlphaS + Alpha - AlphaP) / (2f * AlphaS);
    }

    /// <summary>
    /// Tries blur levels from blurIndex down to 0 and returns the first platform file path found,
    /// without its extension. Each miss also tries a bundled resource; the first one found ends the
    /// search with a null path and the texture in resourceTexture.
    /// </summary>
    public static string GetTextureName(string TextureBaseName, string textureKind, int blurIndex, out Texture2D resourceTexture)
    {
        resourceTexture = null;
        string textureName = TextureBaseName;
        for (int i = blurIndex; i >= 0; i--)
        {
            RuntimePlatform platform = Application.platform;
            string texname = string.Empty;
            string texpath = string.Empty;
            // Folder plus two-digit level, e.g. kind "Surface", base "earth", level 3 give
            // "Surface/earth03".
            string tex = string.Format("{0}{1:00}", textureKind + "/" + textureName, i);

            // Only the macOS editor and player, iPhone and Android get a folder and extension; in
            // the editor the folder sits beside the project's Assets folder.
            switch (platform)
            {
                case RuntimePlatform.OSXEditor:
                    texname = Path.Combine(Application.dataPath, "../DDSTextures/" + tex);
                    texpath = texname + ".dds";
                    break;
                case RuntimePlatform.OSXPlayer:
                    texname = Path.Combine(Application.streamingAssetsPath, "DDSTextures/" + tex);
                    texpath = texname + ".dds";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    texname = Path.Combine(Application.streamingAssetsPath, "PVRTextures/" + tex);
                    texpath = texname + ".pvr";
                    break;
                case RuntimePlatform.Android:
                    texname = Path.Combine(Application.streamingAssetsPath, "ETCTextures/" + tex);
                    texpath = texname + ".pvr";
                    break;
                default:
                    break;
            }

            if (TextureManager.Instance.FileExists(texpath))
                return texname;
            
            resourceTexture = (Texture2D)Resources.Load("PlanetTextures/" + tex);
            if (resourceTexture != null)
                return null;
        }
        return null;
    }

    public static bool HasHiSurface(string planetName)
    {
        // False for every name.
        return false;
    }

    public static string GetHiSurfacePath(string planetName)
    {
        // Capitalizes the first letter, e.g. "mars" becomes "Mars"; an empty name makes Substring
        // throw ArgumentOutOfRangeException.
        string newName = planetName.Substring(0, 1).ToUpper() + planetName.Substring(1);
        return Path.Combine(StoreEntry.StorageDir(), newName);
    }
}
