/*
 * Builds the point clouds drawn as GLPointsData: stars and Milky Way particles read from binary
 * files in StreamingAssets, a procedurally placed galaxy fog disk, HUD points copied from
 * PlanetLoader, and random asteroid and Kuiper belts. Each public Load method fills a set, gives
 * it draw parameters from the Config built in the constructor, marks it active, names it, and
 * calls UpdateVBO once its arrays are final. It then appends the set to AllPoints1 or AllPoints2
 * and keeps it in a field. ApplyTextures works only on sets already loaded, so it belongs after
 * the Load calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Evrerel.Astronomy;

public class PointsManager
{
    /// <summary>
    /// Each set stays null until its Load method runs; stars, galaxy and fog go to AllPoints1, HUD
    /// and belt sets to AllPoints2.
    /// </summary>
    public GLPointsData starsPointsData = null;
    public GLPointsData hudPointsData = null;
    public GLPointsData galaxyFogPointsData = null;
    public GLPointsData galaxyPointsData = null;

    public GLPointsData asteroidPointsData1 = null;
    public GLPointsData asteroidPointsData2 = null;
    public GLPointsData kuiperPointsData1 = null;
    public GLPointsData kuiperPointsData2 = null;

    /// <summary>
    /// Every Load call appends, so calling one twice leaves both sets in the list while the field
    /// keeps only the newer one.
    /// </summary>
    public List<GLPointsData> AllPoints1 = new List<GLPointsData>();
    public List<GLPointsData> AllPoints2 = new List<GLPointsData>();

    private Config _config;

    public PointsManager()
    {
        _config = Config.GetSettings();
    }

    /// <summary>
    /// Draw parameters for each kind of point set, built once per PointsManager.
    /// </summary>
    private struct Config
    {
        public GLPointsParams GalaParams;
        public GLPointsParams GalaxyFogParams;
        public GLPointsParams StarParams;
        public GLPointsParams AsteroidParams;
        public GLPointsParams KuiperParams;
        public GLPointsParams HudParams;

        private static Config GetPointSettings() //large 3d screen
        {
            var cfg = new Config();
            // Multiplies the first, second and fourth arguments of every set below, so those
            // values follow the BestFit pixel scale.
            float sc = Utils.PixelScale(PixelScaleMode.BestFit);

            cfg.GalaParams      = new GLPointsParams(4f * sc, 128f * sc, 10f, 8f * sc, 4e-13f);
            cfg.GalaxyFogParams = new GLPointsParams(8f * sc, 256f * sc, 10f, 32f * sc, 8e-13f);
            cfg.StarParams      = new GLPointsParams(5f * sc, 32f * sc, AstroConstants.GalaStarToScreenCoef, 8f * sc, 2e-13f);
            cfg.HudParams       = new GLPointsParams(5f * sc, 32f * sc, 1f,    8f * sc, 2E+7f);
            cfg.AsteroidParams  = new GLPointsParams(2f * sc, 6f * sc, 10f,    2f * sc, 4E+7f);
            cfg.KuiperParams    = new GLPointsParams(2f * sc, 6f * sc, 10f,    2f * sc, 4E+7f);
     
            return cfg;
        }

        /// <summary>
        /// Sets only StarParams; every other field keeps the struct default.
        /// </summary>
        private static Config GetSettingsSimple() //simple screen
        {
            var cfg = new Config();
            cfg.StarParams = new GLPointsParams(0f, 32f, 1f, 4f, 1f);
            return cfg;
        }

        /// <summary>
        /// Returns the large-screen parameters from GetPointSettings.
        /// </summary>
        public static Config GetSettings()
        {
            return GetPointSettings();
        }
    }

    /// <summary>
    /// Reshapes galaxy particles around the sun: nearer particles grow, and very near ones are
    /// spread further from the galactic plane. Positions are then shrunk by 1e-10 and alpha is cut
    /// to 80 percent.
    /// </summary>
    private static void HiperbolateMilkyWayParticles(ref GLPointsData galact)
    {
        for(int i = 0; i < galact.Points.Length; ++i)
        {
            Vector3 pos = galact.Points[i];
            // In this frame y is the height above the galactic plane, which the stretch below acts
            // on.
            Vector3 posg = Quaternion.Inverse(AstroConstants.GalaxyRotation) * pos; //get pos in "galaxy" coords

            // Distance to the sun in units of 7e14, measured on the still unscaled positions; the
            // floor below keeps the divisions from reaching zero.
            float r = (pos - GalaxyModel.SunPos).magnitude / 7e14f;
            r = Math.Max(r, 0.00001f);

            // Size grows as the particle nears the sun: r = 0.5 doubles it, r = 2 halves it.
            galact.Sizes[i] = galact.Sizes[i] / r;

            // Keeps the sign of y and stretches the height only when r*190 < 1; the divisor is at
            // least 0.4, so for r up to about 0.0021 the height grows 2.5 times, and from r =
            // 1/190 upward it is unchanged.
            posg.y = posg.y / Mathf.Abs(posg.y) * Mathf.Max(Mathf.Abs(posg.y), Mathf.Abs(posg.y) / Mathf.Max(r * 190f, 0.4f));

            // Rotates back to world axes before the 1e-10 scale, so the stretch above follows the
            // galaxy's own vertical axis.
            galact.Points[i] = AstroConstants.GalaxyRotation * posg;
            galact.Points[i] = galact.Points[i] * (float)1E-10;

            ColorByte clr = galact.Colors[i];
            clr.a = (byte)(0.8f * clr.a);
            galact.Colors[i] = clr;
        }

        // Runs after the loop, so this point's size and alpha were still adjusted, but its
        // position ends at the origin.
        galact.Points[galact.Points.Length - 1] = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Multiplies every position by the same factor; colors and sizes are untouched.
    /// </summary>
    private static void ScaleStarParticles(ref GLPointsData star, float scale)
    {
        for(int i = 0; i < star.Points.Length; ++i)
            star.Points[i] = star.Points[i] * scale;
    }

    /// <summary>
    /// Reads a point file from StreamingAssets: an Int32 count, then per point seven floats x, y,
    /// z, r, g, b and size. Positions are rotated, then scaled; colors get full alpha.
    /// </summary>
    private GLPointsData LoadBinaryPoints(string name, Quaternion rotation, float scale)
    {
        var res = new GLPointsData();
        string fpath = Path.Combine(Application.streamingAssetsPath, name);
        byte[] array = Utils.LoadBinaryFromStreamingAssets(fpath);
        var ms = new MemoryStream(array);
        BinaryReader br = new BinaryReader(ms);

        int count = br.ReadInt32();

        res.Points = new Vector3[count];
        res.Colors = new ColorByte[count];
        res.Sizes = new float[count];
        for (int i = 0; i < count; ++i)
        {
            float x = br.ReadSingle();
            float y = br.ReadSingle();
            float z = br.ReadSingle();

            float r = br.ReadSingle();
            float g = br.ReadSingle();
            float b = br.ReadSingle();

            res.Points[i] = rotation * new Vector3(x, y, z) * scale;
            res.Colors[i] = new ColorByte(r, g, b, 1.0f);

            res.Sizes[i] = br.ReadSingle();
        }

        ms.Close();
        br.Close();

        res.Colors[0] = new ColorByte(0,0,0,0); //reset center color
        // Params and Active are provisional; every caller in this file overwrites both.
        res.Params = _config.GalaParams;
        res.Active = false;

        return res;
    }

    /// <summary>
    /// Scatters 350 points in a ring of radius AsteroidBeltRadius in the XZ plane, drawing from the
    /// shared SolarSystem.rnd, so each call gives a different belt.
    /// </summary>
    private GLPointsData GenerateAsteroidPoints()
    {
        var gl_pd = new GLPointsData();
        int count = 350;
        gl_pd.Points = new Vector3[count];
        gl_pd.Colors = new ColorByte[count];
        gl_pd.Sizes = new float[count];

        float r1 = AstroConstants.AsteroidBeltRadius;
        float r_width = r1 / 4f;

        for(int i = 0; i < count; ++i)
        {
            float fi = (float)SolarSystem.rnd.NextDouble() * 2f * Mathf.PI;
            // t in [-0.5, 0.5) drives both the radius and the thickness.
            float t = (float)SolarSystem.rnd.NextDouble() - 0.5f;

            // Height factor in [-1.05, 1.05).
            float sgn = ((float)SolarSystem.rnd.NextDouble() - 0.5f) * 2.1f;
            // 8t³ runs from -1 to 1, so radii fall within r1 ± r_width and bunch near r1: t = 0.25
            // gives r1 + 0.125·r_width.
            float r = r1 + 8f * t * t * t * r_width;

            // Thickness peaks at 0.25·r_width at t = 0 and narrows to zero at the inner and outer
            // edges.
            gl_pd.Points[i] = new Vector3(r * Mathf.Cos(fi), r_width * (0.25f - Mathf.Abs(t * t)) * sgn, r * Mathf.Sin(fi));
            // Gray levels span 0.3 to 0.55.
            float gray = (float)SolarSystem.rnd.NextDouble() / 4f + 0.3f;
            gl_pd.Colors[i] = new ColorByte(gray, gray, gray, 1f);
            // Sizes span 50 to 550.
            gl_pd.Sizes[i] = (0.1f + (float)SolarSystem.rnd.NextDouble()) * 500f; 
        }

        gl_pd.Params = _config.AsteroidParams;
        gl_pd.Active = true;
        // LoadBelts replaces this name with asteroids1 or asteroids2.
        gl_pd.name = "asteroids";
        return gl_pd;
    }

    /// <summary>
    /// Same construction as the asteroid belt, but with 400 points, a band of 0.45·r1 on each side,
    /// a height factor in [-1, 1) and sizes from 500 to 5500. No name is set here.
    /// </summary>
    private GLPointsData GenerateKuiperPoints()
    {
        var gl_pd = new GLPointsData();
        int count = 400;
        gl_pd.Points = new Vector3[count];
        gl_pd.Colors = new ColorByte[count];
        gl_pd.Sizes = new float[count];

        float r1 = AstroConstants.KuiperBeltRadius;
        float r_width = r1 * 0.45f;

        for(int i = 0; i < count; ++i)
        {
            float fi = (float)SolarSystem.rnd.NextDouble() * 2f * Mathf.PI;
            float t = (float)SolarSystem.rnd.NextDouble() - 0.5f;

            float sgn = ((float)SolarSystem.rnd.NextDouble() - 0.5f) * 2f;
            float r = r1 + 8f * t * t * t * r_width;

            gl_pd.Points[i] = new Vector3(r * Mathf.Cos(fi), r_width * (0.25f - Mathf.Abs(t * t)) * sgn, r * Mathf.Sin(fi));
            float gray = (float)SolarSystem.rnd.NextDouble() / 4f + 0.3f;
            gl_pd.Colors[i] = new ColorByte(gray, gray, gray, 1f);
            gl_pd.Sizes[i] = (0.1f + (float)SolarSystem.rnd.NextDouble()) * 5000f; 
        }
        gl_pd.Params = _config.KuiperParams;
        gl_pd.Active = true;
        return gl_pd;
    }

    /// <summary>
    /// Cuts a unit disk into rings of width r_step and splits each ring into equal sectors whose
    /// area is close to S = π·r_step², with one random point per sector. The disk is then scaled to
    /// radius 8e12 around the sun in the galaxy plane.
    /// </summary>
    private GLPointsData GenerateGalaxyFogPoints()
    {
        int count;
        float r_step;
        // Picks either 400 points on fine rings or 10 points on coarse ones.
        if (FeaturesAvailability.AllowManyGalaxyPoints) //pc-only - so far
        {
            count = 400;
            r_step = 0.06f;
        }
        else
        {
            count = 10; 
            r_step = 0.12f;
        }

        float R = (float)8e12;
        float S = (float)Math.PI * r_step * r_step;
        float r_low = 0f;
        float phi_low = 0f;

        float r_up = 0f;
        float phi_up = 0f;

        float r = 0f;
        float phi = 0f;

        var gl_pd = new GLPointsData();

        gl_pd.Points = new Vector3[count];
        gl_pd.Colors = new ColorByte[count];
        gl_pd.Sizes = new float[count];

        //iterate over circular ranges
        for(int i = 0; i < count; ++i)
        {
            // Once a ring would pass the unit radius the loop stops, leaving later slots at their
            // defaults.
            r_up = r_low + r_step;
            if (r_up > 1f)
                break; //nothing to generate

            // Raw angle for a sector of area S, since a ring sector of angle a has area a·(r_up² −
            // r_low²)/2.
            phi_up = phi_low + 2f * S / (r_up * r_up - r_low * r_low);
            const float _2pi = 2 * Mathf.PI;
            // Shrinks the raw angle so a whole number of sectors fills the ring. With r_step 0.12
            // the first ring gets one sector of 2π; the second ring, 0.12 to 0.24, gets a raw
            // angle of 2π/3 and so three sectors.
            float dph = _2pi / Mathf.Ceil(_2pi / (2f * S / (r_up * r_up - r_low * r_low)));
            phi_up = phi_low + dph;

            // Moving to the next ring uses up one loop index without writing that slot.
            if (phi_up > _2pi)
            {//switch to next circle
                r_low += r_step;
                r_up += r_step;
                phi_low = 0f;
                continue;
            }

            //generate point within this range
            r = (float)SolarSystem.rnd.NextDouble() * (r_up - r_low) + r_low;
            phi = (float)SolarSystem.rnd.NextDouble() * (phi_up - phi_low) + phi_low;
            // The point lies in the XZ plane at a random radius and angle inside the sector.
            Vector3 fpos = new Vector3(r * Mathf.Cos(phi), 0f, r * Mathf.Sin(phi));
            // The next sector starts where this one ends.
            phi_low = phi_up; //set to next step

            // y is zero here, so the R/10 vertical scale has no effect; x and z reach up to 8e12
            // before rotation into the galaxy plane.
            fpos = AstroConstants.GalaxyRotation * Vector3.Scale(fpos, new Vector3(R, R / 10f, R));
            gl_pd.Points[i] = GalaxyModel.SunPos + fpos;

            // Same 1e-10 screen scale as the galaxy particles.
            gl_pd.Points[i] = gl_pd.Points[i] * (float)1E-10;

            //set size
            float dist = fpos.magnitude;
            // Size falls off as 8e24/dist and is capped at 3e12 for points within about 2.7e12 of
            // the sun, including a point at distance zero.
            gl_pd.Sizes[i] = Mathf.Min((float)8E24 / dist, (float)3E12);

            //set color
            float gray = (float)SolarSystem.rnd.NextDouble() / 4f + 0.3f;
            // Alpha 0.1 makes each fog point faint.
            gl_pd.Colors[i] = new ColorByte(gray, gray, gray, 0.1f);
        }

        gl_pd.Params = _config.GalaxyFogParams;
        gl_pd.Active = true;

        return gl_pd;
    }

    /// <summary>
    /// Loads Stars.dat with the GalaToScreen rotation and scale 10, then multiplies by 1e-10, for a
    /// net position scale of 1e-9. The VBO is built only after the rescale and the Params change.
    /// </summary>
    public void LoadStars()
    {
        var gl_pd = LoadBinaryPoints("Stars.dat", AstroConstants.GalaToScreen, 10f);
        ScaleStarParticles(ref gl_pd, 1E-10f);
        gl_pd.Params = _config.StarParams;
        gl_pd.Active = true;
        gl_pd.name = "_starsPointsData";
        gl_pd.UpdateVBO();
        AllPoints1.Add(gl_pd);
        starsPointsData = gl_pd;
    }

    /// <summary>
    /// Copies PlanetLoader's current points, colors and sizes into new arrays, so later changes to
    /// those lists are not seen by this set.
    /// </summary>
    public void LoadHuds()
    {
        var gl_pd = new GLPointsData();
        gl_pd.Points = PlanetLoader.Points.ToArray();
        gl_pd.Colors = PlanetLoader.Colors.ToArray();
        gl_pd.Sizes = PlanetLoader.Sizes.ToArray();
        gl_pd.Params = _config.HudParams;
        gl_pd.Active = true;
        gl_pd.name = "_hudPointsData";
        gl_pd.UpdateVBO();
        AllPoints2.Add(gl_pd);

        hudPointsData = gl_pd;
    }

    /// <summary>
    /// Builds the galaxy particles and then the fog disk; both go to AllPoints1.
    /// </summary>
    public void LoadGala()
    {
        // Uses scale 1 here because HiperbolateMilkyWayParticles measures sun distances on
        // unscaled positions and applies the 1e-10 scale itself.
        var gl_pd = LoadBinaryPoints("GalaPoints.dat", AstroConstants.GalaxyRotation, 1);
        HiperbolateMilkyWayParticles(ref gl_pd);
        gl_pd.Params = _config.GalaParams;
        gl_pd.Active = true;
        gl_pd.name = "_galaxyPointsData";
        gl_pd.UpdateVBO();
        AllPoints1.Add(gl_pd);
        galaxyPointsData = gl_pd;

        gl_pd = GenerateGalaxyFogPoints();
        gl_pd.name = "_galaxyFogPointsData";
        gl_pd.UpdateVBO();
        AllPoints1.Add(gl_pd);
        galaxyFogPointsData = gl_pd;
    }

    /// <summary>
    /// Builds two independent random asteroid sets and two Kuiper sets, each with its own name and
    /// VBO.
    /// </summary>
    public void LoadBelts()
    {
        var gl_pd = GenerateAsteroidPoints();
        gl_pd.name = "asteroids1";
        gl_pd.UpdateVBO();
        AllPoints2.Add(gl_pd);
        asteroidPointsData1 = gl_pd;

        gl_pd = GenerateAsteroidPoints();
        gl_pd.name = "asteroids2";
        gl_pd.UpdateVBO();
        AllPoints2.Add(gl_pd);
        asteroidPointsData2 = gl_pd;

        gl_pd = GenerateKuiperPoints();
        gl_pd.name = "kuiper1";
        gl_pd.UpdateVBO();
        AllPoints2.Add(gl_pd);
        kuiperPointsData1 = gl_pd;

        gl_pd = GenerateKuiperPoints();
        gl_pd.name = "kuiper2";
        gl_pd.UpdateVBO();
        AllPoints2.Add(gl_pd);
        kuiperPointsData2 = gl_pd;
    }

    /// <summary>
    /// Gives each loaded set a texture, adding the 3d suffix to the resource name when for3dTV is
    /// true. Sets still null are skipped, so this belongs after the Load methods. The asteroid and
    /// Kuiper sets both use AsteroidPoint, and the HUD set shares the star texture.
    /// </summary>
    public void ApplyTextures(bool for3dTV)
    {
        if (starsPointsData != null)
            starsPointsData.Tex = (Texture2D)Resources.Load("Textures/StarsPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));

        if (hudPointsData != null)
            hudPointsData.Tex = (Texture2D)Resources.Load("Textures/StarsPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));

        if (galaxyPointsData != null)
            galaxyPointsData.Tex = (Texture2D)Resources.Load("Textures/GalaxyPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));

        if (galaxyFogPointsData != null)
            galaxyFogPointsData.Tex = (Texture2D)Resources.Load("Textures/GalaxyFogPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));

        if (asteroidPointsData1 != null)
            asteroidPointsData1.Tex = (Texture2D)Resources.Load("Textures/AsteroidPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));

        if (asteroidPointsData2 != null)
            asteroidPointsData2.Tex = (Texture2D)Resources.Load("Textures/AsteroidPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));

        if (kuiperPointsData1 != null)
            kuiperPointsData1.Tex = (Texture2D)Resources.Load("Textures/AsteroidPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));

        if (kuiperPointsData2 != null)
            kuiperPointsData2.Tex = (Texture2D)Resources.Load("Textures/AsteroidPoint" + (for3dTV ? "3d" : string.Empty), typeof(Texture2D));
    }
}
