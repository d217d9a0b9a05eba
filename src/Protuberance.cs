/*
 * Animates one pooled solar prominence sprite over a short random lifetime. Activate picks static
 * or spinning behaviour and swaps the shared material if needed. It then places the object at a
 * random point on a sphere of radius 0.95 in the parent's space, with its local up along the
 * outward direction plus a random twist. Each Update ages the sprite, then rotates, scales and
 * fades it, and switches shaders and a second sprite when the anaglyph display mode changes. Once
 * life passes lifeTime, the object deactivates and goes back under protoStorage.
 */
using UnityEngine;
using System;
using Evrerel.MathLib;

public class Protuberance : MonoBehaviour {

	public float lifeTime;
	public float targetScale;
	public float life;
	public float currentScale;
	public Color clr;
	bool _anaglyphModeOn;

	
	public Quaternion q;
	public float angleStart;
	public float angleSpeed;
	
	public ConstSprite spMain;
	public ConstSprite spAnaglyph;
	public Renderer spMainRenderer;
	public Renderer spAnaglyphRenderer;    
	
	public ProtoStorage protoStorage;

    /// <summary>
    /// Shared by every instance; the first Start to run loads both, and Activate compares renderer
    /// materials against them.
    /// </summary>
    static Material spinningMaterial, staticMaterial;  
		
	public void Activate(Color color, Transform parent) {
				
		this.angleStart = SolarSystem.rnd.RandomNumber(0f, 360f);
		angleSpeed = SolarSystem.rnd.RandomNumber(0f, 1f);		
		// About 40% of activations are static prominences, which use staticMaterial and only grow
		// and fade; the rest spin and use spinningMaterial.
		if (angleSpeed <= 0.4f) {
		    angleSpeed = 0f;
            // Renderer.material returns a per-renderer copy whose name begins with the shared
            // material's name, so a prefix test shows which kind is current; only on a mismatch
            // are both copies destroyed and replaced.
            if (!spMainRenderer.material.name.StartsWith(staticMaterial.name))
            {
                DestroyImmediate(spMainRenderer.material);
                DestroyImmediate(spAnaglyphRenderer.material);
                spMainRenderer.material = staticMaterial;
                spAnaglyphRenderer.material = staticMaterial;
            }

		    targetScale = SolarSystem.rnd.RandomNumber(0.001f, 0.003f);
		}
		else {
            if (!spMainRenderer.material.name.StartsWith(spinningMaterial.name))
            {
                DestroyImmediate(spMainRenderer.material);
                DestroyImmediate(spAnaglyphRenderer.material);
                spMainRenderer.material = spinningMaterial;
                spAnaglyphRenderer.material = spinningMaterial;
		    }
			// Raw values in (0.4, 1] map to 100..106; for example, 0.7 gives 103, the total
			// degrees Update rotates the sprite over its lifetime.
			angleSpeed = 100 + (angleSpeed - 0.4f) * 10;
            targetScale = SolarSystem.rnd.RandomNumber(0.0005f, 0.003f);
		}
		lifeTime = SolarSystem.rnd.RandomNumber(3f, 5f);
		life = 0;
		clr = color;
		// The layer is copied from the new parent to this object and both sprites so they render
		// with it.
		transform.parent = parent;
		gameObject.layer = parent.gameObject.layer;
		spMain.gameObject.layer = gameObject.layer;
		spAnaglyph.gameObject.layer = gameObject.layer;


		float a = (float) SolarSystem.rnd.NextDouble() * 360;

		float b = ((float)SolarSystem.rnd.NextDouble() - 0.5f) * 180.0f;

		float x = Mathf.Cos(a) * Mathf.Cos(b);
		float y = Mathf.Sin(a) * Mathf.Cos(b);
		float z = Mathf.Sin(b);
		Vector3 v = new Vector3(x, y, z) * 0.95f;
		gameObject.transform.localPosition = v;
		q = Quaternion.AngleAxis(((float) SolarSystem.rnd.NextDouble() - 0.5f) * 360.0f, v) * Quaternion.FromToRotation(Vector3.up, v);
		gameObject.transform.localRotation = q * Quaternion.AngleAxis(angleStart, Vector3.forward);

		gameObject.SetActive(true);
		spMain.gameObject.SetActive(true);
		_anaglyphModeOn = false;
		// Running one Update here sets scale, rotation and colour before the first rendered frame.
		Update();
	}

	public void Deactivate() {
		gameObject.SetActive(false);
	    protoStorage.DeactivateProto(this);
		gameObject.transform.parent = protoStorage.gameObject.transform;
		spMain.gameObject.SetActive(false);
		spAnaglyph.gameObject.SetActive(false);
		// Restores the plain shader because the next Activate resets _anaglyphModeOn to false
		// without touching shaders.
		if (_anaglyphModeOn) {
			Shader sh = Shader.Find("Proto");
			spMainRenderer.material.shader = sh;
			spAnaglyphRenderer.material.shader = sh;			
		}
	}

	void Start () {
	    if (spinningMaterial == null) {
            spinningMaterial = (Material)Resources.Load("Materials/Protuberance1", typeof(Material));
            staticMaterial = (Material)Resources.Load("Materials/Protuberance2", typeof(Material));
        }
		
		gameObject.SetActive(false);
		gameObject.transform.parent = protoStorage.gameObject.transform;
	}
	
	void Update() {

		bool anaglyphMode = SolarSystem.Instance != null && Evrerel.SolarWalk.States.displayMode == Evrerel.SolarWalk.States.DisplayMode.Anaglyph;
	    // Checked before life grows, so deactivation happens on the frame after life first exceeds
	    // lifeTime.
	    if (life > lifeTime) {
	        Deactivate();
	        return;
	    }
	    life += Time.deltaTime;
		gameObject.transform.localRotation = q * Quaternion.AngleAxis(angleStart - angleSpeed * life / lifeTime, Vector3.forward);
			
		// Shaders, layers and the second sprite change only on a mode transition, not every frame.
		if (anaglyphMode != _anaglyphModeOn) {
			_anaglyphModeOn = anaglyphMode;
			if (_anaglyphModeOn) {				
				spMainRenderer.material.shader = Shader.Find("Proto_L");
				spAnaglyphRenderer.material.shader = Shader.Find("Proto_R");				
				spMain.gameObject.layer = 20;
				spAnaglyph.gameObject.layer = 21;
				spAnaglyph.gameObject.SetActive(true);				
			}	
			else {
				Shader sh = Shader.Find("Proto");
				spMainRenderer.material.shader = sh;
				spMain.gameObject.layer = gameObject.layer;
				spAnaglyph.gameObject.SetActive(false);				
			}
		}
		
	    float currentLifeTime = Mathf.Clamp01(life / lifeTime);
        // Static prominences grow linearly and fade as 1 - t²: at t = 0.5 the scale is half of
        // targetScale and alpha is 0.75.
        if (angleSpeed == 0) {	    
	        currentScale = currentLifeTime * targetScale;
	        clr.a = 1.0f - currentLifeTime * currentLifeTime;
        }		
        else {
            // Spinning ones scale by 1 - 16(t - 0.5)^4, which is 0 at t = 0 and t = 1 and reaches
            // targetScale at t = 0.5; alpha (t - 1)² falls from 1 to 0.25 at the midpoint and 0 at
            // the end.
            float b = currentLifeTime - 0.5f;
            b *= b;
            b *= b;
            currentScale = (1.0f - 16.0f * b) * targetScale;
            clr.a = (currentLifeTime - 1.0f) * (currentLifeTime - 1.0f);
        }
		
		gameObject.transform.localScale = Vector3.one * currentScale;		
		spMainRenderer.material.color = clr;
		spAnaglyphRenderer.material.color = clr;
	}
}
