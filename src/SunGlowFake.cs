/*
 * Draws a pulsing two-layer glow in front of the sun, or of the selected planet when it is a star,
 * while high-performance stars are off. UpdateObject creates the two glow objects from resources.
 * In anaglyph display mode it adds right-eye copies with their own materials and _L/_R shaders,
 * and it removes them again when leaving that mode. Each Update picks the visible emitter, tints
 * both glows from its TargetColor and places them between the emitter and the active camera or
 * cameras through PlaceObjectBeforeCamera. OnDisable destroys the glow objects, and OnEnable
 * builds them again.
 */
using UnityEngine;
using System;

/// <summary>
/// The glow of stars and sun
/// </summary>
public class SunGlowFake : MonoBehaviour
{
	// Star glow game object
	GameObject glow1Object;

	// Star glow halo game object
	GameObject glow2Object;

	// Right eye star glow game object
	GameObject glow1ObjectR;
	
	// Right eye star glow halo game object
	GameObject glow2ObjectR;

	// Glow shader
	Shader glowShader;

	// Star glow renderer
	Renderer glow1ObjectRenderer;

	// Star halo renderer
	Renderer glow2ObjectRenderer;

	// Right eye star glow renderer
	Renderer glow1ObjectRenderer_R;

	// Right eye star glow halo renderer
	Renderer glow2ObjectRenderer_R;
	
	/// <summary>
	/// Source solar system
	/// </summary>
	[SerializeField]
	SolarSystem ss;

	/// <summary>
	/// Places the object before camera.
	/// </summary>
	/// <param name="objectTransform">Object transform.</param>
	/// <param name="radius">Radius.</param>
	/// <param name="shift">Shift.</param>
	/// <param name="cameraPosition">Camera position.</param>
	/// <param name="cameraDistance">Camera distance.</param>
	/// <param name="targetPosition">Target position.</param>
	void PlaceObjectBeforeCamera( Transform objectTransform, float radius, float shift, Vector3 cameraPosition, float cameraDistance, Vector3 targetPosition )
	{
		// The camera distance is a divisor below, so a zero or negative distance leaves the
		// transform untouched.
		if (cameraDistance <= 0)
			return;

		// Tangent-cone geometry: wp is how far from the sphere's centre the circle of tangent
		// points seen from the camera lies, op is that circle's radius, and dp is the camera's
		// distance to its plane. Example: radius 1 and distance 2 give wp 0.5, op about 0.866 and
		// dp 1.5. A camera inside the sphere makes wp exceed the radius, and the square root then
		// returns NaN.
		float R2 = radius * radius;
		float wp = R2 / cameraDistance;
		float op = Mathf.Sqrt(R2 - wp * wp);
		
		float dp = cameraDistance - wp;
		
		// Similar triangles shrink the circle for a plane moved shift closer to the camera; with
		// shift 0.4 the example gives 0.866 * 1.1 / 1.5, about 0.635.
		float newRadius = op * (dp - shift) / dp;
		
		// The object sits wp + shift from the centre toward the camera, 0.9 in the example.
		Vector3 dir = (cameraPosition - targetPosition).normalized * (wp + shift);
		
		objectTransform.localScale = new Vector3( newRadius, newRadius, newRadius );
		objectTransform.position = targetPosition + dir;
		// The extra 90 degrees about X turns the object's local Y axis to point along -dir, away
		// from the camera.
		objectTransform.rotation = Quaternion.LookRotation(-dir) * Quaternion.AngleAxis(90f, Vector3.right);
	}

	/// <summary>
	/// Called on awake
	/// </summary>
	void Awake()
	{
		// Glow is handled here only when high-performance stars are off; disabling in Awake
		// otherwise keeps Start and Update from running.
		if (FeaturesAvailability.UseHighPerformanceStars)
		{
			enabled = false;
			return;
		}
	}

	/// <summary>
	/// Called on 1th update
	/// </summary>
	void Start()
	{
		Debug.Log ("SunGlowFake start");
		
		// Start builds the glow objects even while ss is unset, because UpdateObject creates them
		// before its ss check.
		UpdateObject();
		
		Debug.Log ("SunGlowFake started");
	}

	void OnEnable()
	{
		// OnEnable runs before Start; UpdateObject's null checks make the second call from Start
		// create nothing new.
		if( ss != null )
		{
			UpdateObject();
		}
	}

	void OnDisable()
	{
		if( glow1Object != null )
		{
			glow1Object.SetActive( false );
			Destroy( glow1Object );
			glow1Object = null;
		}

		if( glow2Object != null )
		{
			glow2Object.SetActive( false );
			Destroy( glow2Object );
			glow1Object = null;
		}

		if( glow1ObjectR != null )
		{
			glow1ObjectR.SetActive( false );
			// The right-eye materials were made with new Material, so they are destroyed along
			// with their objects; the originals' shared materials are left alone.
			Destroy( glow1ObjectR.GetComponent<Renderer>().sharedMaterial );
			Destroy( glow1ObjectR );
			glow1ObjectR = null;
		}
		
		if( glow2ObjectR != null )
		{
			glow2ObjectR.SetActive( false );
			Destroy( glow2ObjectR.GetComponent<Renderer>().sharedMaterial );
			Destroy( glow2ObjectR );
			glow1ObjectR = null;
		}
	}

	/// <summary>
	/// Update glow for sun or star
	/// </summary>
	public void UpdateObject()
	{
		// Both glow prefabs are loaded together, so a null glow1Object stands for neither
		// existing.
		if( glow1Object == null )
		{
			glow1Object = Instantiate( Resources.Load( "_FakeGlow/FakeGlow1" ) ) as GameObject;
			glow2Object = Instantiate( Resources.Load( "_FakeGlow/FakeGlow2" ) ) as GameObject;

			glow1ObjectRenderer = glow1Object.GetComponent<Renderer>();
			glow2ObjectRenderer = glow2Object.GetComponent<Renderer>();

			// Setting the shader on sharedMaterial changes the material that the instances share,
			// not a per-object copy.
			glow1Object.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find( "SunGlow" );
			glow2Object.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find( "SunGlow" );
		}
		
		if (null == ss)
			return;

		// Display mode decides whether right-eye copies should exist; each branch returns early
		// when they already match the mode.
		if( Evrerel.SolarWalk.States.displayMode == Evrerel.SolarWalk.States.DisplayMode.Anaglyph )
		{
			// Check if already initialized
			if( glow1ObjectR != null )
				return;

			// The current shader is remembered so the plain branch can restore it; that branch
			// only runs after this one has created the copies.
			glowShader = glow1ObjectRenderer.sharedMaterial.shader;

			// Instantiate off the old objects to get most of their properties, then outright edit them
			glow1ObjectR = Instantiate( glow1Object ) as GameObject;
			glow2ObjectR = Instantiate( glow2Object ) as GameObject;
			
			glow1ObjectRenderer_R = glow1ObjectR.GetComponent<Renderer>();
			glow2ObjectRenderer_R = glow2ObjectR.GetComponent<Renderer>();
			
			// copy materials
			glow1ObjectRenderer_R.sharedMaterial = new Material( glow1ObjectRenderer.sharedMaterial );
			// Fresh materials let the right-eye shader differ from the left one without touching
			// the shared material.
			glow2ObjectRenderer_R.sharedMaterial = new Material( glow2ObjectRenderer.sharedMaterial );
			
			// Copy active state from original objects
			glow1ObjectR.SetActive( glow1Object.activeSelf );
			glow2ObjectR.SetActive( glow1Object.activeSelf );			

			// Set shader
			glow1ObjectRenderer.sharedMaterial.shader = Shader.Find( glowShader.name + "_L" );
			// Shaders named after the base shader with _L and _R suffixes must exist, or
			// Shader.Find returns null.
			glow2ObjectRenderer.sharedMaterial.shader = Shader.Find( glowShader.name + "_L" );
			
			glow1ObjectRenderer_R.sharedMaterial.shader = Shader.Find( glowShader.name + "_R" );
			glow2ObjectRenderer_R.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find( glowShader.name + "_R" );
			
			// Left-eye objects go to layer 20 and right-eye copies to layer 21; the plain branch
			// moves the originals back to layer 0.
			glow1Object.layer = 20;
			glow2Object.layer = 20;
			glow1ObjectR.layer = 21;
			glow2ObjectR.layer = 21;
			
			glow1ObjectR.transform.position = glow1Object.transform.position;
			glow1ObjectR.transform.rotation = glow1Object.transform.rotation;
			
			glow2ObjectR.transform.position = glow2Object.transform.position;
			glow2ObjectR.transform.rotation = glow2Object.transform.rotation;
		}
		else
		{
			// Check if already uninitialized
			if( glow1ObjectR == null )
				return;

			// Destroy right eye glow objects.
			glow1ObjectR.SetActive( false );
			glow2ObjectR.SetActive( false );
			
			// The copied right-eye materials go with their objects.
			Destroy( glow1ObjectRenderer_R.sharedMaterial );
			Destroy( glow2ObjectRenderer_R.sharedMaterial );
			glow1ObjectRenderer_R = null;
			glow2ObjectRenderer_R = null;
			
			Destroy( glow1ObjectR );
			glow1ObjectR = null;
			
			Destroy( glow2ObjectR );
			glow1ObjectR = null;

			// Restores the shader captured before the switch to the _L variant.
			glow1ObjectRenderer.sharedMaterial.shader = glowShader;
			glow2ObjectRenderer.sharedMaterial.shader = glowShader;
			
			glow1Object.layer = 0;
			glow2Object.layer = 0;
		}
	}

	/// <summary>
	/// Called on frame update
	/// </summary>
	void Update()
	{
		// Renderer.isVisible is true when any camera sees the surface; a selected planet counts
		// only if it is a star.
		bool sunVisible = ss.sun.SurfaceTransform.GetComponent<Renderer>().isVisible;
		bool starVisible = ss.SelectedPlanet.IsStar && ss.SelectedPlanet.SurfaceTransform.gameObject.GetComponent<Renderer>().isVisible;
		
		if (!sunVisible && !starVisible)
		{
			// Glows are toggled only when their active state has to change, and glow1Object tracks
			// that state.
			if( glow1Object.activeSelf )
			{
				glow1Object.SetActive(false);
				glow2Object.SetActive(false);

				if( glow1ObjectR )
				{
					glow1ObjectR.SetActive(false);
					glow2ObjectR.SetActive(false);
				}
			}
			
			return;
		}
		
		if(glow1Object.activeSelf == false)
		{
			glow1Object.SetActive(true);
			glow2Object.SetActive(true);

			if( glow1ObjectR )
			{
				glow1ObjectR.SetActive(true);
				glow2ObjectR.SetActive(true);
			}
		}

		// The sun takes precedence when both are visible.
		Planet starplanet = sunVisible ? ss.sun : ss.SelectedPlanet;
		
		Vector3 ss_position = starplanet.LastPosition;
		float ss_radius = starplanet.Radius;
		
		Transform glow1Transform = glow1Object.transform;
		Transform glow2Transform = glow2Object.transform;
		
		Material glow1Material = glow1ObjectRenderer.sharedMaterial;
		Material glow2Material = glow2ObjectRenderer.sharedMaterial;
		
		// cyc swings between -0.002 and 0.002, so the halo below wobbles by at most 0.72 degrees.
		float cyc = Mathf.Sin(Time.time) * 0.002f;

		// Screen size clamped to 0..0.8 drives both alphas.
		float tscreensize = Mathf.Clamp(starplanet.PlanetScreenSize, 0f, 0.8f);

		Color color1 = starplanet.TargetColor * 0.9f;
		// Alpha pulses between tscreensize and tscreensize + 0.2 over a 1.2-second cycle; at the
		// 0.8 limit it reaches 1.0.
		color1.a = tscreensize + Mathf.PingPong(Time.time / 3f, 0.2f);
		glow1Material.color = color1;
		
		Color color2 = starplanet.TargetColor * 0.9f;
		// The halo keeps a steady alpha 0.2 above the screen size.
		color2.a = tscreensize + 0.2f;
		glow2Material.color = color2;

		// Right-eye copies exist only in anaglyph mode, so their presence selects placement
		// against the two anaglyph cameras.
		if( glow1ObjectR != null )
		{
			// left eye

			Vector3 l_cameraPosition = ss.SolarCameraManager.LeftAnaglyphMainCamera.transform.position;
			float l_dist = (l_cameraPosition - ss_position).magnitude;
			
			PlaceObjectBeforeCamera(glow1Transform, ss_radius * 0.915f, ss_radius * 0.4f, l_cameraPosition, l_dist, ss_position);
			PlaceObjectBeforeCamera(glow2Transform, ss_radius * 0.910f, ss_radius * 0.4f, l_cameraPosition, l_dist, ss_position);
			
			// This replaces the rotation PlaceObjectBeforeCamera set, so the glow's roll follows
			// the camera's up vector; the halo adds the cyc wobble about its own Y axis.
			glow1Transform.rotation = Quaternion.LookRotation(ss_position - l_cameraPosition, ss.SolarCameraManager.LeftAnaglyphMainCamera.transform.up) * Quaternion.AngleAxis(90f, Vector3.right);
			glow2Transform.rotation = glow1Transform.rotation * Quaternion.AngleAxis(360f * cyc, Vector3.up);

			// right eye

			Vector3 r_cameraPosition = ss.SolarCameraManager.RightAnaglyphMainCamera.transform.position;
			float r_dist = (r_cameraPosition - ss_position).magnitude;
			
			PlaceObjectBeforeCamera(glow1ObjectR.transform, ss_radius * 0.915f, ss_radius * 0.4f, r_cameraPosition, r_dist, ss_position);
			PlaceObjectBeforeCamera(glow2ObjectR.transform, ss_radius * 0.910f, ss_radius * 0.4f, r_cameraPosition, r_dist, ss_position);
			
			glow1ObjectR.transform.rotation = Quaternion.LookRotation(ss_position - r_cameraPosition, ss.SolarCameraManager.RightAnaglyphMainCamera.transform.up) * Quaternion.AngleAxis(90f, Vector3.right);
			glow2ObjectR.transform.rotation = glow1ObjectR.transform.rotation * Quaternion.AngleAxis(360f * cyc, Vector3.up);

			// Positions are then copied from the left-eye objects, so only scale and rotation stay
			// per eye.
			glow1ObjectR.transform.position = glow1Transform.position;
			glow2ObjectR.transform.position = glow2Transform.position;

			// The right-eye materials are separate copies, so the colours set above are copied
			// across every frame.
			glow1ObjectRenderer_R.sharedMaterial.color = glow1Material.color;
			glow2ObjectRenderer_R.sharedMaterial.color = glow2Material.color;

			return;
		}

		// Outside anaglyph mode, one placement against the main camera serves both glows.
		Vector3 cameraPosition = ss.SolarCameraManager.MainCameraTransform.position;
		float dist = (cameraPosition - ss_position).magnitude;
		
		PlaceObjectBeforeCamera(glow1Transform, ss_radius * 0.915f, ss_radius * 0.4f, cameraPosition, dist, ss_position);
		PlaceObjectBeforeCamera(glow2Transform, ss_radius * 0.910f, ss_radius * 0.4f, cameraPosition, dist, ss_position);
		
		glow1Transform.rotation = Quaternion.LookRotation(ss_position - cameraPosition, ss.SolarCameraManager.MainCamera.transform.up) * Quaternion.AngleAxis(90, Vector3.right);
		glow2Transform.rotation = glow1Transform.rotation * Quaternion.AngleAxis(360f * cyc, Vector3.up);
	}

	/// <summary>
	/// Called on destroy 
	/// </summary>
	public void OnDestroy()
	{
		// Drops the reference to the solar system.
		ss = null;
	}
	
	~SunGlowFake()
	{
	}
}
