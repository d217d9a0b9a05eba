// Stand-in for the iTween plug-in: only the camera fade the code uses, driven frame by frame.
using System.Collections;
using UnityEngine;

/// <summary>
/// CameraFadeAdd makes a full-screen GUITexture object; CameraFadeTo puts an iTween on it that
/// moves the texture's alpha to "amount" over "time" seconds and then sends "oncomplete" to
/// "oncompletetarget" (or to the fade object).
/// </summary>
public class iTween : MonoBehaviour
{
	private static GameObject cameraFade;

	private GUITexture fadeTexture;
	private float from;
	private float to;
	private float duration;
	private float elapsed;
	private string easeType;
	private string onComplete;
	private GameObject onCompleteTarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static GameObject CameraFadeAdd()
	{
		return CameraFadeAdd(null);
	}

	/// <summary>Returns null when a fade object already exists.</summary>
	public static GameObject CameraFadeAdd(Texture2D texture)
	{
		if (cameraFade)
		{
			return null;
		}
		cameraFade = new GameObject("iTween Camera Fade");
		cameraFade.transform.position = new Vector3(0.5f, 0.5f, 999999);
		GUITexture guiTexture = cameraFade.AddComponent<GUITexture>();
		if (texture != null)
		{
			guiTexture.texture = texture;
		}
		guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0);
		Debug.Log("iTween: camera fade added");
		return cameraFade;
	}

	public static void CameraFadeTo(Hashtable args)
	{
		if (!cameraFade)
		{
			Debug.LogError("iTween Error: You must first add a camera fade object with CameraFadeAdd() before attempting to use camera fading.");
			return;
		}
		iTween tween = cameraFade.AddComponent<iTween>();
		tween.fadeTexture = cameraFade.GetComponent<GUITexture>();
		tween.from = tween.fadeTexture.color.a;
		tween.to = args.ContainsKey("amount") ? System.Convert.ToSingle(args["amount"]) : 0f;
		tween.duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.easeType = args["easetype"] as string;
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = (args["oncompletetarget"] as GameObject) ?? cameraFade;
		Debug.Log("iTween: camera fade from alpha " + tween.from + " to " + tween.to + " in " + tween.duration + " s");
	}

	public static void CameraFadeDestroy()
	{
		if (cameraFade)
		{
			Debug.Log("iTween: camera fade destroyed");
			Destroy(cameraFade);
		}
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
		Color c = fadeTexture.color;
		c.a = Mathf.Lerp(from, to, Ease(t));
		fadeTexture.color = c;
		if (t < 1f)
		{
			return;
		}
		Destroy(this);
		if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget)
		{
			Debug.Log("iTween: camera fade done, sending " + onComplete + " to " + onCompleteTarget.name);
			onCompleteTarget.SendMessage(onComplete);
		}
	}

	private float Ease(float t)
	{
		if (easeType == "easeInOutCubic")
		{
			return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
		}
		return t;
	}
}
