/*
 * Fixed feature switches for rendering. Most are constants. Earth atmosphere needs
 * Evrerel.Device.Quality above 1, max-size textures need it above 2, and vertex program support
 * comes from SystemInfo.
 */
using UnityEngine;

public static class FeaturesAvailability
{
    public static bool UseHighPerformanceStars => false;
    public static bool UseDetailedPlanetMeshes => true;
    public static bool DrawEarthAtmosphere => Evrerel.Device.Quality > 1;
    public static bool UseEarthGlossShader => true;
    public static bool AllowMaxSizeTextures => Evrerel.Device.Quality > 2;
    public static bool UseDetailedSatellitesModels => false;
    public static bool AllowManyGalaxyPoints => true;
    public static bool SupportVertexProgram => SystemInfo.supportsVertexPrograms;
    public static bool HiSurfaceCapable => false;
    public static int UseBlur => 0;
}
