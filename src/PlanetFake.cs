/*
 * Renders a planet from its child transforms named "Surface", "Atmosphere", "Glow1" and "Glow2".
 * Start gives the surface its own material built from SurfaceShader, checks which shader
 * properties that material has, and loads the matching textures at a size chosen by platform. Each
 * Update measures the planet's apparent size p, picks a mesh LOD from it, writes the sun direction
 * into the material, spins the surface, scrolls the clouds texture, and places the atmosphere and
 * glow quads between the planet and MainCamera. Optional protuberances are drawn from a shared
 * ProtoStorage at random intervals, and OnDestroy clears the textures and destroys the material.
 */
using System;
using UnityEngine;
using Evrerel.UI;
using Evrerel.MathLib;

public class PlanetFake : MonoBehaviour
{
	/// <summary>
	/// Degrees per second of surface spin about the surface's local up axis.
	/// </summary>
	public float RotateSpeed = 1.0f;
	/// <summary>
	/// Clouds texture X offset per second; only the fractional part is used, so 1.2 scrolls the
	/// texture once every 1/1.2 s.
	/// </summary>
	public float CloudsRotateSpeed = 1.2f;
	/// <summary>
	/// Multiplies p to give the atmosphere texture's vertical scale.
	/// </summary>
	public float AtmosphereFactor = 4.0f;

	/// <summary>
	/// These two flags are set in Start from HasProperty, and Update writes the matching uniform
	/// only when its flag is true.
	/// </summary>
	private bool _hasLightPos = false;
	private bool _hasSunDirection = false;

	private Transform _atmosphereTransform;
	private Transform _surfaceTransform;
	private Transform _glow1Transform;
	private Transform _glow2Transform;
	/// <summary>
	/// Index into MeshLods, kept within its bounds by UpdateMesh.
	/// </summary>
	private int _currentLodIndex;
	public Transform Sun;
	public Camera MainCamera;
	public Mesh[] MeshLods;
	public Color AtmosphereColor = new Color(0, 0, 0.5f, 0.5f);
	public Color CloudsColor = new Color(5, 1, 2, 2);
	public Color PlanetColor = new Color(1.0f, 1.0f, 1.0f, 0.3f);
	public string TextureBaseName;
	public Shader SurfaceShader = null;
	public bool HasAtmosphere = false;

	/// <summary>
	/// Slots match _textureString; slot 0 (Main) is always treated as present, and Start overwrites
	/// slots 1 to 3 from the shader.
	/// </summary>
	private bool[] _hasTexture = new bool[] { true, false, false, false };
	/// <summary>
	/// Each entry becomes the shader property "_&lt;name&gt;Tex", for example "_CloudsTex".
	/// </summary>
	private static string[] _textureString = new string[] { "Main", "Night", "Clouds", "Bump" };
	public const int TEXTURE_COUNT = 4;

	public bool HasProtos = false;
	public Transform protosTransform;

	private ProtoStorage protoStorage;
	private float timeProto = 0.0f;
	/// <summary>
	/// The first limit is tiny, so the first protuberance batch fires almost at once; later limits
	/// fall between 0.45 and 1.0 s.
	/// </summary>
	private float timeProtoLimit = 0.001f;

	/// <summary>
	/// Indexed by texturesQualityLevel (0 to 3) in Start.
	/// </summary>
	private static int[] TextureDesiredSizes = { 256, 512, 1024, 2048 };

	private GameObject _surfaceTransformGameObject;

	/// <summary>
	/// Tangent of half the vertical field of view; 60° gives about 0.577, so inverseCameraTangent
	/// is about 1.732.
	/// </summary>
	public float cameraTangent;
	public float inverseCameraTangent;

	/// <summary>
	/// Accumulated time drives the surface rotation, the clouds scroll and the glow pulse.
	/// </summary>
	private float elapsedTime;

	private GameObject raGroup;
	private AtmosphereFromSpace atmosphereFromSpace;
	private GroundFromSpace groundFromSpace;

	void Awake()
	{
		// Runs in Awake so that raGroup exists before the first Update scales it; MainCamera must
		// already be set by then.
		if (HasAtmosphere)
			CreateAtmosphere();
	}

	void Start()
	{
		// calc planet ScreenSize coeficients
		cameraTangent = Mathf.Tan(Mathf.Deg2Rad * MainCamera.fieldOfView * 0.5f);
		inverseCameraTangent = 1.0f / cameraTangent;

		if (TextureBaseName == null || TextureBaseName.Length == 0) {
			// For example, a name of "earth" gives "Earth".
			TextureBaseName = Char.ToUpper(name[0]) + name.Substring(1);
		}

		_surfaceTransform = gameObject.transform.Find("Surface");
		// A "Surface" child is required; each planet gets a new material so that its uniforms do
		// not affect other planets using SurfaceShader.
		_surfaceTransform.GetComponent<Renderer>().sharedMaterial = new Material(SurfaceShader);
		
		_surfaceTransformGameObject = _surfaceTransform.gameObject;

		Material surfaceMaterial = _surfaceTransform.GetComponent<Renderer>().sharedMaterial;
		_hasLightPos = surfaceMaterial.HasProperty("_LightPos");
		_hasSunDirection = surfaceMaterial.HasProperty("_SunDirection");

		// Starts at 1 because the main texture slot is always assumed to exist.
		for (int i = 1; i < TEXTURE_COUNT; ++i) {
			_hasTexture[i] = surfaceMaterial.HasProperty("_" + _textureString[i] + "Tex");
		}
		if (_hasTexture[(int)SurfaceTexture.CLOUDS])
			surfaceMaterial.SetColor("_CloudsCol", CloudsColor);
	
		_atmosphereTransform = gameObject.transform.Find("Atmosphere");
		if (_atmosphereTransform != null) {
			_atmosphereTransform.GetComponent<Renderer>().material.color = AtmosphereColor;
		}

		_glow1Transform = gameObject.transform.Find("Glow1");
		_glow2Transform = gameObject.transform.Find("Glow2");
		if (_glow1Transform) {
			// Swapping the shader on sharedMaterial affects every renderer that shares that
			// material.
			_glow1Transform.gameObject.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("SunGlow");
		}
		if (_glow2Transform) {
			_glow2Transform.gameObject.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("SunGlow");
		}

		// Level 2 picks 1024; iOS drops to 256 when vertex programs are unavailable, and other
		// platforms get 2048.
		int texturesQualityLevel = 2; // high
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if (!FeaturesAvailability.SupportVertexProgram) {
				texturesQualityLevel = 0; // super low
			}
		} else {
			texturesQualityLevel = 3; // super high
		}

		Texture2D texture;
		for (int i = 0; i != TEXTURE_COUNT; ++i) {
			if (_hasTexture[i] == false)
				continue;

			// GetTextureName may hand back a texture through the out parameter; otherwise the
			// returned name is loaded synchronously at the desired size.
			var textureName = PlanetUtils.GetTextureName(TextureBaseName, _textureString[i], 0,  out texture);
			var shaderParameterName = "_" + _textureString[i] + "Tex";
			
			if (texture != null) {
				surfaceMaterial.SetTexture(shaderParameterName, texture);
			}
			else if (textureName != null) {
				surfaceMaterial.SetTexture(shaderParameterName, Evrerel.TextureManager.Instance.LoadTextureSynch(textureName,
				                                                                                              TextureDesiredSizes[texturesQualityLevel], true));
			}
				
			texture = null;
		}

		surfaceMaterial.color = PlanetColor;

		// set planet back color (facing to atmosphere color)
		Color backColor = Color.white;
		// White PlanetColor gives a back color of (0.9, 0.7, 0.7).
		backColor.r = Mathf.Clamp01(PlanetColor.r - 0.1f);
		backColor.g = Mathf.Clamp01(PlanetColor.g - 0.3f);
		backColor.b = Mathf.Clamp01(PlanetColor.b - 0.3f);
		surfaceMaterial.SetColor("_BackColor", backColor);

		if (HasProtos) {
			protoStorage = ProtoStorage.FindOrCreateStorage();
			// create children objects
			GameObject protos = new GameObject();
			protos.name = "Protuberances";
			// Parented under Surface so that the protuberances turn with the surface.
			protos.transform.parent = _surfaceTransform.transform;
			protos.layer = _surfaceTransform.gameObject.layer;
			protosTransform = protos.transform;
			protosTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			protosTransform.localPosition = Vector3.zero;
		}
	}

	void OnDestroy()
	{
		// Guards the case where Start never found the surface.
		if (_surfaceTransform == null)
			return;
		Material surfaceMaterial = _surfaceTransform.GetComponent<Renderer>().sharedMaterial;

		// Texture slots are cleared before the material is destroyed, including the main slot.
		for (int i = 0; i != TEXTURE_COUNT; ++i) {
			if (_hasTexture[i]) {
				surfaceMaterial.SetTexture("_" + _textureString[i] + "Tex", null);
			}
		}
		// The material was made for this planet in Start.
		Destroy(surfaceMaterial);
	}

	~PlanetFake()
	{
	}

	// changeMesh might call GC!!!
	public void UpdateMesh(float planetScreenSize)
	{
		// The last i-1 with p below Planet.LOD[i] wins, and the top index is the default; with
		// thresholds {0, 0.1, 0.5} and p = 0.3, i = 2 matches and lodIndex is 1, while p ≥ 0.5
		// gives 2.
		int lodIndex = Planet.LOD.Length - 1;
		for (int i = 1; i <= Planet.LOD.Length - 1; ++i) {
			if (planetScreenSize < Planet.LOD[i]) {
				lodIndex = i - 1;
				break;
			}
		}
		if (_currentLodIndex != lodIndex) {
			// The clamp keeps the index valid when MeshLods has fewer entries than Planet.LOD.
			_currentLodIndex = Mathf.Clamp(lodIndex, 0, MeshLods.Length - 1);
		}

		// The mesh is reassigned on every call, even when the LOD has not changed.
		_surfaceTransform.gameObject.GetComponent<MeshFilter>().sharedMesh = MeshLods[_currentLodIndex];
		if (!_surfaceTransformGameObject.activeSelf)
			_surfaceTransformGameObject.SetActive(true);
	}

	public void CreateAtmosphere()
	{
		// Loads the "RealAtmosphere" prefab from Resources; its children must carry
		// AtmosphereFromSpace and GroundFromSpace, or the next lines throw.
		raGroup = Instantiate(Resources.Load("RealAtmosphere", typeof(GameObject))) as GameObject;
		raGroup.transform.parent = transform;
		raGroup.transform.localPosition = Vector3.zero;
		atmosphereFromSpace = raGroup.transform.GetComponentInChildren<AtmosphereFromSpace>();
		groundFromSpace = raGroup.transform.GetComponentInChildren<GroundFromSpace>();
		atmosphereFromSpace.mainCamera = MainCamera.transform;
		groundFromSpace.mainCamera = MainCamera.transform;
	}

	public void Update()
	{
		elapsedTime += Time.deltaTime;

		Vector3 cameraPosition = MainCamera.transform.position;
		Vector3 positionObject = gameObject.transform.position;
		float cameraDistance = Vector3.Distance(positionObject, cameraPosition);
		// This "radius" is the Surface child's local X scale; multiplying it by the planet's lossy
		// X scale gives the world diameter.
		float radius = _surfaceTransform.localScale.x;
		float diameter = radius * gameObject.transform.lossyScale.x;
		// Apparent size relative to the view height; for example, diameter 2 at distance 10 with
		// inverseCameraTangent 1.732 gives p ≈ 0.35.
		float p = inverseCameraTangent * diameter / cameraDistance;

		// choose and set lod
		UpdateMesh(p);

		// set horizontal light direction
		if (_hasLightPos) {
			// Direction to the sun in surface local space, so it follows the surface's rotation; w
			// is 1.
			Vector3 sunPosition = _surfaceTransform.InverseTransformDirection((Sun.position - _surfaceTransform.position).normalized);
			Vector4 lightPos = new Vector4(sunPosition.x, sunPosition.y, sunPosition.z, 1.0f);
			if (_hasLightPos) {
				_surfaceTransformGameObject.GetComponent<Renderer>().sharedMaterial.SetVector("_LightPos", lightPos);
			}
		}

		// set light direction
		if (_hasSunDirection) {
			Vector3 sunDirection = _surfaceTransform.InverseTransformPoint(Sun.position).normalized;
			// Maps each component from [-1, 1] into [0, 1], with X and Y flipped; a sun along
			// local +Z gives (0.5, 0.5, 1.0).
			Color sunColor = new Color(0.5f - 0.5f * sunDirection.x, 0.5f - 0.5f * sunDirection.y, 0.5f + 0.5f * sunDirection.z);
			_surfaceTransform.GetComponent<Renderer>().sharedMaterial.SetColor("_SunDirection", sunColor);
		}
			
		if (RotateSpeed != 0)
			_surfaceTransform.localRotation = Quaternion.AngleAxis((float)MathEx.Remainder(RotateSpeed * elapsedTime, 360.0), Vector3.up);
		if (_hasTexture[(int)SurfaceTexture.CLOUDS]) {
			float cloudsTextureOffsetX = CloudsRotateSpeed * elapsedTime;
			// Keeps the fractional part only, so 3.7 becomes 0.7.
			cloudsTextureOffsetX = cloudsTextureOffsetX - Mathf.Floor(cloudsTextureOffsetX);
			_surfaceTransform.GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_CloudsTex", new Vector2(cloudsTextureOffsetX, 0.0f));
		}
	
		// The atmosphere and the glows are left unplaced while the camera is within radius of the
		// planet's centre.
		if (_atmosphereTransform != null && cameraDistance > 0 && cameraDistance > radius) {
			PlaceObjectBeforeCamByTangent(diameter, diameter * 0.2f, cameraPosition, cameraDistance, _atmosphereTransform);
			
			// The offset keeps the scaled texture centred on v = 0.5; a scale of 2 gives an offset
			// of -0.5.
			float textureScaleY = AtmosphereFactor * p;
			_atmosphereTransform.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1.0f, textureScaleY);
			_atmosphereTransform.GetComponent<Renderer>().material.mainTextureOffset = new Vector3(1.0f, 0.5f - 0.5f * textureScaleY);
		}

		// The atmosphere prefab is rescaled to the surface radius every frame.
		if (raGroup != null)
			raGroup.transform.localScale = Vector3.one * radius;

		// place glow
		if (_glow1Transform != null && cameraDistance > 0 && cameraDistance > radius) {
			const float relativeInnerRadius = 0.925f;
			const float relativeOuterRadius = 0.92f;
			PlaceObjectBeforeCam(radius * relativeInnerRadius, radius * 0.4f, cameraPosition, cameraDistance, _glow1Transform);
			if (_glow2Transform) {
				PlaceObjectBeforeCam(radius * relativeOuterRadius, radius * 0.4f, cameraPosition, cameraDistance, _glow2Transform);

				// The sine makes Glow2's extra turn swing back and forth, at most 0.72° per frame.
				float rotateSpeed = Mathf.Sin(elapsedTime) * 0.002f;
				_glow2Transform.rotation *= Quaternion.AngleAxis(360.0f * rotateSpeed, Vector3.up);
			}

			// Base alpha runs from 0.5 to 1 with p; the PingPong adds 0 to 0.2 with a 1.2 s
			// period.
			float _glowIntensity = Mathf.Clamp(p, 0.5f, 1.0f);
			Color tempColor = PlanetColor * 0.9f;
			tempColor.a = _glowIntensity + Mathf.PingPong(elapsedTime / 3.0f, 0.2f);
			_glow1Transform.gameObject.GetComponent<Renderer>().sharedMaterial.color = tempColor;
			if (_glow2Transform) {
				tempColor.a = _glowIntensity + 0.2f;
				_glow2Transform.gameObject.GetComponent<Renderer>().sharedMaterial.color = tempColor;
			}
		}

		// active protos
		if (HasProtos && protoStorage) {
			timeProto += Time.deltaTime;
			if (timeProto > timeProtoLimit) {
				// Next(1, 3) yields 1 or 2 protuberances.
				int count = SolarSystem.rnd.Next(1, 3);
				for (int i = 0; i < count; ++i) {
					Color protosColor = 0.9f * AtmosphereColor + 0.1f * AtmosphereColor;
					protoStorage.ActivateProto(protosColor, protosTransform.transform);
				}
				timeProto = 0.0f;
				timeProtoLimit = (float)SolarSystem.rnd.NextDouble() * 0.55f + 0.45f;
			}
		}
	}

	/// <summary>
	/// Sizes a disc to the sphere's silhouette: x = r²/d is the distance from the centre to the
	/// plane of the tangent circle, radius2d is that circle's radius, and the disc is moved shift
	/// further toward the camera and scaled by similar triangles; for r = 1 and d = 4, x = 0.25,
	/// radius2d ≈ 0.968 and a = 3.75.
	/// </summary>
	private void PlaceObjectBeforeCam(float radius, float shift, Vector3 cameraPosition, float cameraDistance, Transform transformObject)
	{
		if (cameraDistance <= 0.0f)
			return;

		Vector3 positionObject = gameObject.transform.position;
		// place object before camera
		float radius2 = radius * radius;
		float x = radius2 / cameraDistance;
		float radius2d = Mathf.Sqrt(radius2 - x * x);
		float a = cameraDistance - x;
		float innerRadius2 = radius2d * (a - shift) / a;
		Vector3 shiftVector = (cameraPosition - positionObject).normalized * (x + shift);

		// The value is NaN when the radius exceeds the camera distance, because the square root is
		// negative; the object is then left where it was.
		if (float.IsNaN(innerRadius2)) {
			Debug.LogError("PlaceObjectBeforeCam error (" + this.name + ")");
			return;
		}
		transformObject.localScale = new Vector3(innerRadius2, innerRadius2, innerRadius2);
		transformObject.position = positionObject + shiftVector;
		// LookRotation points along the line from the camera to the planet, and the extra 90°
		// about X turns the sprite plane to face along it.
		transformObject.rotation = (Quaternion.LookRotation(-shiftVector)) * Quaternion.AngleAxis(90.0f, Vector3.right); // fix for sprite                                                                                                       
	}

	/// <summary>
	/// Update passes the diameter as the radius; the object is placed on the line from the camera
	/// to the planet, at the given radius from the planet's centre, and sized from the spread
	/// between the two tangent points.
	/// </summary>
	private void PlaceObjectBeforeCamByTangent(float radius, float shift, Vector3 cameraPosition, float cameraDistance, Transform transformObject)
	{
		// transform Camera position into fake space
		Vector3 cameraPositionFake = MainCamera.transform.position;
		Vector3 positionObject = transform.position;

		// findInscription circle position
		Vector3[] tangentPoints = MathEx.CircleTangent(MainCamera.transform.position, transform.position, radius, radius * radius);

		// find radius of object, which fit the circle
		// shift vector
		Vector3 cameraCircleSpaceShift = (positionObject - cameraPositionFake) * (cameraDistance - radius) / cameraDistance;

		// find vector to object edge
		Vector3 a = transform.position + tangentPoints[0] - MainCamera.transform.position;
		Vector3 b = transform.position + tangentPoints[1] - MainCamera.transform.position;
		Vector3 center = (a + b) * 0.5f;

		// scale by (camera - tangentpoints distance / object size (?)
		float scale = cameraCircleSpaceShift.magnitude / center.magnitude;
		float _objectRadius = Vector3.Distance(a, b) * 0.5f * scale;
		// Division by the planet's lossy scale turns the size into a local scale; a zero scale
		// gives a radius of 0.
		if (transform.lossyScale.x != 0)
			_objectRadius = _objectRadius / transform.lossyScale.x;
		else
			_objectRadius = 0.0f;

		if (float.IsNaN(_objectRadius)) {
			Debug.LogError("PlaceObjectBeforeCamByTangent error (" + this.name + ")");
			return;
		}
		transformObject.position = MainCamera.transform.position + cameraCircleSpaceShift;
		transformObject.rotation = Quaternion.LookRotation(positionObject - cameraPositionFake) * Quaternion.AngleAxis(90.0f, Vector3.right); // fix for sprite                                                                                                       
		transformObject.localScale = new Vector3(_objectRadius, _objectRadius, _objectRadius);
	}
}
