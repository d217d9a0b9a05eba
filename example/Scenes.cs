// The scenes, built in code as the engine would load them from the project's scene files.
using Evrerel.Interface;
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		/// <summary>The loader scene: one root object with RunApplication.</summary>
		public static void BuildLoader()
		{
			// The loader object is not made through Make, so it stays active and RunApplication
			// wakes as soon as it is added.
			new GameObject("RunApplication").AddComponent<RunApplication>();
		}

		/// <summary>
		/// The main scene: the named objects, their components and the inspector wiring. Objects are
		/// made inactive, wired, then woken in the scene's order (cameras before CameraManager before
		/// SolarSystem before the interface).
		/// </summary>
		public static void BuildMain()
		{
			// Layer numbers come from the project's layer names, and each culling mask below is
			// built by shifting 1 by them.
			int interfaceLayer = LayerMask.NameToLayer("Interface");
			int hudLayer = LayerMask.NameToLayer("Hud");

			GameObject animatorObject = Make("SolarAnimator", null);
			animatorObject.AddComponent<Animation>();
			SolarAnimator solarAnimator = animatorObject.AddComponent<SolarAnimator>();
			Make("planets", animatorObject.transform);
			GameObject mainCamera = Make("MainCamera", animatorObject.transform);
			// The main camera draws every layer except Interface and Hud; with Interface at 5 and
			// Hud at 8, the mask is ~(32 | 256), which is all bits but those two.
			AddCamera(mainCamera, 0, ~((1 << interfaceLayer) | (1 << hudLayer)), false);
			mainCamera.AddComponent<GLLineRenderer>().material = new Material(Shader.Find("GLLines"));
			mainCamera.AddComponent<SunSurfaceEffect>();

			// Depth sets the draw order, lowest first: sky -3, stars -2, main 0, star labels 1,
			// hud 2, interface 3.
			AddCamera(Make("SkyCamera", null), -3, 0, false);
			AddCamera(Make("StarCamera", null), -2, 0, false);
			AddCamera(Make("StarLabelCamera", null), 1, 0, false);
			GameObject hudCamera = Make("HudCamera", null);
			// AddCamera returns the camera, so CameraSizeChanged goes on the same object as the
			// orthographic hud camera.
			AddCamera(hudCamera, 2, 1 << hudLayer, true).gameObject.AddComponent<CameraSizeChanged>();
			GameObject interfaceCamera = Make("InterfaceCamera", null);
			AddCamera(interfaceCamera, 3, 1 << interfaceLayer, true).gameObject.AddComponent<CameraSizeChanged>();
			Make("SunLight", null).AddComponent<Light>();
			Make("hud", null).layer = hudLayer;
			GameObject effects = Make("CamerasEffectsManager", null);
			effects.AddComponent<CamerasEffectsManager>().simpleMat = new Material(Shader.Find("Simple"));

			GameObject panels = Make("PanelManager", null);
			panels.layer = interfaceLayer;
			panels.transform.position = new Vector3(0, 0, 10);
			PanelManager panelManager = panels.AddComponent<PanelManager>();
			AlertManager alertManager = panels.AddComponent<AlertManager>();

			GameObject cameraManagerObject = Make("CameraManager", null);
			CameraManager cameraManager = cameraManagerObject.AddComponent<CameraManager>();

			GameObject solarSystemObject = Make("SolarSystem", null);
			SolarSystem solarSystem = solarSystemObject.AddComponent<SolarSystem>();
			solarSystem.MouseControl = true;
			GameObject glowObject = Make("SunGlowFake", null);
			SunGlowFake sunGlowFake = glowObject.AddComponent<SunGlowFake>();
			// Set finds fields by name, so each name must match a field on the component's type
			// exactly; an unknown name makes GetField return null, and SetValue then throws.
			Set(sunGlowFake, "ss", solarSystem);
			Set(solarSystem, "_solarAnimator", solarAnimator);
			Set(solarSystem, "_solarCameraManager", cameraManager);
			solarSystem.sunGlowFake = sunGlowFake;

			GameObject ui = Make("UI", null);
			ui.layer = interfaceLayer;
			ui.transform.position = new Vector3(0, 0, 10);
			SolarWalkUI solarWalkUI = ui.AddComponent<SolarWalkUI>();
			Control safeZone = Make("SafeZone", ui.transform).AddComponent<SafeZoneControl>();
			safeZone.gameObject.layer = interfaceLayer;
			Set(solarWalkUI, "_safeZoneControl", safeZone);
			Set(solarWalkUI, "panelManager", panelManager);
			Set(solarWalkUI, "alertManager", alertManager);
			TimeManagerBuilder.Build(ui);

			// Objects wake in the order Make created them, so reordering the Make calls changes
			// which components wake first.
			foreach (GameObject o in made)
			{
				o.SetActive(true);
			}
			// The list is static, so clearing it lets a later build start empty.
			made.Clear();
		}

		/// <summary>
		/// Shared by Make and BuildMain, and holds every object made since the last activation.
		/// </summary>
		private static readonly System.Collections.Generic.List<GameObject> made = new System.Collections.Generic.List<GameObject>();

		private static GameObject Make(string name, Transform parent)
		{
			GameObject o = new GameObject(name);
			// The object is inactive before any component is added, so components do not wake
			// until the wiring above them is done.
			o.SetActive(false);
			o.transform.parent = parent;
			made.Add(o);
			return o;
		}

		private static Camera AddCamera(GameObject o, float depth, int cullingMask, bool orthographic)
		{
			Camera camera = o.AddComponent<Camera>();
			camera.depth = depth;
			camera.cullingMask = cullingMask;
			camera.orthographic = orthographic;
			// The field of view is set on orthographic cameras as well, where perspective
			// projection does not use it.
			camera.fieldOfView = 60;
			return camera;
		}

		/// <summary>Sets a [SerializeField] field, as the scene file would.</summary>
		private static void Set(object target, string field, object value)
		{
			// Only public and non-public instance fields visible on the runtime type are found, so
			// a private field declared in a base class is missed.
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
				| System.Reflection.BindingFlags.Public).SetValue(target, value);
		}
	}
}
