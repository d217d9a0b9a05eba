/*
 * Runs the startup loading sequence and reports its progress. Awake starts services, creates the
 * loading camera and sets screen rotation. Start registers the static instance and counts the
 * first step. Update, once the license and permission flags are true, counts a second step and
 * loads the main scene additively. Each Step call sets progress to currentStep / stepsCount, and
 * at the last step it hides the camera and destroys this component.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Evrerel.Service;
using Solar_Walk;
using Google.MiniJSON;
using ExternalPropertyAttributes;
using UnityEngine.SceneManagement;
using UnityEngine;
using Evrerel;
using UnityEngine.Video;
using SSystem;

public class RunApplication : MonoBehaviour
{
    private static RunApplication instance = null;

    private int currentStep;
    private LoadingCamera camera;
    private bool loading;
    private bool licenseReady;
    /// <summary>
    /// Denominator for progress; for example, after Start and Update have each stepped, progress is
    /// 2 / 5 = 0.4, and AddStepsCount raises the total.
    /// </summary>
    private int stepsCount = 5;
	private bool permissionsReady = true;

	private void Awake()
	{
        Singleton<Dispatcher>.Instance.Ensure();
        Singleton<RemoteConfig>.Instance.Init();
		CheckLicense();

        Object prefab = Resources.Load("LoadingCamera");
        if(prefab == null)
        {
            Debug.LogError("LoadingCamera prefab is null");
            DirectoryInfo di = new DirectoryInfo(Application.dataPath);
            if(di.Exists)
            {
                var files = di.GetFiles();
                foreach(var file in files)
                    Debug.LogError("file : " + file.FullName);
                var dirs = di.GetDirectories();
                foreach(var dir in dirs)
                    Debug.LogError("subdir : " + dir.FullName);
            }

        }
        else
        {
            GameObject cameraObject = (GameObject)Instantiate(prefab);
            cameraObject.name = "LoadingCamera";
            cameraObject.transform.parent = null;
            // The camera is named so that Step can find it later by the root path
            // "/LoadingCamera".
            camera = cameraObject.GetComponent<LoadingCamera>();
        }
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        
        if (Utils.autorotateActive)
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        else
        {
            Screen.orientation = Screen.orientation;
        }
        GoogleMobileAds.Api.Mediation.AppLovin.AppLovin.Initialize();
    }

    private void CheckLicense()
    {
        licenseReady = true;
	}

	public static bool IsActive()
    {
        return instance != null;
    }

    public void AddStepsCount(int count)
    {
        stepsCount += count;
    }

    public static void Step()
    {
        // Steps taken before Start sets the instance, or after loading has finished, are ignored.
        if (instance == null)
        {
            return;
        }

        ++instance.currentStep;
        ExternalFunctions.SetProgress((float)instance.currentStep / instance.stepsCount);
        if (instance.currentStep >= instance.stepsCount)
        {
            GameObject cameraObject = GameObject.Find("/LoadingCamera");

            if(cameraObject != null)
                cameraObject.SetActive(false);
            Debug.Log("Deactivate loading camera: " + Time.realtimeSinceStartup);
            ExternalFunctions.SetProgress(1);
            // Clearing the instance makes any later Step call return early.
            DestroyImmediate(instance);
            instance = null;
        }
    }

    private IEnumerator Start()
    {
        Debug.Log("RunApplication Start");
        // The instance is set here rather than in Awake, so it exists only from Start onward.
        instance = this;
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Application.targetFrameRate = 60;
        Step();
        yield break;
    }

    private IEnumerator LoadLevel()
    {
        // Additive mode keeps this scene loaded alongside the new one.
        AsyncOperation result = SceneManager.LoadSceneAsync("Solar Walk", LoadSceneMode.Additive);
        while (!result.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
    }

	private void Update()
	{
        if (loading == false && permissionsReady && licenseReady)
        {
            // Setting the flag first ensures that the step and the scene load happen only once.
            loading = true;
            Step();
            StartCoroutine(LoadLevel());
        }
    }
}
