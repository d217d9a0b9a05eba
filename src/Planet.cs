/*
 * Drives one celestial body in the scene: its position, rotation, level of detail, textures, orbit
 * line, rings, atmosphere, stereo copies and the info text it reports. A parent body calls Move
 * with its own position; Move places this body from its trajectory, works out its visibility and
 * orbit-line fade, picks a mesh level and recurses into the children. MoveTarget separately
 * measures camera distance and screen size, then updates lighting, rings and atmosphere. Update
 * turns screen size into a texture resolution and requests each texture slot from the shared
 * TextureManager, with references counted in SetPlanetTexture and OnDestroy. Init, or Construct,
 * must run first because it finds the Tilt and Surface children that later calls depend on.
 */
using System;
using System.Collections.Generic;
using Evrerel;
using Evrerel.Astronomy;
using Evrerel.Localize;
using Evrerel.MathLib;
using Evrerel.SolarWalk;
using UnityEngine;

/// <summary>
/// Besides the scene work, the class answers the IInfoObject queries near the end (category, title,
/// facts and localized values), all keyed on objectTag.
/// </summary>
public class Planet : MonoBehaviour, IInfoObject
{
    #region Constants and static fields
    /// <summary>
    /// The numeric values are slot indexes into _hasTexture, _needTexture, the name and index
    /// arrays and _textureString, so their order must stay Main, Night, Clouds, Bump, Gloss.
    /// </summary>
    public enum TextureKind { Surface = 0, Night = 1, Clouds = 2, Bump = 3, Gloss = 4 };
    /// <summary>
    /// Multiplies the rotation period handed to GetRotation for the clouds texture, so with 4 the
    /// clouds offset completes one cycle every four rotation periods of the body.
    /// </summary>
    public float CloudsRotationSpeedFactor = 4.0f;
    /// <summary>
    /// Screen-size thresholds read by UpdateLod: the level is one less than the first threshold the
    /// size falls below. A size of 0.1 first falls below 0.15 at index 2, giving level 1; below
    /// 0.015 gives -1 (surface hidden); 0.25 or more gives 3.
    /// </summary>
    public static float[] LOD = { 0.015f, 0.05f, 0.15f, 0.25f };
    /// <summary>
    /// Pixel thresholds for texture resolution in Update, each multiplied by 1 on tablets or 1.5
    /// elsewhere. On a non-tablet with 500 pixels of planet, 192 and 384 are passed but 768 is not,
    /// so index 2 is chosen, which asks for 1024-pixel textures.
    /// </summary>
    public static int[] TexLOD = new int[] { 128, 256, 512, 756 };
    public static float TARGET_SCREEN_SIZE = 0.5F;
    /// <summary>
    /// Scales fadeMinSize in Move, the camera distance below which the orbit line fades out.
    /// </summary>
    public float FadeOrbitVisibilityCoef = 1.0f;
    /// <summary>
    /// Current orbit-line fade factor, moved toward _orbitFadeTarget by MathEx.go_to in Move and
    /// multiplied into the orbit color's alpha.
    /// </summary>
    private float _orbitFade = 1.0f;
    /// <summary>
    /// Set to 0 or 1 each Move depending on camera distance and screen sizes.
    /// </summary>
    private float _orbitFadeTarget = 1.0f;
    /// <summary>
    /// Set by Init; in Move it also multiplies fadeMinSize whenever the displayed radius differs
    /// from RealRadius.
    /// </summary>
    public float MultOrbit = 1.0f;
    public float BaseMultOrbit = 1.0f;
    public bool ShowChild = true;
    /// <summary>
    /// Base orbit color from Init; only its alpha is used per frame, scaled into CurrentOrbitColor.
    /// </summary>
    private Color OrbitColor;
    /// <summary>
    /// Working copy whose alpha Move recomputes as OrbitColor.a times the combined visibility
    /// before sending it to the orbit renderer.
    /// </summary>
    private Color CurrentOrbitColor;
    /// <summary>
    /// Indexed by LODIndex; the setter clamps to the last entry, so fewer than four meshes still
    /// work, and a level of -1 leaves the current mesh in place.
    /// </summary>
    public Mesh[] MeshLods;
    public GameObject POIs;
    /// <summary>
    /// Identifies this star in starsPointsData when its point alpha is set and forms part of
    /// InfoName.
    /// </summary>
    public int StarIndex = -1;

    /// <summary>
    /// Upper and lower bounds of the sun-to-star versus camera-to-star distance ratio passed to
    /// MathEx.RemapToRange in CalculateSelfVisibility, mapped onto the range 0 to 1.
    /// </summary>
    private float _starD1 = 1.0f;
    private float _starD2 = 0.5f;

    /// <summary>
    /// Child-orbit fade thresholds used in CalculateSelfVisibility. Below r = 0.5 visibility drops
    /// linearly and reaches 0 at r = 0.2; for r = 0.35 it is 1 - 0.15 / 0.3 = 0.5.
    /// </summary>
    private static float _orbitDisappearMinB = 0.5f;
    private static float _orbitDisappearMin = 0.2f;
    /// <summary>
    /// Both zero, so the upper fade branch, which needs _orbitDisappearMaxB above zero, is skipped.
    /// </summary>
    private static float _orbitDisappearMaxB = 0.0f;
    private static float _orbitDisappearMax = 0.0f;

    /// <summary>
    /// One shared manager for all bodies; every texture obtained from it is matched by AddRef and
    /// RemoveRef calls keyed on name and pixel size.
    /// </summary>
    public static TextureManager tManager = TextureManager.Instance;

    /// <summary>
    /// Squared selection radius of 30 units, scaled in FindClosest by Utils.PixelScale(1) squared
    /// before it is compared with squared screen distances.
    /// </summary>
    private static float _sqrSelectionDistance = 900.0f;
    #endregion

    #region Variables
    /// <summary>
    /// Основная трансформация планеты
    /// </summary>
    private Transform _tiltTransform;
    /// <summary>
    /// The Tilt child, moved by Construct to be a sibling of this object, so this object can sit at
    /// the parent's position while Tilt sits at the body's own position.
    /// </summary>
    private GameObject _tiltObject;

    /// <summary>
    /// объект всплывающих подсказок
    /// </summary>
    public HudObject Hud;
    #endregion

    #region Cometary Effects and Variables

    /// <summary>
    /// Natural log of the camera distance (divided by MultRadius in orrery mode), used as the
    /// lookup value for the tail size curve.
    /// </summary>
    public float camD;
    public float tailSizeO;
    public float tailVelocityO;
    public float tailSize;
    public float tailVelocity;
    /// <summary>
    /// Paired sample arrays handed to MathEx.Interpolate: tailD holds the log-distance inputs and
    /// tailV the matching size factors.
    /// </summary>
    public float[] tailD;
    public float[] tailV;
    /// <summary>
    /// Besides driving the comet particles, a non-null value here makes Move hide the body unless
    /// it is selected.
    /// </summary>
    public ParticleEmitter pEm;
    public ParticleEmitter pEmTail;
    public ParticleEmitter pEmOrrery;
    public ParticleEmitter pEmTailOrrery;
    public ParticleRenderer pRen;
    public GameObject smoke;
    public GameObject tail;
    public GameObject smokeOrrery;
    public GameObject tailOrrery;

    private Transform _cometSmokeTransform;
    
    /// <summary>
    /// Tail scale factor from the last UpdateCometParameters call; it multiplies the emitter sizes
    /// and tailVelocityO.
    /// </summary>
    public float coefSize = 1.0f;
    public float tailVelocityCoef = -0.00611111f;
    #endregion

    #region Other variables

    /// <summary>
    /// Выбрана ли планета
    /// </summary>
    public bool Selected = false;
    /// <summary>
    /// Found under Tilt by Construct; when it is null the body has no drawable surface and most
    /// per-frame methods return early.
    /// </summary>
    public Transform SurfaceTransform;
    private GameObject _surfaceTransformGameObject;
    /// <summary>
    /// Right-eye clone of the surface; it exists only while anaglyph stereo is on and is destroyed
    /// when it is turned off.
    /// </summary>
    private Transform _surfaceTransformRight;

    /// <summary>
    /// Animated from 0 to 1 by the clip built in AnimateSurfaceRotationWithRotateQCoef; MoveTarget
    /// slerps the surface from startQ to endQ by this value while that clip plays.
    /// </summary>
    public float RotateQCoef;
    public Quaternion startQ;
    public Quaternion endQ;

    /// <summary>
    /// Recomputed in Construct: true with no parent, with the sun as parent, or for the sun itself.
    /// </summary>
    public bool IsMainPlanet;
    public bool IsArtificialSatellite;
    public bool IsDwarfOrAsteroid;
    public bool IsStar;

    public string tle1;
    public string tle2;

    public Color CaptionColor;
    /// <summary>
    /// Set from Init's color; written to the material's _Color and mixed 90 to 10 with DetailColor
    /// for spawned protos.
    /// </summary>
    public Color TargetColor;
    public Color DetailColor;

    /// <summary>
    /// Radius is the displayed radius and RealRadius the one given at Init; their ratio is the
    /// scale factor used in CalculateSelfVisibility, and a difference between them switches on
    /// MultOrbit in the orbit fade.
    /// </summary>
    public float Radius;
    public float RealRadius;
    public Planet ParentPlanet;

    public float RealRingsRadius;
    /// <summary>
    /// Set by UpdateRings to RealRingsRadius times the radius multiplier; MoveTarget divides the
    /// camera distance by it to pick a ring material.
    /// </summary>
    public float RingsRadius;

    private Transform _ringsTransform;
    private Renderer _ringsRenderer;
    /// <summary>
    /// Five ring materials built in Construct, one per detail level; _ringsMaterialIndex selects
    /// the one on the renderer.
    /// </summary>
    private Material[] _ringsMaterial;
    private int _ringsMaterialIndex = 0;
    /// <summary>
    /// Remembers the original ring shader so turning anaglyph off can put it back after the _L
    /// variant was applied.
    /// </summary>
    private Shader _ringsShader;
    private Renderer _ringsRendererRight;
    private Material[] _ringsMaterialRight;

    /// <summary>
    /// Its ownerPlanet is set at the end of Construct; interior state also gates surface activity
    /// in SetSurfaceActivity.
    /// </summary>
    private PlanetInterior planetInterior = new PlanetInterior();

    /// <summary>
    /// Mirrors the last alpha sent to starsPointsData so CalculateSelfVisibility only calls
    /// SetPointAlpha when the value changes.
    /// </summary>
    public float pointAlpha = 1.0f;

    /// <summary>
    /// Rotations of the body per real second at the current playback rate, computed in MoveTarget;
    /// protos spawn only below 0.5.
    /// </summary>
    public float RotationPerSecond;

    /// <summary>
    /// MainMaterial is replaced by SetMaterial on each shader change; MainMaterialRight is its
    /// right-eye copy, rebuilt by UpdateMaterialsForAnaglyph.
    /// </summary>
    public Material MainMaterial;
    public Material MainMaterialRight;

    private Renderer surfaceRightRenderer;
    private Renderer surfaceMainRenderer;

    /// <summary>
    /// White except for the sun, where Init sets an orange value; written to _BackColor when the
    /// shader has it.
    /// </summary>
    private Color _backColor = Color.white;
    public Color CloudsColor = Color.white;

    /// <summary>
    /// Screen size is computed in MoveTarget from Radius and LastCameraDistance and reset to 0 in
    /// Move when the body is invisible, which drives the LOD level to -1.
    /// </summary>
    public float PlanetScreenSize = 0.0f;
    public float LastCameraDistance = 0.0f;

    /// <summary>
    /// Changed only through SetStereoModeAnaglyph, which returns early when the requested state is
    /// already set.
    /// </summary>
    private bool _isStereoAnaglyph = false;

    /// <summary>
    /// Earth-only atmosphere prefab instance and its two children, created by CreateAtmosphere and
    /// released by DestroyAtmosphere; all three are null when absent.
    /// </summary>
    public GameObject raGroup;
    public GameObject atmFromSpace;
    public GameObject groundFromSpace;

    public Color AtmosphereColor;

    private Transform _atmosphereTransform;
    private Material _atmosphereMaterial;
    private Shader _atmosphereShader;
    private Material _atmosphereMaterialRight;
    private Transform _atmosphereTransformRight;

    /// <summary>
    /// Atmosphere texture stretch factor used in MoveTarget; a value of 0 switches to a fixed scale
    /// of 2, and DestroyAtmosphere resets it to 6.
    /// </summary>
    public float _atmosphereThicknessRatio = 6.0f;

    /// <summary>
    /// Multiplied by Radius for the Tilt scale; Construct removes the Atmosphere child when this is
    /// anything other than one.
    /// </summary>
    private Vector3 ScaleVector = Vector3.one;

    /// <summary>
    /// _lastMyPosition is the offset from the parent (trajectory point times both multipliers);
    /// _lastPosition is the parent's position plus that offset.
    /// </summary>
    public Vector3 _lastPosition = new Vector3();
    public Vector3 _lastMyPosition = new Vector3();

    /// <summary>
    /// Starts above zero so the body counts as visible to the early-return checks before the first
    /// Move sets a real value.
    /// </summary>
    private float _lastCombinedVisibility = 1.1f;

    /// <summary>
    /// The Surface child's collider, or the Tilt object's when Surface has none; used by
    /// ColliderHitTest.
    /// </summary>
    private Collider _surfaceCollider;

    public float MultRadius = 1.0f;

    /// <summary>
    /// Cached from the shader in SetMaterial so MoveTarget only sets _LightPos when the material
    /// declares it.
    /// </summary>
    private bool _hasLightPos = false;

    /// <summary>
    /// Matches the number of TextureKind values and the length of every per-slot array.
    /// </summary>
    public const Int32 TEXTURE_COUNT = 5;

    /// <summary>
    /// Cached the same way as _hasLightPos, for the _SunDirection property.
    /// </summary>
    private bool _hasSunDirection = false;

    /// <summary>
    /// A non-zero blur index strips "Bump" and "Gloss" from the shader name wherever the name is
    /// built; the changed flag makes the next Update rebuild the material.
    /// </summary>
    private int _currentBlurIndex = 0;
    private bool _blurIndexChanged = false;

    /// <summary>
    /// -1 means no mesh level, which keeps the surface hidden in UpdateVisibilities.
    /// </summary>
    public int _currentLODIndex = -1;
    private int _texIndex = -1;

    /// <summary>
    /// Set by SetMaterial and cleared at the end of the texture pass in Update; while set, Update
    /// requests every texture slot again even if nothing else changed.
    /// </summary>
    private bool _materialChanged = false;
    public float BaseGlobalMultiplier = 1;
    /// <summary>
    /// Their product scales trajectory points into scene positions and scales the orbit line, so
    /// both uses stay consistent.
    /// </summary>
    public float LocalMultiplier = 1;
    public float GlobalMultiplier = 1;

    /// <summary>
    /// Filled by each child's Construct; nothing checks for duplicates, so a second Construct on a
    /// child appends it again.
    /// </summary>
    private List<Planet> _childrenPlanets = new List<Planet>();

    /// <summary>
    /// Base shader name; when ShaderStringFor3DAnaglyph is non-empty it replaces this one in
    /// anaglyph mode, and _L and _R suffixes pick the left and right variants.
    /// </summary>
    public string ShaderString = "Surface/Planet";
    public string ShaderStringFor3DAnaglyph = string.Empty;

    public bool IsAtlasOnTarget;
    public PlanetTrajectory TrajectoryBookmarkSafe;

    public float latAngle;
    public float lonAngle;
    public int POIIndex;
    public string POIName = "Mendeleev";
    public Vector3 POIloc = Vector3.forward;
    #endregion

    #region Texture Tag Fields

    /// <summary>
    /// Filled lazily by SetMaterial when empty; texture names and PlanetTextureLimiter keys are
    /// built from it.
    /// </summary>
    public String TextureBaseName;

    /// <summary>
    /// Enables proto spawning: Construct then finds the shared ProtoStorage and Update emits protos
    /// at protosTransform.
    /// </summary>
    public bool HasProtos = false;
    public Transform protosTransform;

    /// <summary>
    /// Slot 0 starts true and is never recomputed; SetMaterial sets slots 1 to 4 from the shader's
    /// texture properties.
    /// </summary>
    private bool[] _hasTexture = { true, false, false, false, false };
    /// <summary>
    /// True while a slot waits for an asynchronous load; SetPlanetTexture clears it.
    /// </summary>
    private bool[] _needTexture = new bool[TEXTURE_COUNT];

    /// <summary>
    /// The texture currently shown per slot, as a name and an index into TextureDesiredSizes; -1
    /// means nothing is held from the manager.
    /// </summary>
    private string[] _currentTextureName = { String.Empty, String.Empty, String.Empty, String.Empty, String.Empty };
    private int[] _currentTextureIndex = { -1, -1, -1, -1, -1 };

    /// <summary>
    /// The texture most recently requested per slot; SetPlanetTexture copies it into the current
    /// pair once the texture is installed.
    /// </summary>
    private string[] _newTextureName = { String.Empty, String.Empty, String.Empty, String.Empty, String.Empty };
    private int[] _newTextureIndex = { -1, -1, -1, -1, -1 };

    /// <summary>
    /// Builds material property names such as "_CloudsTex" by adding "_" and "Tex" around each
    /// entry.
    /// </summary>
    private static string[] _textureString = { "Main", "Night", "Clouds", "Bump", "Gloss" };
    /// <summary>
    /// Rebuilt in SetMaterial as kind plus "/" plus TextureBaseName; used as the key passed to
    /// PlanetTextureLimiter.LimitSize.
    /// </summary>
    private string[] _textureStringNamed = { "Main", "Night", "Clouds", "Bump", "Gloss" };

    private static Vector2 _textureScaleVector = new Vector2(1, 1);
    private static Vector2 _textureOffsetVector = new Vector2(0, 0);

    /// <summary>
    /// Pixel sizes indexed by the texture level chosen in Update and stored in the index arrays.
    /// </summary>
    private static int[] TextureDesiredSizes = { 256, 512, 1024, 2048 };

    public float maxJDPerSecond = 300.0f;

    /// <summary>
    /// Raised to 1.8 in Construct when vertex programs are supported; read through
    /// MinCameraDistanceToPlanet.
    /// </summary>
    public float minCameraDistanceToPlanet = 0.05f;

#endregion

    #region CategoryString field with property
    /// <summary>
    /// Checks run in order, so a star, satellite or dwarf flag wins over a comet tail, and Pluto
    /// counts as a planet even though it is not a main planet.
    /// </summary>
    public string CategoryString
    {
        get
        {
            if (IsStar)
                return "Star";

            if (IsArtificialSatellite)
                return "Satellite";

            if (IsDwarfOrAsteroid)
                return "Dwarf-Asteroid";

            if (tail != null)
                return "Comet";

            if (IsMainPlanet || objectTag == "Pluto")
                return "Planet";
            return "Moon";
        }
    }
    #endregion

    #region IsAnySurfaceVisible field with property
    public bool IsAnySurfaceVisible
    {
        get
        {
            // Counts the body as visible when its object is active or when the interior view is
            // showing.
            return gameObject.activeSelf || planetInterior.IsVisible();
        }
    }
    #endregion

    #region MinCameraDistanceToPlanet field with property
    public float MinCameraDistanceToPlanet
    {
        get
        {
            // In planetarium launch, every body except artificial satellites is capped at 2.
            if (SSystem.ExternalFunctions.PlanetariumLaunch()
                && !IsArtificialSatellite)
            {
                return Mathf.Min(2, minCameraDistanceToPlanet);
            }

            return minCameraDistanceToPlanet;
        }
    }
    #endregion

    #region TiltTransform field with property

    public Transform TiltTransform
    {
        get { return _tiltTransform; }
    }

    #endregion

    #region Trajectory field with property
    private PlanetTrajectory _trajectory;

    public PlanetTrajectory Trajectory
    {
        get
        {
            return _trajectory;
        }

        // Replacing the trajectory also reattaches the "Line" child's GLLine as its orbit renderer
        // when that child exists.
        set
        {
            _trajectory = value;

            Transform lineTransform = gameObject.transform.Find("Line");

            if (lineTransform != null)
            {
                _trajectory.OrbitRenderer = lineTransform.gameObject.GetComponent<GLLine>();
            }
        }
    }
    #endregion

    /// <summary>
    /// Copies both stored lines into the caller's variables.
    /// </summary>
    public void GetCurrentTLE(ref string tle1, ref string tle2)
    {
        tle1 = this.tle1;
        tle2 = this.tle2;
    }

    /// <summary>
    /// Points an artificial satellite's Tilt at where it will be one hundredth of an orbit later,
    /// with the up vector aimed at the parent's surface center. The delta argument is not read.
    /// Satellites without a mesh level return unless selected.
    /// </summary>
    public void RotateArt(Vector3 delta, double jd)
    {
        if (IsArtificialSatellite)
        {
            if (LODIndex < 0 && !Selected)
                return;

            // Vector from this satellite's last absolute position to the parent's surface, used as
            // the up hint for LookAt.
            var last = ParentPlanet.SurfaceTransform.position - _lastPosition;

            // Position a hundredth of the orbit period ahead, scaled like every other position and
            // offset by the parent's surface position.
            var nearPos = _trajectory.GetSplinedPosition(jd + _trajectory.OrbitPeriod / 100) * LocalMultiplier * GlobalMultiplier;
            var nearH = (Vector3)nearPos + ParentPlanet.SurfaceTransform.position;

            _tiltTransform.LookAt(nearH, last);
        }
    }

    /// <summary>
    /// Splits the surface into left and right materials. With an anaglyph shader name it first
    /// rebuilds the material from that name, passing true so SetMaterial does not call back here;
    /// otherwise it keeps the current shader's name.
    /// </summary>
    public void UpdateMaterialsForAnaglyph()
    {
        string s;
        if (ShaderStringFor3DAnaglyph.Length > 0)
        {
            s = ShaderStringFor3DAnaglyph;
            SetMaterial(s, true);
        }
        else
        {
            s = MainMaterial.shader.name;
        }

        // Blur mode removes the first "Bump" and "Gloss" from the name, so a name ending
        // "BumpGloss" loses both parts before the suffix is added.
        if (_currentBlurIndex != 0)
        {
            if (s.Contains("Bump"))
            {
                s = s.Remove(s.IndexOf("Bump"), 4);
            }
            if (s.Contains("Gloss"))
            {
                s = s.Remove(s.IndexOf("Gloss"), 5);
            }
        }

        // The right-eye copy is taken before the shader swap. It keeps every property and then
        // gets its own _R shader. The copy it replaces is destroyed.
        Destroy(MainMaterialRight);
        MainMaterialRight = new Material(MainMaterial);

        // Each eye gets the shader named with the suffix _L or _R; both variants must exist for
        // the name built above.
        MainMaterial.shader = Shader.Find(s + "_L");
        MainMaterialRight.shader = Shader.Find(s + "_R");

        // Copies every texture slot the shader has onto the right material so both eyes show the
        // same resolution.
        for (int i = 0; i < TEXTURE_COUNT; i++)
        {
            if (!_hasTexture[i])
            {
                continue;
            }

            MainMaterialRight.SetTexture("_" + _textureString[i] + "Tex", MainMaterial.GetTexture("_" + _textureString[i] + "Tex"));
        }

        surfaceRightRenderer.sharedMaterial = MainMaterialRight;
    }

    /// <summary>
    /// Returns to the plain shader, with the same blur stripping. The material is rebuilt only when
    /// a separate anaglyph shader was in use; otherwise the existing material just drops its _L
    /// variant.
    /// </summary>
    public void UpdateMaterialsFromAnaglyph()
    {
        var s = ShaderString;
        if (_currentBlurIndex != 0)
        {
            if (s.Contains("Bump"))
            {
                s = s.Remove(s.IndexOf("Bump"), 4);
            }
            if (s.Contains("Gloss"))
            {
                s = s.Remove(s.IndexOf("Gloss"), 5);
            }
        }

        if (ShaderStringFor3DAnaglyph.Length > 0)
            SetMaterial(s, false);

        MainMaterial.shader = Shader.Find(s);

        surfaceMainRenderer.sharedMaterial = MainMaterial;
    }

    /// <summary>
    /// Creates a fresh material from the named shader, carries over textures the old and new
    /// shaders share, and reapplies colors and texture transforms. The flag passed as true stops
    /// the anaglyph split at the end, which UpdateMaterialsForAnaglyph needs to avoid calling
    /// itself again.
    /// </summary>
    public void SetMaterial(string currentShaderString, bool stopUpdateMaterials)
    {
        // Set before any early return, so the next Update re-requests textures even when the
        // shader is not found.
        _materialChanged = true;

        // A body named "sun" that is not flagged as a star uses the "SunA" textures when
        // high-performance stars are on outside anaglyph, otherwise "Sun".
        if (name == "sun" && !IsStar)
        {
            if (FeaturesAvailability.UseHighPerformanceStars && !_isStereoAnaglyph)
            {
                TextureBaseName = "SunA";
            }
            else
            {
                TextureBaseName = "Sun";
            }
        }

        if (TextureBaseName == null || TextureBaseName.Length == 0)
        {
            if (!IsStar)
            {
                // Satellites use their name as given; other bodies capitalize the first letter, so
                // "earth" becomes "Earth"; stars fall back to "Sun".
                TextureBaseName = IsArtificialSatellite ? name : char.ToUpper(name[0]) + name.Substring(1);
            }
            else
            {
                TextureBaseName = "Sun";
            }
        }

        for (int i = 0; i < _textureString.Length; i++)
        {
            _textureStringNamed[i] = _textureString[i] + "/" + TextureBaseName;
        }

        var oldMaterial = MainMaterial;

        var material = Shader.Find(currentShaderString);
        // A missing shader is logged and the old material stays in place and is not destroyed.
        if (material == null)
        {
            Debug.LogError("Shader < " + currentShaderString + " > not found for planet < " + name + " > ");
            return;
        }

        MainMaterial = new Material(material);

        _hasLightPos = MainMaterial.HasProperty("_LightPos");
        _hasSunDirection = MainMaterial.HasProperty("_SunDirection");

        // Slot 0 is skipped, so the main texture stays marked as present for any shader.
        for (int i = 1; i < TEXTURE_COUNT; i++)
        {
            _hasTexture[i] = MainMaterial.HasProperty("_" + _textureString[i] + "Tex");
        }

        // For slots both shaders share, the texture moves to the new material. A slot the old
        // shader lacked has its current name and index cleared so Update requests it afresh.
        if (oldMaterial)
        {
            for (int i = 0; i < TEXTURE_COUNT; i++)
            {
                if (!_hasTexture[i])
                {
                    continue;
                }
                
                if (oldMaterial.HasProperty("_" + _textureString[i] + "Tex"))
                {
                    MainMaterial.SetTexture("_" + _textureString[i] + "Tex", oldMaterial.GetTexture("_" + _textureString[i] + "Tex"));
                }
                else
                {
                    _currentTextureName[i] = String.Empty;
                    _currentTextureIndex[i] = -1;
                }
            }
        }

        // Destroyed only after its textures were copied above.
        DestroyObject(oldMaterial);

        // The renderer exists only when the surface was found in Construct.
        if (SurfaceTransform != null)
        {
            surfaceMainRenderer.sharedMaterial = MainMaterial;
        }

        // Every textured slot shares the same static scale (1, 1) and offset (0, 0).
        MainMaterial.mainTextureScale = _textureScaleVector;
        MainMaterial.mainTextureOffset = _textureOffsetVector;

        if (_hasTexture[(int)TextureKind.Clouds])
        {
            MainMaterial.SetColor("_CloudsCol", CloudsColor);
        }
        if (_hasTexture[(int)TextureKind.Bump])
        {
            MainMaterial.SetTextureScale("_BumpTex", _textureScaleVector);
            MainMaterial.SetTextureOffset("_BumpTex", _textureOffsetVector);
        }
        if (_hasTexture[(int)TextureKind.Gloss])
        {
            MainMaterial.SetTextureScale("_GlossTex", _textureScaleVector);
            MainMaterial.SetTextureOffset("_GlossTex", _textureOffsetVector);
        }

        if (MainMaterial.HasProperty("_Color"))
        {
            MainMaterial.color = TargetColor;
        }

        if (MainMaterial.HasProperty("_BackColor"))
        {
            MainMaterial.SetColor("_BackColor", _backColor);
        }
        
        // In anaglyph mode the new material is split into eyes at once, unless this call itself
        // came from that split.
        if (_isStereoAnaglyph && !stopUpdateMaterials)
        {
            UpdateMaterialsForAnaglyph();
        }
    }

    /// <summary>
    /// Reports whether every slot the shader uses has a texture and none is still pending. While
    /// the object is inactive Update does not run, so the check polls the cache itself and repeated
    /// calls can still make progress.
    /// </summary>
    public bool TexturesPrepared()
    {
        for (int i = 0; i < TEXTURE_COUNT; i++)
        {
            if (!_hasTexture[i])
            {
                continue;
            }

            if (_needTexture[i] || MainMaterial.GetTexture("_" + _textureString[i] + "Tex") == null)
            {
                if (!gameObject.activeInHierarchy)
                {
                    CheckTextures();
                }

                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Installs any pending texture that has become available in the manager's cache. It is called
    /// from Update, OnEnable and TexturesPrepared, and a slot stays pending until GetTextureSimple
    /// returns something.
    /// </summary>
    private void CheckTextures()
    {
        for (int i = 0; i < TEXTURE_COUNT; i++)
        {
            if (!_hasTexture[i] || !_needTexture[i] || _newTextureName[i] == null || _newTextureIndex[i] == -1)
            {
                continue;
            }

            // Lookup only; no load is started here, and a found texture is installed with isNative
            // true so it gains a manager reference.
            var texture = tManager.GetTextureSimple(_newTextureName[i], TextureDesiredSizes[_newTextureIndex[i]]);

            if (texture != null)
            {
                SetPlanetTexture(texture, i, true);
            }
        }
    }

    ~Planet()
    {
    }

    /// <summary>
    /// Releases one manager reference per slot, for the texture shown or, if none, for the one
    /// still pending, then clears the material slots.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < TEXTURE_COUNT; i++)
        {
            if (_currentTextureName[i] != null && _currentTextureName[i] != string.Empty && _currentTextureIndex[i] != -1)
            {
                tManager.RemoveRef(_currentTextureName[i], TextureDesiredSizes[_currentTextureIndex[i]]);
            }
            else if (_needTexture[i] && _newTextureName[i] != null && _newTextureName[i] != string.Empty && _newTextureIndex[i] != -1)
            {
                tManager.RemoveRef(_newTextureName[i], TextureDesiredSizes[_newTextureIndex[i]]);
            }

            MainMaterial.SetTexture("_" + _textureString[i] + "Tex", null);
        }
    }

    /// <summary>
    /// Textures that finished loading while the object was inactive are picked up as soon as it is
    /// enabled again.
    /// </summary>
    private void OnEnable()
    {
        CheckTextures();
    }

    /// <summary>
    /// Installs a texture in a slot on both eye materials and releases the previous one. isNative
    /// is true for textures from the manager, which gain a reference under the new name and size,
    /// and false for textures handed back directly by PlanetUtils.GetTextureName.
    /// </summary>
    private void SetPlanetTexture(Texture t, int i, bool isNative)
    {
        if (isNative)
        {
            tManager.AddRef(_newTextureName[i], TextureDesiredSizes[_newTextureIndex[i]], t);
        }

        MainMaterial.SetTexture("_" + _textureString[i] + "Tex", t);

        if (surfaceMainRenderer)
        {
            surfaceMainRenderer.sharedMaterial = MainMaterial;
        }

        if (surfaceRightRenderer)
        {
            MainMaterialRight.SetTexture("_" + _textureString[i] + "Tex", t);
            surfaceRightRenderer.sharedMaterial = MainMaterialRight;
        }
        _needTexture[i] = false;

        // The reference to the previously shown texture is released only once the new one is in
        // place, and only for textures obtained through the manager (a bundled one has no name),
        // whichever way the new one came.
        if (_currentTextureName[i] != null && _currentTextureIndex[i] != -1)
        {
            tManager.RemoveRef(_currentTextureName[i], TextureDesiredSizes[_currentTextureIndex[i]]);
        }

        // From here the new pair is what OnDestroy and the next swap will release.
        _currentTextureName[i] = _newTextureName[i];
        _currentTextureIndex[i] = _newTextureIndex[i];
    }

    /// <summary>
    /// Per frame: applies a pending blur change, turns screen size into a texture level, requests
    /// any slot whose level changed, polls pending loads and emits protos.
    /// </summary>
    private void Update()
    {
        if (SurfaceTransform == null)
        {
            return;
        }

        // The blur-adjusted name is compared with the live shader so the material is rebuilt only
        // when the name actually differs.
        if (_blurIndexChanged)
        {
            var s = ShaderString;
            if (_currentBlurIndex != 0)
            {
                if (s.Contains("Bump"))
                {
                    s = s.Remove(s.IndexOf("Bump"), 4);
                }
                if (s.Contains("Gloss"))
                {
                    s = s.Remove(s.IndexOf("Gloss"), 5);
                }
            }

            if (s != MainMaterial.shader.name)
            {
                SetMaterial(s, false);
            }
            _blurIndexChanged = false;
        }

        // Planet size in pixels along the shorter screen side.
        var p = PlanetScreenSize * Mathf.Min(Screen.height, Screen.width);

        var texIndex = 0;
        for (var pp = Device.IsTablet ? 1f : 1.5f; texIndex < TexLOD.Length && p > pp * TexLOD[texIndex]; texIndex++) ;

        // When every threshold is passed the loop ends at 4, which is pulled back to the top level
        // 3.
        if (texIndex == TexLOD.Length)
        {
            texIndex = TexLOD.Length - 1;
        }

        // Without vertex programs only the smallest level is used; without permission for maximum
        // textures level 3 drops to 2.
        if (!FeaturesAvailability.SupportVertexProgram)
        {
            texIndex = 0;
        } else if (!FeaturesAvailability.AllowMaxSizeTextures && texIndex == 3)
        {
            texIndex = 2;
        }
        
        if (texIndex != _texIndex || _materialChanged)
        {
            for (int i = 0; i < TEXTURE_COUNT; i++)
            {
                if (!_hasTexture[i])
                {
                    continue;
                }

                // The limiter may return a lower level for this slot; a slot already requested at
                // the returned level is skipped.
                var index = PlanetTextureLimiter.LimitSize(_textureStringNamed[i], texIndex, TextureDesiredSizes[texIndex]);
                if (index == _newTextureIndex[i])
                {
                    continue;
                }

                Texture2D texture;
                // GetTextureName can return a ready texture, installed without reference counting,
                // or a null name. A null name ends Update for this frame before CheckTextures and
                // protos, and leaves _materialChanged set so the pass runs again next frame.
                _newTextureName[i] = PlanetUtils.GetTextureName(TextureBaseName, _textureString[i], BlurIndex, out texture);
                if (texture != null)
                {
                    SetPlanetTexture(texture, i, false);
                    continue;
                } 
                else if (_newTextureName[i] == null)
                {
                    return;
                }
                
                _newTextureIndex[i] = index;

                // && binds tighter than ||, so this reads: material changed, or (name or level
                // differs and the request is valid).
                if (_materialChanged || (_newTextureName[i] != _currentTextureName[i] || _newTextureIndex[i] != _currentTextureIndex[i]) && 
                        (_newTextureName[i] != null && _newTextureIndex[i] != -1))
                {
                    // A cached texture is installed at once; otherwise the slot is marked pending
                    // and an asynchronous load is started.
                    var tex = tManager.GetTextureSimple(_newTextureName[i], TextureDesiredSizes[_newTextureIndex[i]]);

                    if (tex != null)
                    {
                        SetPlanetTexture(tex, i, true);
                    }
                    else
                    {
                        _needTexture[i] = true;

                        // Slot, name and size are copied into locals so the callback can tell
                        // whether it still answers the latest request for this slot; if a
                        // different name or size was requested since, it does nothing.
                        var loadedIndex = i;
                        var loadedName = _newTextureName[i];
                        var loadedSize = TextureDesiredSizes[_newTextureIndex[i]];

                        tManager.GetTexture(_newTextureName[i], TextureDesiredSizes[_newTextureIndex[i]],
                            (Texture tex1) =>
                            {
                                if (_newTextureName[loadedIndex] == loadedName && TextureDesiredSizes[_newTextureIndex[loadedIndex]] == loadedSize)
                                {
                                    SetPlanetTexture(tex1, loadedIndex, true);
                                }
                            });
                    }
                }
            }

            _materialChanged = false;
        }

        CheckTextures();

        // Protos spawn only for large, slowly rotating bodies in planet mode, at a random
        // interval.
        if (HasProtos && _surfaceTransformGameObject.activeSelf && SolarSystem.PlanetModeOn && PlanetScreenSize > 0.15f)
        {
            timeProto += Time.deltaTime;
            if (timeProto > timeProtoLimit && RotationPerSecond < 0.5f && PlanetScreenSize > LOD[0])
            {
                // Next(1, 4) excludes 4, so each burst spawns 1 to 3 protos; the next interval is
                // between 1 and 1.35 seconds.
                var n = SolarSystem.rnd.Next(1, 4);
                var mixColor = 0.9f * TargetColor + 0.1f * DetailColor;
                for (int i = 0; i < n; ++i)
                {
                    protoStorage.ActivateProto(mixColor, protosTransform.transform);
                }
                timeProto = 0f;
                timeProtoLimit = ((float)SolarSystem.rnd.NextDouble()) * 0.35f + 1f;
            }
        }
    }

    private float timeProto = 0.0f;
    /// <summary>
    /// Starts tiny so the first burst comes almost as soon as the conditions hold.
    /// </summary>
    private float timeProtoLimit = 0.001f;

    private ProtoStorage protoStorage = null;

    /// <summary>
    /// Returns null for a null prefab; otherwise the instance is activated and its Planet component
    /// returned.
    /// </summary>
    public static Planet CreatePlanet(UnityEngine.Object prefab)
    {
        if (prefab == null)
        {
            return null;
        }
        var go = (GameObject)Instantiate(prefab);
        go.SetActive(true);
        return go.GetComponent<Planet>();
    }

    /// <summary>
    /// Sets up a freshly created body. IsArtificialSatellite must already be set on the prefab
    /// because it picks the HUD prefab. The name is assigned before Construct, which uses it, and
    /// SetMaterial runs last, once the Surface renderer exists.
    /// </summary>
    public void Init(Planet parent, string objectName, IBodyMath objectMath, double radius_Double, Color allColor, Color atmosphereColor, float multRadius, float multOrbit, bool trajectory, Vector3? scaleVector = null)
    {
        var radius = (float)radius_Double;
        ScaleVector = scaleVector ?? Vector3.one;

        // "pluto_b" gets no HUD, so Hud stays null for it and HUD-dependent calls skip it.
        if (objectName != "pluto_b")
        {
            var hudName = "HUD/" + (IsArtificialSatellite ? "ASatHUD" : "PlanetHUD");
            var hudObject = (GameObject)(Instantiate(Resources.Load(hudName, typeof(GameObject))));
            Hud = hudObject.GetComponent<HudObject>();
            hudObject.name = objectName;
            var hudGroup = GameObject.Find("/hud");
            if (hudGroup != null)
            {
                hudObject.transform.parent = hudGroup.transform;
            }
        }

        ParentPlanet = parent;
        AtmosphereColor = atmosphereColor;

        OrbitColor = allColor;
        CurrentOrbitColor = OrbitColor;

        CaptionColor = allColor;
        TargetColor = allColor;

        Radius = radius;
        RealRadius = radius;
        MultRadius = multRadius;
        MultOrbit = multOrbit;

        _trajectory = new PlanetTrajectory(objectName, objectMath, trajectory);

        name = objectName;
        if (name == "sun")
        {
            _backColor = new Color(1.0f, 0.64705884f, 0.0f);
        }

        // A moon becomes a sibling of its parent under the parent's container; a top-level body
        // goes under "/planets", or under "SolarAnimator/planets" when the first is absent.
        if (parent != null)
        {
            gameObject.transform.parent = parent.gameObject.transform.parent;
        }
        else if (GameObject.Find("/planets") != null)
        {
            gameObject.transform.parent = GameObject.Find("/planets").transform;
        }
        else if (GameObject.Find("SolarAnimator/planets") != null)
        {
            gameObject.transform.parent = GameObject.Find("SolarAnimator/planets").transform;
        }

        Construct();
        SetMaterial(ShaderString, false);
    }

    /// <summary>
    /// Reuses an existing star object for a new star. It needs an existing Hud and a non-null
    /// parent, clears the cached Title so the new name is localized, and calls ReconstructStar, so
    /// the star is not added to the parent's children again.
    /// </summary>
    public void ReinitStar(Planet parent, string objectName, IBodyMath objectMath, float radius, Color allColor, Color atmosphereColor, float multRadius, float multOrbit, bool trajectory)
    {
        Hud.name = objectName;
        ParentPlanet = parent;
        AtmosphereColor = atmosphereColor;

        OrbitColor = allColor;
        CurrentOrbitColor = OrbitColor;

        CaptionColor = allColor;
        TargetColor = allColor;

        Radius = radius;
        RealRadius = radius;
        MultRadius = multRadius;
        MultOrbit = multOrbit;
        _trajectory = new PlanetTrajectory(objectName, objectMath, trajectory);

        name = objectName;

        Title = null;
        
        gameObject.transform.parent = parent.gameObject.transform.parent;

        ReconstructStar();
        SetMaterial(ShaderString, false);
    }

    /// <summary>
    /// Builds the prefab atmosphere for "earth" only, when the feature is on, none exists and
    /// anaglyph is off. On success the simpler Atmosphere child and its right-eye copy are
    /// destroyed in favor of it.
    /// </summary>
    private void CreateAtmosphere()
    {
        if (name != "earth" || !FeaturesAvailability.DrawEarthAtmosphere)
        {
            return;
        }
        if (raGroup != null)
        {
            return;
        }

        if (_isStereoAnaglyph)
        {
            return;
        }

        UnityEngine.Object obj = null;

        try
        {
            obj = Resources.Load("RealAtmosphere");
        }
        catch (Exception)
        {
            Debug.LogWarning("RealAtmosphere creation error");
            return;
        }

        raGroup = (GameObject)Instantiate(obj);
        obj = null;

        // Parented to Tilt with identity local transform so it follows the body's position, tilt
        // and radius scale.
        raGroup.transform.parent = _tiltTransform;
        atmFromSpace = raGroup.transform.Find("AtmFromSpace").gameObject;
        groundFromSpace = raGroup.transform.Find("GroundFromSpace").gameObject;
        raGroup.SetActive(true);
        atmFromSpace.SetActive(true);
        groundFromSpace.SetActive(true);

        raGroup.transform.localPosition = Vector3.zero;
        raGroup.transform.localRotation = Quaternion.identity;
        raGroup.transform.localScale = Vector3.one;

        if (_atmosphereTransform)
        {
            _atmosphereTransform.gameObject.SetActive(false);
            Destroy(_atmosphereTransform.gameObject);
            _atmosphereTransform = null;

            if (_atmosphereTransformRight)
            {
                _atmosphereTransformRight.gameObject.SetActive(false);
                Destroy(_atmosphereTransformRight.gameObject);
                _atmosphereTransformRight = null;
            }
        }
    }

    /// <summary>
    /// Tears down the prefab atmosphere and resets the thickness ratio to 6.
    /// </summary>
    private void DestroyAtmosphere()
    {
        if (raGroup != null)
        {
            raGroup.SetActive(false);
            atmFromSpace.SetActive(false);
            groundFromSpace.SetActive(false);

            Destroy(atmFromSpace);
            atmFromSpace = null;

            Destroy(groundFromSpace);
            groundFromSpace = null;

            Destroy(raGroup);
            raGroup = null;

            Debug.Log("DESTROY ATMOSPHERE");

            _atmosphereThicknessRatio = 6.0f;
        }
    }

    /// <summary>
    /// Changes each prefab atmosphere part only when its state differs, then refreshes surface and
    /// HUD visibility.
    /// </summary>
    public bool ActiveAtmosphere
    {
        set
        {
            if (atmFromSpace != null && value != atmFromSpace.activeSelf)
            {
                atmFromSpace.SetActive(value);
            }

            if (groundFromSpace != null && value != groundFromSpace.activeSelf)
            {
                groundFromSpace.SetActive(value);
            }

            UpdateVisibilities();
        }
    }

    /// <summary>
    /// Wires up the scene objects found under this body: trajectory fallback, registration with the
    /// parent, Tilt and Surface lookup, collider, scale, atmosphere, rings, HUD and orbit line.
    /// </summary>
    public void Construct()
    {
        if (_trajectory == null)
        {
            _trajectory = new PlanetTrajectory(name, new DefaultBodyMath(), true);
        }

        if (ParentPlanet != null)
        {
            ParentPlanet.Children.Add(this);
        }

        IsMainPlanet = (ParentPlanet == null) || ParentPlanet.name == "sun" || (name == "sun");

        _tiltTransform = gameObject.transform.Find("Tilt");
        if (_tiltTransform != null)
        {
            _tiltObject = _tiltTransform.gameObject;
            // Tilt becomes a sibling of this object, so the object itself (which holds the orbit
            // line) can sit at the parent's position while Tilt carries the body's own position.
            _tiltTransform.parent = gameObject.transform.parent;
            _tiltObject.name = "Tilt" + name;

            // Construct expects Tilt to have a Surface child.
            SurfaceTransform = _tiltTransform.Find("Surface");
            _surfaceTransformGameObject = SurfaceTransform.gameObject;

            surfaceMainRenderer = SurfaceTransform.GetComponent<Renderer>();
        }

        if (FeaturesAvailability.SupportVertexProgram)
        {
            minCameraDistanceToPlanet = 1.8f;
        }

        if (SurfaceTransform != null)
        {
            // collider
            _surfaceCollider = _surfaceTransformGameObject.GetComponent<Collider>();
            if (_surfaceCollider == null)
            {
                _surfaceCollider = _tiltObject.GetComponent<Collider>();
            }

            // The body's size is carried by Tilt's scale; child parts such as rings and atmosphere
            // are set in units relative to it.
            _tiltTransform.localScale = ScaleVector * Radius;

            if (POIs)
                POIs.transform.localScale = SurfaceTransform.localScale;
            
            _atmosphereTransform = _tiltTransform.Find("Atmosphere");
            if(_atmosphereTransform != null && ScaleVector != Vector3.one)
            {
                DestroyImmediate(_atmosphereTransform.gameObject);
                _atmosphereTransform = null;
            }

            _cometSmokeTransform = _tiltTransform.Find("CometSmoke");

            if (_atmosphereTransform != null)
            {
                // Reading Renderer.material gives this renderer its own material instance, so the
                // color change does not touch other users of the shared material.
                _atmosphereMaterial = _atmosphereTransform.gameObject.GetComponent<MeshRenderer>().material;
                _atmosphereMaterial.color = AtmosphereColor;
            }

            _ringsTransform = _tiltTransform.Find("Rings");
            if (_ringsTransform != null)
            {
                const Int32 ringMaterialCount = 5;

                _ringsRenderer = _ringsTransform.GetComponent<MeshRenderer>();

                _ringsMaterial = new Material[ringMaterialCount];

                // Each level copies the renderer's material and loads "RingsTextures/" plus the
                // body name, "Rings" and the level number as _SecondTex, and
                // "RingsTextures/Shadow" plus the level number as the main texture.
                for (int i = 0; i != _ringsMaterial.Length; i++)
                {
                    var material = new Material(_ringsRenderer.material);

                    var b = (Texture)Resources.Load("RingsTextures/" + name + "Rings" + i, typeof(Texture));
                    material.SetTexture("_SecondTex", b);

                    b = (Texture)Resources.Load("RingsTextures/Shadow" + i, typeof(Texture));
                    material.mainTexture = b;

                    _ringsMaterial[i] = material;
                }

                _ringsMaterialIndex = 0;
                _ringsRenderer.material = _ringsMaterial[_ringsMaterialIndex];
            }

            // LODIndex is -1 on a new body, so this changes nothing until UpdateLod picks a level.
            UpdateMesh();
        }

        if (Hud != null)
        {
            Hud.Construct(this);
        }

        Transform lineTransform = gameObject.transform.Find("Line");
        if (lineTransform != null)
        {
            _trajectory.OrbitRenderer = lineTransform.gameObject.GetComponent<GLLine>();
        }

        if (HasProtos)
        {
            protoStorage = ProtoStorage.FindOrCreateStorage();
        }

        CreateAtmosphere();

        // Set last so the interior sees the body fully set up.
        planetInterior.ownerPlanet = this;
    }

    /// <summary>
    /// Reapplies scale, atmosphere color, mesh and HUD for a reused star without searching the
    /// hierarchy again.
    /// </summary>
    public void ReconstructStar()
    {
        _tiltTransform.localScale = ScaleVector * Radius;

        if (_atmosphereTransform != null)
        {
            _atmosphereMaterial = _atmosphereTransform.gameObject.GetComponent<MeshRenderer>().material;
            _atmosphereMaterial.color = AtmosphereColor;
        }

        UpdateMesh();

        if (Hud != null)
        {
            Hud.Construct(this);
        }
    }

    /// <summary>
    /// Turns red-cyan stereo on or off. On, it clones surface, rings and atmosphere for the right
    /// eye, puts left parts on layer 20 and right parts on 21, and removes the prefab atmosphere;
    /// off, it destroys the clones, restores shaders, resets layers to 0 and rebuilds the prefab
    /// atmosphere.
    /// </summary>
    public void SetStereoModeAnaglyph(bool enabled)
    {
        if (_isStereoAnaglyph == enabled)
        {
            return;
        }

        _isStereoAnaglyph = enabled;

        // The state is stored even for bodies with no surface, so a later call with the same value
        // returns early.
        if (SurfaceTransform == null)
        {
            return;
        }

        if (IsAnySurfaceVisible)
        {
            ActiveAtmosphere = !_isStereoAnaglyph;
        }

        if (_isStereoAnaglyph)
        {
            // surface
            if (_surfaceTransformRight == null)
            {
                var surfaceNewGameObject = (GameObject)Instantiate(_surfaceTransformGameObject);
                _surfaceTransformRight = surfaceNewGameObject.transform;
                _surfaceTransformRight.parent = SurfaceTransform.parent;
                _surfaceTransformRight.position = SurfaceTransform.position;
                _surfaceTransformRight.localRotation = SurfaceTransform.localRotation;

                surfaceRightRenderer = _surfaceTransformRight.GetComponent<Renderer>();
            }
            // The clone takes the original's current active state so it does not appear while the
            // surface is hidden.
            _surfaceTransformRight.gameObject.SetActive(_surfaceTransformGameObject.activeSelf);

            SurfaceTransform.gameObject.layer = 20;
            _surfaceTransformRight.gameObject.layer = 21;

            UpdateMaterialsForAnaglyph();

            // rings
            if (_ringsTransform != null)
            {
                _ringsShader = _ringsMaterial[0].shader;

                if (_ringsRendererRight == null)
                {
                    _ringsRendererRight = Instantiate(_ringsRenderer);

                    _ringsRendererRight.gameObject.transform.parent = _ringsRenderer.gameObject.transform.parent;
                    _ringsRendererRight.gameObject.transform.position = _ringsRenderer.gameObject.transform.position;
                    _ringsRendererRight.gameObject.transform.rotation = _ringsRenderer.gameObject.transform.rotation;
                    _ringsRendererRight.gameObject.transform.localScale = _ringsRenderer.gameObject.transform.localScale;
                }

                _ringsRendererRight.gameObject.SetActive(_ringsRenderer.gameObject.activeSelf);

                if (_ringsMaterialRight == null)
                {
                    _ringsMaterialRight = new Material[_ringsMaterial.Length];
                }

                // Right materials are copied before the left ones get _L, so each copy keeps the
                // original shader until it receives _R.
                for (var i = 0; i != _ringsMaterial.Length; i++)
                {
                    _ringsMaterialRight[i] = new Material(_ringsMaterial[i]);

                    _ringsMaterial[i].shader = Shader.Find(_ringsShader.name + "_L");
                    _ringsMaterialRight[i].shader = Shader.Find(_ringsShader.name + "_R");
                }

                _ringsRenderer.material = _ringsMaterial[_ringsMaterialIndex];
                _ringsRendererRight.material = _ringsMaterialRight[_ringsMaterialIndex];

                _ringsRenderer.gameObject.layer = 20;
                _ringsRendererRight.gameObject.layer = 21;
            }

            // atmosphere
            if (_atmosphereTransform != null)
            {
                _atmosphereShader = _atmosphereMaterial.shader;

                if (_atmosphereTransformRight == null)
                {
                    _atmosphereTransformRight = Instantiate(_atmosphereTransform.gameObject).transform;
                    _atmosphereTransformRight.parent = _atmosphereTransform.parent;

                    _atmosphereMaterialRight = new Material(_atmosphereMaterial);

                    _atmosphereTransformRight.gameObject.GetComponent<Renderer>().material = _atmosphereMaterialRight;
                }
                _atmosphereTransformRight.gameObject.SetActive(_atmosphereTransform.gameObject.activeSelf);

                _atmosphereMaterial.shader = Shader.Find(_atmosphereShader.name + "_L");
                _atmosphereMaterialRight.shader = Shader.Find(_atmosphereShader.name + "_R");

                _atmosphereMaterialRight.color = AtmosphereColor;

                _atmosphereTransform.gameObject.layer = 20;
                _atmosphereTransformRight.gameObject.layer = 21;

                _atmosphereTransformRight.position = _atmosphereTransformRight.position;
                _atmosphereTransformRight.rotation = _atmosphereTransformRight.rotation;
            }

            // The prefab atmosphere is not split into eyes; it is removed for the whole anaglyph
            // session.
            DestroyAtmosphere();
        }
        else
        {
            // surface
            if (_surfaceTransformRight != null)
            {
                _surfaceTransformRight.gameObject.SetActive(false);
                Destroy(_surfaceTransformRight.gameObject);
                // The right material is destroyed here; UpdateMaterialsFromAnaglyph only works on
                // MainMaterial.
                Destroy(MainMaterialRight);

                UpdateMaterialsFromAnaglyph();

                _surfaceTransformRight = null;
                surfaceRightRenderer = null;

                _surfaceTransformGameObject.layer = 0;
            }

            // rings
            if (_ringsRendererRight != null)
            {
                _ringsRendererRight.gameObject.SetActive(false);
                Destroy(_ringsRendererRight.gameObject);

                _ringsRendererRight = null;
                _ringsTransform.gameObject.layer = 0;

                for (var i = 0; i != _ringsMaterial.Length; i++)
                {
                    _ringsMaterial[i].shader = _ringsShader;
                    Destroy(_ringsMaterialRight[i]);
                }

                _ringsRenderer.material = _ringsMaterial[_ringsMaterialIndex];
            }

            // atmosphere
            if (_atmosphereTransformRight != null)
            {
                _atmosphereTransformRight.gameObject.SetActive(false);
                Destroy(_atmosphereTransformRight.gameObject);
                Destroy(_atmosphereMaterialRight);
                _atmosphereTransformRight = null;

                _atmosphereMaterial.shader = _atmosphereShader;

                _atmosphereTransform.gameObject.layer = 0;
            }

            // Rebuilds Earth's prefab atmosphere now that anaglyph is off.
            CreateAtmosphere();
        }

        // Gives the right-eye clone the current level's mesh.
        UpdateMesh();
    }

    public void SetStereoModeTV(bool enabled)
    {
        if (Hud != null)
        {
            Hud.SetStereoModeTV(enabled);
        }
    }

    public List<Planet> Children
    {
        get
        {
            return _childrenPlanets;
        }
    }

    public bool HasRings
    {
        get
        {
            return _ringsTransform != null;
        }
    }

    public float OrbitSize
    {
        get
        {
            return _trajectory.OrbitSize;
        }
    }

    /// <summary>
    /// Both valid dates stay one unit inside the trajectory's own range.
    /// </summary>
    public double MinValidDate
    {
        get
        {
            return _trajectory.ObjectMath.MinValidDate + 1;
        }
    }

    public double MaxValidDate
    {
        get
        {
            return _trajectory.ObjectMath.MaxValidDate - 1;
        }
    }

    /// <summary>
    /// Places the flat atmosphere disc on the camera's side of the body at the apparent silhouette.
    /// For radius R and camera distance x, the tangent circle sits R² / x from the center with
    /// radius √(R² - (R² / x)²); with R = 1 and x = 2 that is 0.5 and about 0.866. The camera must
    /// be outside the radius, or the square root gets a negative argument.
    /// </summary>
    private void PlaceAtmosphere(float shift, Vector3 cameraPosition)
    {
        var x = LastCameraDistance;
        if (x <= 0)
        {
            return;
        }

        var centerOffsetX = (Radius * Radius) / x;
        var pr = Mathf.Sqrt(Radius * Radius - centerOffsetX * centerOffsetX);
        var x0t = (LastCameraDistance - centerOffsetX);
        var planetScale = _tiltTransform.localScale.x;
        // By similar triangles the silhouette radius is rescaled for a plane moved shift closer to
        // the camera, then divided by Tilt's scale because the disc is Tilt's child. With x = 2,
        // shift 0.2 and scale 1: 0.866 × 1.3 / 1.5 ≈ 0.75.
        var h = pr * (x0t - shift) / (x0t * planetScale);

        var cameraToPlanetDir = (LastPosition - cameraPosition).normalized;

        _atmosphereTransform.localScale = new Vector3(h, h, h);
        _atmosphereTransform.position = LastPosition - cameraToPlanetDir * (centerOffsetX + shift);
        _atmosphereTransform.rotation = Quaternion.LookRotation(cameraToPlanetDir) * Quaternion.AngleAxis(90, Vector3.right);

        // The disc is switched off once the body fills more than five screen units.
        var enable = PlanetScreenSize <= 5.0f;

        if (_atmosphereTransform.gameObject.activeSelf != enable)
        {
            _atmosphereTransform.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Returns minus the fractional part of the periods elapsed since J2000, so the result lies in
    /// (-1, 0]. 12.25 elapsed periods give -0.25; -3.25 gives -0.75, because Math.Floor rounds
    /// toward negative infinity.
    /// </summary>
    private float GetRotation(double jd, double rp)
    {
        double rotation = ((jd - AstroConstants.J2000) / rp);
        rotation -= Math.Floor(rotation);
        return ((float)rotation) * -1;
    }

    public Vector3 LastPosition
    {
        get
        {
            return _lastPosition;
        }
    }

    public Vector3 LastMyPosition
    {
        get
        {
            return _lastMyPosition;
        }
    }

    /// <summary>
    /// Climbs from the selected body to the ancestor whose parent is the sun (or which has no
    /// parent), then recomputes positions shifted so that ancestor's offset from its parent is
    /// cancelled.
    /// </summary>
    public void UpdatePosition(double jd, Planet selectedPlanet)
    {
        var movingPlanet = selectedPlanet;
        while (movingPlanet.ParentPlanet != null && movingPlanet.ParentPlanet.name != "sun")
        {
            movingPlanet = movingPlanet.ParentPlanet;
        }

        UpdatePositionRecursive(jd, -movingPlanet.GetRealPositionByJD(jd));
    }

    /// <summary>
    /// Each call recurses up to the root so every parent's _lastPosition is fresh before this body
    /// adds its own offset; only the root receives the shift.
    /// </summary>
    private void UpdatePositionRecursive(double jd, Vector3 shift)
    {
        _trajectory.CalculateOrbitData(jd);

        _lastMyPosition = (Vector3)(_trajectory.NearestOrbitPoint * LocalMultiplier * GlobalMultiplier);

        if (ParentPlanet == null)
        {
            _lastPosition = shift + _lastMyPosition;
        }
        else
        {
            // call rec to get _lastPosition of parent
            ParentPlanet.UpdatePositionRecursive(jd, shift);
            _lastPosition = ParentPlanet.LastPosition + _lastMyPosition;
        }
    }

    /// <summary>
    /// Also advances the trajectory's cached orbit data, and returns the offset from the parent
    /// rather than an absolute position.
    /// </summary>
    public Vector3 GetRealPositionByJD(double jd)
    {
        _trajectory.CalculateOrbitData(jd);

        return (Vector3)(_trajectory.NearestOrbitPoint * LocalMultiplier * GlobalMultiplier);
    }

    /// <summary>
    /// Applies surface visibility to the object, Tilt, surface, rings and atmosphere, including
    /// right-eye copies. An active interior forces the surface off but keeps Tilt active; the
    /// prefab atmosphere parts stay off in anaglyph display mode.
    /// </summary>
    private void SetSurfaceActivity(bool activeSurface)
    {
        activeSurface &= !planetInterior.IsInteriorOn;

        if (gameObject.activeSelf != activeSurface)
        {
            gameObject.SetActive(activeSurface);

            if (_tiltObject)
            {
                _tiltObject.SetActive(activeSurface || planetInterior.IsInteriorOn);
            }

            if (groundFromSpace != null)
            {
                groundFromSpace.SetActive((activeSurface || planetInterior.IsInteriorOn) && !States.IsAnaglyphDisplayMode);
            }
            if (atmFromSpace != null)
            {
                atmFromSpace.SetActive((activeSurface || planetInterior.IsInteriorOn) && !States.IsAnaglyphDisplayMode);
            }
        }

        if (SurfaceTransform && _surfaceTransformGameObject.activeInHierarchy != activeSurface)
        {
            _surfaceTransformGameObject.SetActive(activeSurface);

            if (_surfaceTransformRight)
            {
                _surfaceTransformRight.gameObject.SetActive(activeSurface);
            }
        }

        if (_ringsTransform && _ringsTransform.gameObject.activeInHierarchy != activeSurface)
        {
            _ringsTransform.gameObject.SetActive(activeSurface);

            if (_ringsRendererRight)
            {
                _ringsRendererRight.gameObject.SetActive(activeSurface);
            }
        }

        if (_atmosphereTransform && _atmosphereTransform.gameObject.activeInHierarchy != activeSurface)
        {
            _atmosphereTransform.gameObject.SetActive(activeSurface);
            if (_atmosphereTransformRight != null && _atmosphereTransformRight.gameObject.activeInHierarchy != activeSurface)
            {
                _atmosphereTransformRight.gameObject.SetActive(activeSurface);
            }
        }
    }

    /// <summary>
    /// The surface needs non-zero visibility and a mesh level; satellites also need a screen size
    /// above 0.0075 (half of LOD[0]). The HUD depends on visibility alone.
    /// </summary>
    public void UpdateVisibilities()
    {
        var activeSurf = _lastCombinedVisibility != 0f && LODIndex != -1;
        if (IsArtificialSatellite && PlanetScreenSize <= LOD[0] / 2)
            activeSurf = false;

        SetSurfaceActivity(activeSurf);

        if (Hud != null)
        {
            Hud.UpdateVisibility(_lastCombinedVisibility != 0f);
        }
    }

    /// <summary>
    /// Shifts an already placed body and its Tilt by delta; invisible bodies are left untouched.
    /// </summary>
    public void AddDeltaPosition(Vector3 delta)
    {
        if (_lastCombinedVisibility == 0f)
        {
            return;
        }

        _lastPosition += delta;

        if (_tiltObject != null)
        {
            _tiltTransform.localPosition = _lastPosition;
        }

        gameObject.transform.localPosition = gameObject.transform.localPosition + delta;
    }

    #region Cometary Effects

    /// <summary>
    /// Shows comet particles for the current view: orrery emitters in orrery mode, normal ones
    /// otherwise, switched only when the enabled states disagree. The tail size then follows the
    /// log of camera distance through the tailD and tailV curve; passing false turns every emitter
    /// off.
    /// </summary>
    public void UpdateCometParameters(bool on)
    {
        if (on)
        {

            bool orrery = (SolarSystem.Instance.StateInViewModeAnimation == SolarSystem.State.OrreryMode);

            if (pEmOrrery.enabled != orrery || pEm.enabled != !orrery)
            {

                pEmOrrery.enabled = orrery;
                pEmTailOrrery.enabled = orrery;
                smokeOrrery.SetActive(orrery);
                tailOrrery.SetActive(orrery);

                pEm.enabled = !orrery;
                pEmTail.enabled = !orrery;
                smoke.SetActive(!orrery);
                tail.SetActive(!orrery);
            }

            camD = SolarSystem.Instance.SolarCameraManager.Distance;
            if (orrery)
                camD /= MultRadius;
            camD = Mathf.Log(camD);
            coefSize = MathEx.Interpolate(camD, tailD, tailV);

            pEmTail.minSize = pEmTail.maxSize = coefSize * tailSizeO;
            // The orrery tail is further scaled by MultRadius to match the enlarged bodies in that
            // mode.
            pEmTailOrrery.minSize = pEmTailOrrery.maxSize = coefSize * tailSizeO * MultRadius;
            tailVelocityCoef = coefSize * tailVelocityO;
        }
        else if (pEm.enabled || pEmOrrery.enabled)
        {
            pEmOrrery.enabled = false;
            pEmTailOrrery.enabled = false;
            smokeOrrery.SetActive(false);
            tailOrrery.SetActive(false);

            pEm.enabled = false;
            pEmTail.enabled = false;
            smoke.SetActive(false);
            tail.SetActive(false);
        }

        return;
    }

    #endregion

    /// <summary>
    /// A selected star spins 0.04 degrees about its up axis per call; any other body takes the
    /// trajectory's rotation for this date.
    /// </summary>
    public void UpdateRotation(double jd)
    {
        if (SurfaceTransform != null)
        {
            if (IsStar && Selected)
            {
                _tiltTransform.localRotation = Quaternion.AngleAxis(0.04f, Vector3.up) * _tiltTransform.localRotation;
            }
            else
            {
                _tiltTransform.localRotation = _trajectory.GetLocalRotation(jd);
            }

            if (_surfaceTransformRight)
            {
                _surfaceTransformRight.localRotation = SurfaceTransform.localRotation;
            }
        }
    }

    /// <summary>
    /// Positions this body under its parent, works out its visibility and orbit-line alpha, then
    /// sets the mesh level and surface activity and moves the children. The visibility of this body
    /// feeds the children through ChildVisibility.
    /// </summary>
    public void Move(double jd, double maxJdPerSecond, float initialVisibility, float thetaVisibility, Vector3 parentPosition, Vector3 cameraPosition)
    {
        var currentVisibility = 0.0f;

        // Zero visibility outside the trajectory's valid dates, and for bodies with a comet
        // emitter or the dwarf flag unless selected.
        if (!_trajectory.IsValid(jd) || (pEm != null || IsDwarfOrAsteroid) && !Selected)
        {
            initialVisibility = 0.0f;
        }

        _trajectory.UpdateOrbitVisibility(maxJdPerSecond);
        currentVisibility = initialVisibility * _trajectory.OrbitAlphaInv;

        // Pluto uses its parent's orbit alpha instead of its own.
        if (this == SolarSystem.Instance.pluto)
            currentVisibility = initialVisibility * ParentPlanet.Trajectory.OrbitAlphaInv;

        _lastCombinedVisibility = currentVisibility;

        if (initialVisibility != 0.0f)
        {
            if (tail != null)
                UpdateCometParameters(true);
        }
        else
        {
            if (tail != null)
                UpdateCometParameters(false);
        }

        if (initialVisibility != 0.0f)
        {
            _trajectory.CalculateOrbitData(jd);
            _lastMyPosition = (Vector3)(_trajectory.NearestOrbitPoint * LocalMultiplier * GlobalMultiplier);
            _lastPosition = parentPosition + _lastMyPosition;

            // The object (with the orbit line) sits at the parent's position while Tilt sits at
            // the body's own position.
            gameObject.transform.localPosition = parentPosition;

            if (_tiltTransform)
            {
                _tiltTransform.localPosition = _lastPosition;
            }
        }
        else
        {
            // Zero screen size drives the mesh level to -1. The position reuses NearestOrbitPoint
            // from the previous CalculateOrbitData call without recomputing it.
            PlanetScreenSize = 0f;

            _lastMyPosition = (Vector3)(_trajectory.NearestOrbitPoint * LocalMultiplier * GlobalMultiplier);
            _lastPosition = parentPosition + _lastMyPosition;
        }

        if (currentVisibility != 0 && SurfaceTransform != null && _tiltObject.activeInHierarchy)
        {
            if (IsStar && Selected)
            {
                _tiltTransform.localRotation = Quaternion.AngleAxis(0.04f, Vector3.up) * _tiltTransform.localRotation;
            }
            else
            {
                _tiltTransform.localRotation = _trajectory.GetLocalRotation(jd);
            }

            if (_surfaceTransformRight)
            {
                _surfaceTransformRight.localRotation = SurfaceTransform.localRotation;
            }
        }

        if (initialVisibility != 0.0f && _trajectory.OrbitRenderer != null)
        {
            var cameraForward = SolarSystem.Instance.SolarCameraManager.MainCameraTransform.forward;

            var r = (Vector3)_trajectory.Normal;
            // The angle between view direction and orbit normal is folded into 0–90 degrees, then
            // mapped to 1 when the orbit is seen face-on and 0 when edge-on; 60 or 120 degrees
            // both give 1/3. This overwrites the argument, and children receive the new value.
            var an = Vector3.Angle(cameraForward, r);
            if (an > 90)
            {
                an = 180 - an;
            }
            thetaVisibility = (90.0f - an) / 90.0f;

            float combinedVisibility = initialVisibility;

            if (IsArtificialSatellite) // for Artificial Satellite smooth fadefrom parent planet position
            {
                // A satellite's orbit fades out once its parent's screen size exceeds 2 (one
                // eighth of it above 0.25) and fades back in below that; thetaVisibility is not
                // applied to satellites.
                var fv = ParentPlanet.PlanetScreenSize / 8;
                if (fv > LOD[LOD.Length - 1] && _orbitFadeTarget != 0f)
                    _orbitFadeTarget = 0f;

                if (fv <= LOD[LOD.Length - 1] && _orbitFadeTarget != 1.0f)
                    _orbitFadeTarget = 1.0f;
            }
            else
            {
                // Fade Orbits analogically with planet's surface and ring visibility
                if (tail != null)
                {
                    // thetaVisibility is constant equal to 1 for Comet. Set manually because normal is constant also but (0, 1, 0).
                    thetaVisibility = 1.0f;
                }

                combinedVisibility *= thetaVisibility;
                // fade transition settings 
                float fadeMinSize = _trajectory.OrbitSize / 170.0f*FadeOrbitVisibilityCoef; 
                
                if (RealRadius != Radius)
                {
                    fadeMinSize *= MultOrbit;
                }

                if (SolarSystem.CurrentPlanet != null)
                {
                    _orbitFadeTarget = (LastCameraDistance > fadeMinSize && PlanetScreenSize < LOD[LOD.Length - 1] && SolarSystem.CurrentPlanet.PlanetScreenSize < 0.6f) ? 1 : 0;
                }
                else
                {
                    _orbitFadeTarget = 1.0f;
                }
            }
            // Fades over about half a second, ten times faster while an animation plays.
            var orbitFadeSpeed = 2 * Time.deltaTime;
            if (SolarSystem.IsAnimating)
            {
                orbitFadeSpeed *= 10;
            }

            MathEx.go_to(ref _orbitFade, _orbitFadeTarget, orbitFadeSpeed);

            combinedVisibility *= _orbitFade;

            // Orbit alpha alone gives at most half, so an OrbitAlphaInv of 0 halves the line's
            // alpha and 1 leaves it at full.
            var alpha = combinedVisibility * (0.5f + 0.5f * _trajectory.OrbitAlphaInv);

            CurrentOrbitColor.a = OrbitColor.a * alpha;

            _trajectory.OrbitRenderer.color = CurrentOrbitColor;
            // The line is scaled by the same multipliers as positions so it passes through the
            // body.
            _trajectory.OrbitRenderer.transform.localScale = Vector3.one * LocalMultiplier * GlobalMultiplier;
        }

        // Runs even for invisible bodies so the renderer can react to zero visibility.
        _trajectory.UpdateOrbitRenderer(initialVisibility);

        UpdateLod();
        UpdateVisibilities();
        MoveChildren(jd, maxJdPerSecond, initialVisibility, currentVisibility, thetaVisibility, cameraPosition);
    }

    /// <summary>
    /// Picks the mesh level from screen size against LOD; a body without a surface gets -1.
    /// </summary>
    private void UpdateLod()
    {
        if (SurfaceTransform == null)
        {
            LODIndex = -1;
            return;
        }

        var lodIndex = LOD.Length - 1;
        for (int i = 0; i < LOD.Length; i++)
        {
            if (PlanetScreenSize < LOD[i])
            {
                lodIndex = i - 1;
                break;
            }
        }
        LODIndex = lodIndex;
    }

    private void MoveChildren(double jd, double maxJdPerSecond, float initialVisibility, float combinedVisibility, float thetaVisibility, Vector3 cameraPosition)
    {
        // The tiny term keeps the distance positive for the division in CalculateSelfVisibility.
        float parentDistance = 0.0000001f + Vector3.Distance(cameraPosition, _lastPosition);

        for (var i = 0; i != Children.Count; ++i)
        {
            var child = Children[i];

            if (!NeedToMoveChild(child))
            {
                continue;
            }

            float currentVisibility = ChildVisibility(child, initialVisibility, combinedVisibility, cameraPosition, parentDistance);

            child.Move(jd, maxJdPerSecond, currentVisibility, thetaVisibility, _lastPosition, cameraPosition);
        }
    }

    /// <summary>
    /// Only star children of the sun are filtered: they move when no planet is current, when they
    /// are the current one, or when the current planet is no larger than 0.01 on screen. Skipped
    /// stars keep their last state.
    /// </summary>
    private bool NeedToMoveChild(Planet child)
    {
        if (this != SolarSystem.Instance.sun || !child.IsStar)
        {
            return true;
        }

        var currentPlanet = SolarSystem.CurrentPlanet;

        return currentPlanet == null || currentPlanet == child || currentPlanet.PlanetScreenSize <= 0.01f;
    }

    private float ChildVisibility(Planet child, float initialVisibility, float combinedVisibility, Vector3 cameraPosition, float cam2parentD)
    {
        // Pluto takes the parent's initial visibility directly, skipping orbit alpha and the
        // distance fade.
        if (child == SolarSystem.Instance.pluto)
        {
            return initialVisibility;
        }

        return combinedVisibility * child.CalculateSelfVisibility(cameraPosition, cam2parentD);
    }

    /// <summary>
    /// Visibility of this body as seen from the camera, relative to its parent. Stars are hidden
    /// unless selected and then fade in by distance ratio, also setting their point alpha to the
    /// inverse. Other bodies vanish when their scaled orbit fits inside the parent or the parent
    /// hides children, and fade when the orbit looks small from the camera.
    /// </summary>
    private float CalculateSelfVisibility(Vector3 cameraPosition, float cam2parentD)
    {
        //расчёт видимости дочерних объектов
        float currentVisibility = 1.0f;

        // Satellites scale the orbit by LocalMultiplier; other bodies by how much their radius was
        // enlarged.
        float mult = IsArtificialSatellite ? LocalMultiplier : Radius / RealRadius;

        if (IsStar)
        {
            if (!Selected)
            {
                currentVisibility = 0.0f;
                if (pointAlpha != 1.0f)
                {
                    pointAlpha = 1.0f;
                    SolarSystem.Instance.pointsManager.starsPointsData.SetPointAlpha(StarIndex, 1.0f);
                }
            }
            else
            {
                Vector3 left = SolarSystem.Instance.sun.LastPosition - LastPosition;
                Vector3 right = cameraPosition - LastPosition;
                float camRatio = left.magnitude / right.magnitude;
                currentVisibility = MathEx.RemapToRange(camRatio, _starD2, _starD1, 0f, 1f);

                if (pointAlpha != 1.0f - currentVisibility)
                {
                    pointAlpha = 1.0f - currentVisibility;
                    SolarSystem.Instance.pointsManager.starsPointsData.SetPointAlpha(StarIndex, pointAlpha);
                }
            }
        }
        else
        {
            if (mult * _trajectory.OrbitSize <= ParentPlanet.Radius || !ParentPlanet.ShowChild)
            {
                currentVisibility = 0.0f;
            }
            else
            {
                // Apparent size of the orbit: orbit size times the camera's InverseTangent and the
                // position multipliers, divided by the parent's camera distance.
                var reTangent = ((CameraManager)SolarSystem.Instance.SolarCameraManager).InverseTangent;
                var r1 = reTangent * _trajectory.OrbitSize * LocalMultiplier * GlobalMultiplier;
                var r = r1 / cam2parentD;

                if (_orbitDisappearMinB > 0 && r < _orbitDisappearMinB)
                {
                    currentVisibility = Mathf.Clamp01(1 - (_orbitDisappearMinB - r) / (_orbitDisappearMinB - _orbitDisappearMin));
                }
                else if (_orbitDisappearMaxB > 0 && r > _orbitDisappearMaxB)
                {
                    currentVisibility = Mathf.Clamp01(1 - (r - _orbitDisappearMaxB) / (_orbitDisappearMax - _orbitDisappearMaxB));
                }
            }
        }

        if (Selected)
            currentVisibility = Mathf.Max(0.00001f, currentVisibility); //if near, orbit Renderer will stop rendering!!!

        return currentVisibility;
    }

    public void RotatePlanetInInfo(Quaternion q)
    {
        SurfaceTransform.rotation = q;
    }

    /// <summary>
    /// Puts the current level's mesh on the surface and its right-eye clone; a level of -1 leaves
    /// the meshes as they are.
    /// </summary>
    public void UpdateMesh()
    {
        if (SurfaceTransform == null)
        {
            return;
        }

        var surfaceMesh = _surfaceTransformGameObject.GetComponent<MeshFilter>();

        if (LODIndex != -1)
        {
            surfaceMesh.sharedMesh = MeshLods[LODIndex];

            if (_surfaceTransformRight)
            {
                _surfaceTransformRight.gameObject.GetComponent<MeshFilter>().sharedMesh = MeshLods[LODIndex];
            }
        }
    }
    
    /// <summary>
    /// -1 is ignored; any other new value marks the material for rebuild on the next Update.
    /// </summary>
    public int BlurIndex
    {
        get
        {
            return _currentBlurIndex;
        }

        set
        {
            int i = value;

            if (i != -1 && _currentBlurIndex != i)
            {
                _blurIndexChanged = true;
                _currentBlurIndex = i;
            }
        }
    }

    /// <summary>
    /// Only the upper end is clamped, so -1 passes through; a real change swaps the mesh at once.
    /// </summary>
    public int LODIndex
    {
        get
        {
            return _currentLODIndex;
        }

        set
        {
            var i = value;

            if (i > MeshLods.Length - 1)
            {
                i = MeshLods.Length - 1;
            }

            if (_currentLODIndex != i)
            {
                _currentLODIndex = i;
                UpdateMesh();
            }
        }
    }

    /// <summary>
    /// Stars are named by index, so star 7 gives "star_7_".
    /// </summary>
    public String InfoName
    {
        get
        {
            if (IsStar)
            {
                return "star_" + StarIndex + "_";
            }

            return name;
        }
    }

    /// <summary>
    /// Measures camera distance and screen size even for invisible bodies, then, for visible ones,
    /// updates the HUD, recurses into children and drives rotation animation, lighting, rings and
    /// atmosphere. Children of an invisible body are not updated here.
    /// </summary>
    public void MoveTarget(double jd, double jdPerSecond, Vector3 sunPosition, Vector3 cameraPosition)
    {
        LastCameraDistance = 0.0000001f + Vector3.Distance(cameraPosition, _lastPosition);

        // With jdPerSecond 1 and a rotation period of 0.5 this gives 2.
        RotationPerSecond = Mathf.Abs((float)(jdPerSecond / _trajectory.RotationPeriod));

        PlanetScreenSize = SolarSystem.GetCircleScreenSizeByDistance(Radius, LastCameraDistance);

        if (_lastCombinedVisibility == 0.0f)
        {
            return;
        }

        if (Hud != null)
        {
            Hud.FixUpdate(_lastCombinedVisibility);
        }

        for (var i = 0; i != Children.Count; ++i)
        {
            var child = Children[i];
            child.MoveTarget(jd, jdPerSecond, sunPosition, cameraPosition);
        }

        if (Radius == 0f || SurfaceTransform == null)
        {
            return;
        }

        if (_hasTexture[(int)TextureKind.Clouds])
        {
            CloudsOffset = GetRotation(jd, _trajectory.ObjectMath.RotationPeriod * CloudsRotationSpeedFactor);
        }

        // Reset on every call, so a non-zero blur index set elsewhere lasts until the next
        // MoveTarget.
        BlurIndex = 0;

        // Surface work runs only when the surface is shown or the interior view is on.
        if (_surfaceTransformGameObject.activeSelf || planetInterior.IsInteriorOn)
        {
            planetInterior.CloseIfNeeded();

            if (SolarSystem.CurrentPlanet == this && SolarSystem.Instance.CurrentSolarAnimator.Animation.IsPlaying("rotate_planet_in_info"))
            {
                SurfaceTransform.localRotation = Quaternion.Slerp(startQ, endQ, RotateQCoef);
                if (POIs)
                    POIs.transform.localRotation = SurfaceTransform.localRotation;
            }

            planetInterior.Rotate();

            _tiltTransform.localScale = ScaleVector * Radius;

            if (POIs)
                POIs.transform.localScale = SurfaceTransform.localScale;
            
            if (_surfaceTransformRight)
            {
                _surfaceTransformRight.localScale = SurfaceTransform.localScale;
            }

            // Direction to the sun in the surface's local space, with w = 1, for shaders that take
            // _LightPos.
            var sunDirection = (SurfaceTransform.InverseTransformDirection((sunPosition - SurfaceTransform.position).normalized));
            Vector4 v = new Vector4(sunDirection.x, sunDirection.y, sunDirection.z, 1f);

            if (_hasLightPos)
            {
                surfaceMainRenderer.sharedMaterial.SetVector("_LightPos", v);
                if (_surfaceTransformRight)
                {
                    surfaceRightRenderer.sharedMaterial.SetVector("_LightPos", v);
                }
            }
            if (_hasSunDirection)
            {
                var sd = SurfaceTransform.InverseTransformPoint(sunPosition).normalized;
                // Packs the local sun direction into a color, mapping each axis from -1..1 into
                // 0..1 with x and y mirrored; a sun along +x gives (0, 0.5, 0.5, 0.5).
                var sunDir = new Color(0.5f - 0.5f * sd.x, 0.5f - 0.5f * sd.y, 0.5f + 0.5f * sd.z, 0.5f);
                surfaceMainRenderer.sharedMaterial.SetColor("_SunDirection", sunDir);
                if (_surfaceTransformRight)
                {
                    surfaceRightRenderer.sharedMaterial.SetColor("_SunDirection", sunDir);
                }
            }

            if (_ringsTransform != null)
            {
                if (!_ringsTransform.gameObject.activeSelf)
                {
                    _ringsTransform.gameObject.SetActive(true);
                    if (_ringsRendererRight)
                    {
                        _ringsRendererRight.gameObject.SetActive(true);
                    }
                }

                var t = ((CameraManager)SolarSystem.Instance.SolarCameraManager).InverseTangent;
                // Ring detail index is log₂ of the rounded-up distance-to-ring ratio, clamped to
                // 0–4 and truncated: r1 = 5.3 gives ceil 6, log₂ ≈ 2.58, index 2; r1 = 40 clamps
                // to 4.
                var r1 = LastCameraDistance / t / RingsRadius;
                Int32 newIndex = (int)Mathf.Clamp(Mathf.Log(Mathf.Ceil(r1), 2), 0, _ringsMaterial.Length - 1);
                if (_ringsMaterialIndex != newIndex)
                {
                    _ringsMaterialIndex = newIndex;
                    _ringsRenderer.material = _ringsMaterial[_ringsMaterialIndex];
                    if (_ringsRendererRight)
                    {
                        _ringsRendererRight.material = _ringsMaterialRight[_ringsMaterialIndex];
                    }
                }

                var localSun = SurfaceTransform.InverseTransformPoint(sunPosition);
                // The ring mesh turns about the body's up axis to face away from the sun's
                // azimuth.
                var angle = Mathf.Atan2(localSun.x, localSun.z) * Mathf.Rad2Deg + 180.0f;
                // Sun elevation over the ring plane, as vertical over horizontal times 1.5, at
                // least 0.1; it stretches the shadow texture and brightens the rings. The sun 30
                // degrees up gives about 0.87 and full brightness; the sun in the plane gives 0.1
                // and grey 0.4.
                var sunAngle = Mathf.Max(0.1f, Mathf.Abs(localSun.y) / Mathf.Sqrt(localSun.z * localSun.z + localSun.x * localSun.x) * 1.5f);
                _ringsTransform.localRotation = SurfaceTransform.localRotation * Quaternion.AngleAxis(angle, Vector3.up);
                _ringsRenderer.material.mainTextureScale = new Vector2(1, sunAngle);

                var maxS = Mathf.Clamp01(sunAngle + 0.3f);
                _ringsRenderer.material.color = new Color(maxS, maxS, maxS, 1.0f);

                if (_ringsRendererRight)
                {
                    _ringsRendererRight.gameObject.transform.localRotation = _ringsTransform.localRotation;
                    _ringsRendererRight.gameObject.transform.position = _ringsTransform.position;
                    _ringsRendererRight.gameObject.transform.localScale = _ringsTransform.localScale;
                    _ringsRendererRight.material.mainTextureScale = _ringsRenderer.material.mainTextureScale;
                    _ringsRendererRight.material.color = _ringsRenderer.material.color;
                }
            }

            if (_atmosphereTransform != null)
            {
                var CoordinatesShift = Radius * 0.2f;
                PlaceAtmosphere(CoordinatesShift, cameraPosition);

                // At ratio 6 and screen size 0.5, fla is 3, so the texture is stretched 3 times
                // with offset -1; below a product of 1 it stays 1 with offset 0.
                float fla = Mathf.Max(1, _atmosphereThicknessRatio * PlanetScreenSize);

                float scale2 = _atmosphereThicknessRatio == 0.0f ? 2.0f : fla;
                float shift2 = _atmosphereThicknessRatio == 0.0f ? 0.0f : 0.5f - 0.5f * fla;
                _atmosphereMaterial.mainTextureScale = new Vector2(1, scale2);
                _atmosphereMaterial.mainTextureOffset = new Vector3(1, shift2);

                if (_cometSmokeTransform != null)
                {
                    _cometSmokeTransform.rotation = _atmosphereTransform.rotation;
                    _cometSmokeTransform.position = _atmosphereTransform.position;
                    _cometSmokeTransform.localScale = _atmosphereTransform.localScale * 0.8f;
                }
                
                if (_atmosphereTransformRight)
                {
                    _atmosphereTransformRight.rotation = _atmosphereTransform.rotation;
                    _atmosphereTransformRight.position = _atmosphereTransform.position;
                    _atmosphereTransformRight.localScale = _atmosphereTransform.localScale;
                    _atmosphereMaterialRight.mainTextureScale = _atmosphereMaterial.mainTextureScale;
                    _atmosphereMaterialRight.mainTextureOffset = _atmosphereMaterial.mainTextureOffset;
                }
            }
        }
    }

    /// <summary>
    /// Sets the rings' scene radius and their scale under Tilt. Tilt already scales by Radius, so
    /// the multiplier is divided by it: a multiplier of 2 with Radius 0.5 gives local scale 4.
    /// </summary>
    public void UpdateRings(float _multRadiusLocal)
    {
        if (HasRings)
        {
            RingsRadius = RealRingsRadius * _multRadiusLocal;
            _multRadiusLocal /= Radius;
            _ringsTransform.localScale = new Vector3(_multRadiusLocal, _multRadiusLocal, _multRadiusLocal);
        }
    }

    /// <summary>
    /// Finds the visible body whose HUD marker is nearest a screen point within the selection
    /// radius. Squared pixel distance is divided by visibility, so faint bodies rank farther.
    /// Invisible bodies return before checking their children.
    /// </summary>
    public void FindClosest(Vector2 screenPoint, ref Planet bestPlanet, ref float bestDistance)
    {
        if (_lastCombinedVisibility == 0.0f)
        {
            return;
        }

        if (Hud != null)
        {
            // A non-positive z places the marker behind the camera.
            if (Hud.HudPosition.z > 0) // planet visible?
            {
                var d = screenPoint;
                d.x -= Hud.HudPosition.x;
                d.y -= Hud.HudPosition.y;
                var sqrDistanceToPoint = d.sqrMagnitude;
                var distance = sqrDistanceToPoint / _lastCombinedVisibility;
                if (sqrDistanceToPoint < _sqrSelectionDistance * Utils.PixelScale(1) * Utils.PixelScale(1) && distance < bestDistance)
                {
                    bestDistance = distance;
                    bestPlanet = this;
                }
            }
        }

        foreach (var child in _childrenPlanets)
        {
            child.FindClosest(screenPoint, ref bestPlanet, ref bestDistance);
        }
    }

    /// <summary>
    /// Returns the smallest sun occlusion among this body and its non-satellite descendants, with
    /// flarePosition moved to whichever body gives it. The root body, which has no parent, only
    /// gathers its children's values; an invisible body returns 1 without checking its children.
    /// </summary>
    public float SunIntersection(Vector3 sunPosition, Vector3 cameraPosition, float sunDistance, float sunRadius, ref Vector3 flarePosition)
    {
        if (_lastCombinedVisibility == 0.0f)
        {
            return 1;
        }

        float intersection = 1.0f;
        if (ParentPlanet != null)
        {
            intersection = PlanetUtils.CalculateSunIntersection(Radius, LastPosition, sunPosition, cameraPosition, sunDistance, sunRadius, ref flarePosition);
        }

        foreach (var child in _childrenPlanets)
        {
            if (child.IsArtificialSatellite) continue;

            Vector3 intersectionPosition = new Vector3();
            var childIntersection = child.SunIntersection(sunPosition, cameraPosition, sunDistance, sunRadius, ref intersectionPosition);
            if (childIntersection < intersection)
            {
                intersection = childIntersection;
                flarePosition = intersectionPosition;
            }
        }

        return intersection;
    }

    /// <summary>
    /// Shifts the clouds texture horizontally on both eye materials.
    /// </summary>
    public float CloudsOffset
    {
        set
        {
            var v = new Vector2(value, 0f);

            surfaceMainRenderer.sharedMaterial.SetTextureOffset("_CloudsTex", v);
            if (surfaceRightRenderer)
            {
                surfaceRightRenderer.sharedMaterial.SetTextureOffset("_CloudsTex", v);
            }
        }
    }

    /// <summary>
    /// Hit tests only visible bodies whose HUD, if any, is not behind the camera, out to a distance
    /// of 1e10.
    /// </summary>
    public bool ColliderHitTest(Ray ray, ref RaycastHit hit)
    {
        if (_lastCombinedVisibility != 0.0f && (Hud == null || Hud.HudPosition.z >= 0))
        {
            if (_surfaceCollider != null)
            {
                return _surfaceCollider.Raycast(ray, out hit, 1e10f);
            }
        }
        
        return false;
    }

    /// <summary>
    /// Opening first turns the surface to a view-dependent orientation; PostRotatePlanet starts the
    /// interior animation once that rotation ends. Closing pins endQ to the current rotation so
    /// PostRotatePlanet does not move it, and starts the close animation at once.
    /// </summary>
    public void ShowInterior(bool on)
    {
        if (on == planetInterior.IsInteriorOnTarget)
        {
            return;
        }

        if (on)
        {
            planetInterior.IsInteriorOnTarget = true;

            // The Tilt rotation is undone so the surface's local target gives the same final look
            // whatever the body's tilt.
            Quaternion toQ = Quaternion.Inverse(_tiltTransform.localRotation) *
                Quaternion.Euler(10, 400 - SolarSystem.Instance.SolarCameraManager.Alpha * Mathf.Rad2Deg, 10);

            AnimateSurfaceRotationWithRotateQCoef(toQ, 0);
        }
        else
        {
            planetInterior.IsInteriorOnTarget = false;
            endQ = SurfaceTransform.localRotation;
            LaunchInteriorAnimation(false);
        }
    }

    /// <summary>
    /// Animates RotateQCoef from 0 to 1 with ease-in-out over one second per 90 degrees of turn, at
    /// least minTime: a 45-degree turn lasts 0.5 seconds, and CloseInfo's minimum of 2 stretches
    /// it. The curve targets "planets/" plus this name, so the object must sit at that path under
    /// the animator.
    /// </summary>
    public void AnimateSurfaceRotationWithRotateQCoef(Quaternion targetQ, float minTime)
    {
        startQ = SurfaceTransform.localRotation;
        endQ = targetQ;

        AnimationClip anim = new AnimationClip();
        anim.legacy = true;
        var t0 = 0.0f;
        var t1 = Mathf.Max(Quaternion.Angle(startQ, endQ) / 90.0f, minTime);
        RotateQCoef = 0f;

        anim.SetCurve("planets/" + name, typeof(Planet), "RotateQCoef", AnimationCurve.EaseInOut(t0, 0.0f, t1, 1.0f));
        var animname = "rotate_planet_in_info";
        // The stop event fires 0.1 seconds after the curve ends.
        SolarAnimator.AddEvent(anim, t1 + 0.1f, "StopAnimation", animname);

        SolarSystem.Instance.CurrentSolarAnimator.PlayAnimation(animname, 2, anim, WrapMode.ClampForever);
    }

    public void InteriorClosed()
    {
        planetInterior.Close();
        UpdateVisibilities();
    }

    /// <summary>
    /// Snaps to the target rotation in case the animation ended short of it.
    /// </summary>
    public void PostRotatePlanet()
    {
        SurfaceTransform.localRotation = endQ;
        if (POIs)
            POIs.transform.localRotation = SurfaceTransform.localRotation;

        if (planetInterior.IsInteriorOnTarget)
        {
            LaunchInteriorAnimation(true);
        }
    }

    public void LaunchInteriorAnimation(bool on)
    {
        planetInterior.LaunchAnimation(on);
    }

    /// <summary>
    /// Turns the surface back to identity over at least two seconds and closes the interior if it
    /// was open.
    /// </summary>
    public void CloseInfo()
    {
        AnimateSurfaceRotationWithRotateQCoef(Quaternion.identity, 2f);
        if (planetInterior.IsInteriorOnTarget)
        {
            planetInterior.IsInteriorOnTarget = false;
            LaunchInteriorAnimation(false);
        }
    }

    #region Texture Fields

    /// <summary>
    /// Satellites drop the first three characters of their name; stars keep the name; others
    /// capitalize the first letter.
    /// </summary>
    public string objectTag
    {
        get
        {
            if (IsArtificialSatellite)
            {
                return name.Substring(3);
            }

            if (IsStar)
            {
                return name;
            }

            return name.Substring(0, 1).ToUpper() + name.Substring(1);
        }
    }

    private String title;

    /// <summary>
    /// Localized once and cached: satellites use the "shortname_" key, others "name_", both in the
    /// "name" table.
    /// </summary>
    public String Title
    {
        get
        {
            if (title == null)
            {
                if (IsArtificialSatellite)
                {
                    title = Localization.Localize("shortname_" + objectTag, "name");
                }
                else
                {
                    title = Localization.Localize("name_" + objectTag, "name");
                }
            }

            return title;
        }

        // The assigned value is ignored; any assignment only clears the cache.
        set
        {
            title = null;
        }

    }

    /// <summary>
    /// Reports "pluto" for bodies whose parent is named "pluto_b".
    /// </summary>
    public String ParentName
    {
        get
        {
            return ParentPlanet != null ? (ParentPlanet.name == "pluto_b" ? "pluto" : ParentPlanet.name) : String.Empty;
        }
    }

    public bool AtlasAvailability
    {
        get
        {
            return false;
        }
    }

    private String Capitalize(String s)
    {
        return s.Substring(0, 1).ToUpper() + s.Substring(1);
    }

    /// <summary>
    /// First entry is the body's own tag; the rest name its group, and the satellite tag is not
    /// capitalized.
    /// </summary>
    public String[] GetFactsIdentifiers()
    {
        if (IsArtificialSatellite)
        {
            return new String[] { objectTag, "Satellites" };
        }

        if (IsDwarfOrAsteroid)
        {
            return new String[] { Capitalize(objectTag), "Dwarf", "Asteroids" };
        }

        if (tail != null)
        {
            return new String[] { Capitalize(objectTag), "Comets" };
        }

        return new String[] { Capitalize(objectTag) };
    }

    /// <summary>
    /// Name checks for Earth, Moon and Sun come before the flag checks, so those three keep their
    /// own kinds.
    /// </summary>
    public String GetFiguresKind()
    {
        Debug.Log("GetFiguresKind " + name + ", is star = " + IsStar);

        if (objectTag == "Earth")
        {
            return "earth";
        }

        if (objectTag == "Moon")
        {
            return "moon";
        }

        if (objectTag == "Sun")
        {
            return "sun";
        }

        if (IsArtificialSatellite)
        {
            return "satellite";
        }

        if (IsDwarfOrAsteroid || tail != null)
        {
            return "sso";
        }

        if (IsStar)
        {
            return "star";
        }

        if (IsMainPlanet || objectTag == "Pluto")
        {
            return "planet";
        }

        return "planet_moons";
    }

    /// <summary>
    /// Looks up a display value for a key and this body's tag, treating a localization result equal
    /// to its key as no entry. Temperature first tries average Celsius and Fahrenheit values joined
    /// by a newline, then "low / high" pairs where both ends exist; otherwise the relative key is
    /// tried, then the absolute one, and null is returned.
    /// </summary>
    public String GetValueForKey(String key)
    {
        if (key == "TEMPERATURE")
        {
            // For key "TEMPERATURE" and tag "Mars" the lookup key is
            // "TEMPERATURE_AVG_C_TAG_VALUE_Mars".
            var cKey = key + "_AVG_C_TAG_VALUE_" + objectTag;
            var cValue = Localization.Localize(cKey, "info");

            var fKey = key + "_AVG_F_TAG_VALUE_" + objectTag;
            var fValue = Localization.Localize(fKey, "info");

            String returnValue = string.Empty;

            if (cValue != cKey)
            {
                returnValue += cValue;
            }

            if (fValue != fKey)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += "\n";
                }

                returnValue += fValue;
            }


            if (!string.IsNullOrEmpty(returnValue))
            {
                return returnValue;
            }

            var cLowTempKey = key + "_LOW_C_TAG_VALUE_" + objectTag;
            var cLowTempValue = Localization.Localize(cLowTempKey, "info");

            var cHighTempKey = key + "_HIGH_C_TAG_VALUE_" + objectTag;
            var cHighTempValue = Localization.Localize(cHighTempKey, "info");

            var fLowTempKey = key + "_LOW_F_TAG_VALUE_" + objectTag;
            var fLowTempValue = Localization.Localize(fLowTempKey, "info");

            var fHighTempKey = key + "_HIGH_F_TAG_VALUE_" + objectTag;
            var fHighTempValue = Localization.Localize(fHighTempKey, "info");

            if (cLowTempValue != cLowTempKey && cHighTempValue != cHighTempKey)
            {
                returnValue += cLowTempValue + " / " + cHighTempValue;
            }

            if (fLowTempValue != fLowTempKey && fHighTempValue != fHighTempKey)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += "\n";
                }

                returnValue += fLowTempValue + " / " + fHighTempValue;
            }

            if (!string.IsNullOrEmpty(returnValue))
            {
                return returnValue;
            }
        }

        var relativeKey = key + "_RELATIVE_TAG_VALUE_" + objectTag;
        var relativeValue = Localization.Localize(relativeKey, "info");
        if (relativeKey != relativeValue)
        {
            return relativeValue;
        }

        var absoluteKey = key + "_TAG_VALUE_" + objectTag;
        var absoluteValue = Localization.Localize(absoluteKey, "info");
        if (absoluteKey != absoluteValue)
        {
            return absoluteValue;
        }

        return null;
    }

    /// <summary>
    /// Satellites keep their name unchanged; every other body capitalizes its first letter.
    /// </summary>
    public string galleryTag
    {
        get
        {
            if (IsMainPlanet)
            {
                return name.Substring(0, 1).ToUpper() + name.Substring(1);
            }

            if (IsArtificialSatellite)
            {
                return name;
            }

            return name.Substring(0, 1).ToUpper() + name.Substring(1);
        }
    }

    #endregion
}
