using System;
using UnityEngine;

/// <summary>
/// Lazy singleton tracking which planet emits the fake glow. Listeners receive its colours through
/// ObjectChanged.
/// </summary>
public class SunEffectManager
{
	/// <summary>
	/// Planet for fake sun glow and blur effects
	/// </summary>
	public Planet EffectPlanet
	{
		get; private set;
	}

	/// <summary>
	/// Current Transform of active sun (sphere) and behavior
	/// </summary>
	public Transform CurrentTransform
	{
		get; private set;
	}

	/// <summary>
	/// Sphere color
	/// </summary>
	public Color MainColor
	{
		get; private set;
	}

	/// <summary>
	/// Glow sphere color
	/// </summary>
	public Color GlowColor
	{
		get; private set;
	}

	/// <summary>
	/// Is blur effect required
	/// </summary>
	public bool BlurEnabled
	{
		get; private set;
	}

	private bool effectEnabled;
	/// <summary>
	/// Is fake sun glow and blur effects enabled  
	/// </summary>
	public bool EffectEnabled
	{
		get
		{
			return effectEnabled;
		}

		private set
		{
			effectEnabled = value;

			// EffectActive fires on every assignment, even when the value is unchanged.
			if (EffectActive != null)
			{
				EffectActive(effectEnabled);
			}
		}
	}

	/// <summary>
	/// Occures when the object emitting the fake sun glow effect changes
	/// </summary>
	public event Action<Transform, Color, Color, bool> ObjectChanged;
	
	/// <summary>
	/// Occures when fake sun glow effect activity changes
	/// </summary>
	public event Action<bool> EffectActive;

	/// <summary>
	/// Instance
	/// </summary>
	public static SunEffectManager Instance
	{
		get 
		{
			if( _instance == null )
				_instance = new SunEffectManager();  

			return _instance;
		}
	}

	/// <summary>
	/// Make fake sun glow effect emitting
	/// </summary>
	/// <param name="sun">
	/// Sun if it is always attached to galaxy.
	/// </param>
	public void ActivateWithSun( Planet sun )
	{
		// This path runs only when UseHighPerformanceStars is on. Otherwise the effect is reported
		// off.
		if (!FeaturesAvailability.UseHighPerformanceStars)
		{
			EffectEnabled = false;
			return;
		}

		EffectEnabled = true;

		// Colours and ObjectChanged update only when the planet changes and a listener is
		// attached. A planet set with no listener is not announced later.
		if( EffectPlanet != sun )
		{
			EffectPlanet = sun;

			if( ObjectChanged != null )
			{
				// A fixed warm colour with alpha about 0.27, used for both the sphere and the
				// glow. Blur stays on for the sun.
				Color c = new Color( 1, 0.6784314f, 0.32156864f, 0.27450982f );
				MainColor = c;
				GlowColor = c;
				BlurEnabled = true;

				ObjectChanged( EffectPlanet.SurfaceTransform, c, c, BlurEnabled );
			}
		}
	}

	/// <summary>
	/// Make fake sun glow effect emitting
	/// </summary>
	/// <param name="star">
	/// Star planet which requires sun-like lighting
	/// </param>
	public void ActivateWithStar( Planet star )
	{
		if (!FeaturesAvailability.UseHighPerformanceStars)
		{
			EffectEnabled = false;
			return;
		}

		EffectEnabled = true;

		if( EffectPlanet != star )
		{
			EffectPlanet = star;

			if( ObjectChanged != null )
			{
				// The glow is the star's colour at a quarter of its strength with alpha about
				// 0.30, and blur is off for stars.
				Color glowColor = EffectPlanet.TargetColor / 4;
				glowColor.a = 0.30196078f;
				
				MainColor = EffectPlanet.TargetColor;
				GlowColor = glowColor;
				BlurEnabled = false;
				
				ObjectChanged( EffectPlanet.SurfaceTransform, EffectPlanet.TargetColor, glowColor, BlurEnabled );
			}
		}
	}

	/// <summary>
	/// Deactivate sun-like lighting effect
	/// </summary>
	public void Deactivate()
	{
		EffectEnabled = false;
	}

	private static SunEffectManager _instance = null;
	
	~SunEffectManager()
	{
	}
	
	public static void SetSurfaceEffectParams( SunSurfaceEffect effect, Transform sunTransform, Color sunColor, Color glowTint, bool blurEnabled )
	{
		effect.sunTransform = sunTransform;
		effect.sunColor = sunColor;
		effect.glowTint = glowTint;
		effect.enableBlur = blurEnabled;
	}

	/// <summary>
	/// Private, so only Instance creates the object.
	/// </summary>
	private SunEffectManager()
	{
		EffectEnabled = false;

		if (!FeaturesAvailability.UseHighPerformanceStars)
		{
			EffectEnabled = false;
			return;
		}
	}
}
