/*
 * Builds, animates and removes a cut-away interior model for ownerPlanet. LaunchAnimation loads
 * "PlanetSection/<name>/dissection" on its first opening, parents it under the planet's tilt
 * transform with the surface's scale and rotation, puts the planet's main material on its outer
 * parts, then plays the "Default Take" clip forward to open or backward to close. CloseIfNeeded,
 * polled by the caller, calls Close once the reversed clip reaches its start; Close destroys the
 * instance and refreshes the planet's visibilities.
 */
using System;
using System.Linq;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// This class provides planet interior viewing.
/// </summary>
public class PlanetInterior
{
	private Transform _interiorTransform;
	private Animation _interiorAnimation;
	private GameObject _interior;
	private GameObject _interiorOuter;
	/// <summary>
	/// Stays -1 until a material whose name contains "Outer" is found.
	/// </summary>
	private int _interiorOuterMaterialIndex = -1;
	private GameObject _interiorOuterSector;

	public const String _interiorAnimationName = "Default Take";
	public Boolean IsInteriorOn = false;
	public Boolean IsInteriorOnTarget = false;

	public Planet ownerPlanet;

	public void LaunchAnimation(Boolean on)
	{
		// With no model loaded, opening goes ahead only when IsInteriorOnTarget is set, and
		// closing does nothing.
		if (_interiorAnimation == null && on && !IsInteriorOnTarget)
			return;
		if (!on && _interiorAnimation == null)
			return;

		// attach planet dissection if it is new opening
		if (_interior == null) {
			// initialize references
			String textureBaseName = Char.ToUpper(ownerPlanet.name[0]) + ownerPlanet.name.Substring(1);
			
			Object dissection = Resources.Load("PlanetSection/" + ownerPlanet.name + "/dissection");
			_interior = dissection == null ? null : (GameObject)Object.Instantiate(dissection);
			// A missing resource returns without changing any state.
			if (_interior == null)
				return;			
			_interiorTransform = _interior.transform;			
			_interiorTransform.parent = ownerPlanet.TiltTransform;
			_interiorTransform.localPosition = Vector3.zero;
			_interiorTransform.localScale = ownerPlanet.SurfaceTransform.localScale;
			_interiorTransform.localRotation = ownerPlanet.SurfaceTransform.localRotation;

			_interiorOuter = _interior.transform.Find(textureBaseName).gameObject;
			_interiorOuterSector = _interior.transform.Find(textureBaseName + "_Outer_Sector").gameObject;

			Material[] outerMaterials = _interiorOuter.GetComponent<Renderer>().sharedMaterials;
			for (int i = 0; i < outerMaterials.Length; ++i) {
				if (outerMaterials[i].name.Contains("Outer")) {
					_interiorOuterMaterialIndex = i;
					break;
				}
			}
			outerMaterials[_interiorOuterMaterialIndex] = ownerPlanet.MainMaterial;
			// The shared materials are used, so no copies are made to leak; the array returned is a
			// copy, so the edited one must be assigned back.
			_interiorOuter.GetComponent<Renderer>().sharedMaterials = outerMaterials;
			_interiorOuterSector.GetComponent<Renderer>().material = ownerPlanet.MainMaterial;

			_interiorAnimation = _interior.GetComponent<Animation>();
			_interiorAnimation.wrapMode = WrapMode.Once;
			// Play, sample at time 0, then stop leaves the model posed on its first frame.
			_interiorAnimation.Play();
		        _interiorAnimation[_interiorAnimationName].normalizedTime = 0.0f;
		        _interiorAnimation.Sample();
		        _interiorAnimation.Stop();
		}

		if (on) {
			IsInteriorOn = true;
			ownerPlanet.UpdateVisibilities();
		}	
		else {
			// When closing an idle clip, it jumps to the end so that reverse playback starts from
			// fully open.
			if (_interiorAnimation && !_interiorAnimation.isPlaying) {
				_interiorAnimation[_interiorAnimationName].normalizedTime = 1.0f;					
			}
		}

		var clip = _interiorAnimation.GetClip(_interiorAnimationName);
		clip.wrapMode = WrapMode.Once;
		// Speed -1 plays the clip backward, for closing.
		_interiorAnimation[_interiorAnimationName].speed = on ? 1 : -1;
		_interiorAnimation.Play(_interiorAnimationName);
	}

	public void CloseIfNeeded()
	{
        // Matches a closing clip that has run back to its start.
        if (IsInteriorOn &&
            _interiorAnimation != null &&
            _interiorAnimation[_interiorAnimationName].speed < 0.0f &&
            _interiorAnimation[_interiorAnimationName].normalizedTime <= 0.0f)
        {
            Close();
        }
	}

	public void Rotate()
	{
        if (_interiorTransform != null)
            _interiorTransform.rotation = ownerPlanet.SurfaceTransform.rotation;
	}

    public void Close()
    {
        // Resets the clip to frame 0, playing forward, before the instance is destroyed.
        _interiorAnimation[_interiorAnimationName].normalizedTime = 0.0f;
        _interiorAnimation[_interiorAnimationName].speed = 1.0f;
        _interiorAnimation.Sample();
        _interiorAnimation.Stop(_interiorAnimationName);

        IsInteriorOn = false;

		Object.DestroyObject(_interior);
		_interior = null;
		_interiorOuter = null;
		_interiorTransform = null;
		_interiorOuterSector = null;
		ownerPlanet.UpdateVisibilities();
    }

    /// <summary>
    /// Shows whether interior is visible or not.
    /// </summary>
    /// <returns>true if interior is visible, false otherwise</returns>
	public Boolean IsVisible() {
		// True from the first successful LaunchAnimation until Close clears _interiorOuter.
		return _interiorOuter != null;
    }
}
