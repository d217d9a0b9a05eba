/*
 * Creates one StarLabel per loaded star. Each UpdateFix call places the labels in the labels
 * camera's space over their stars' screen positions, fades non-selected labels during fast zooms,
 * and hides labels crowded by nearer stars or by the selected star. The first call only locates
 * the SolarSystem. Visibility follows the log of the camera-to-star distance, remapped over
 * _labelDistances. Stars are re-sorted by camera distance when the camera's distance from the
 * origin changes by over 1%, and the crowding pass then runs for timeForAnimation seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrerel.Astronomy;

public class StarLabels : MonoBehaviour {

	private float _lastZoomTime = 0;
	private float _lastCaptionUpdateTime = 0;
	private float _newCaptionUpdateTime = 0;
	private float _lastCaptionUpdateDistance = 0;
	private Vector3 _oldCamPosition;

	public float InterfaceAlpha;
	public float timeForAnimation;
	public float animationSpeed;
	public float visibilityRadius;
	public float cameraSpeedLimit;
	public float alphaSpeedDown;
	public float alphaSpeedUp;
	public float alphaHideLimit;
	/// <summary>
	/// Breakpoints on the natural log of the distance: labels ramp in between the first two, stay
	/// full until the third and fade out by the fourth.
	/// </summary>
	private float[] _labelDistances = new float[] {16.54f, 16.55f, 22.5f, 40};

	private int _notSelectedStarIndex = 1;
	/// <summary>
	/// Starts true so the first frames run; once false, calls return early while the log distance
	/// is below the first breakpoint.
	/// </summary>
	private bool _isAnyStarLabelVisible = true;
  
	public List<StarLabel> _starLabels;
	public List<StarInfo> _starInfos;
	private Vector3[] _screenPositions;
	private List<Pair> _sortedStars;

    private SolarSystem _solarSystem;
	
	/// <summary>
	/// Orders by distance, with ties broken by index.
	/// </summary>
	private class Pair: System.IComparable<Pair> {
		public Pair(float distance, int index) {
			Distance = distance;
			Index = index;
		}
		public float Distance { get; private set; }
		public int Index { get; private set; }
		int System.IComparable<Pair>.CompareTo(Pair other) {
			return Distance == other.Distance ? Index.CompareTo(other.Index) : Distance.CompareTo(other.Distance);
		}
	};

	private void Awake() {	
		var starLabel = Resources.Load<GameObject>("_Labels/StarLabel").GetComponent<StarLabel>();
	    _starInfos = PlanetLoader.StarInfos;

	    _starLabels = new List<StarLabel>();
		foreach(var starInfo in _starInfos) {
			var label = Instantiate<StarLabel>(starLabel);
			label.name = starInfo.Name;
			label.transform.parent = gameObject.transform;

			label.Text = Localization.Localize("name_" + starInfo.Name, "name");
			
			_starLabels.Add(label);
		}

		_sortedStars = new List<Pair>();
		_starLabels[0].color = new Color(1, 1, 0, 1);
		_screenPositions = new Vector3[NumLabels];
	}

	public int NumLabels { get { return _starLabels.Count; } }

	public void UpdateFix(float starCameraDistance, Camera mainCamera, Camera labelsCamera) {
        // The first call only finds the SolarSystem, so no label moves until the next call.
        if(_solarSystem == null) {
            _solarSystem = (SolarSystem) FindObjectOfType(typeof(SolarSystem));
            return;
        }

	    var logStarCameraDistance = Mathf.Log(starCameraDistance);

        if(!_isAnyStarLabelVisible && logStarCameraDistance < _labelDistances[0]) {
            return;
        }

	    var selectedLabelColor = _starLabels[0].color;
		
		//А тут задается прозрачность для других звезд в зависимости от скорости перемещения камеры
		if (NumLabels > 1) {
			_newCaptionUpdateTime = Time.time;
			float timeDelta = _newCaptionUpdateTime - _lastCaptionUpdateTime;
			float cameraDistanceDelta = logStarCameraDistance - _lastCaptionUpdateDistance;
			_lastCaptionUpdateTime = _newCaptionUpdateTime;
			_lastCaptionUpdateDistance = logStarCameraDistance;
	    
			var notSelectedLabelColor = _starLabels[_notSelectedStarIndex].shColor;
			// While the interface is faded, alpha follows InterfaceAlpha. Otherwise a log-distance
			// change above cameraSpeedLimit per second fades it at alphaSpeedDown, a still camera
			// restores it at alphaSpeedUp, and slow movement leaves it unchanged.
			if(InterfaceAlpha != 1) {
				notSelectedLabelColor.a = InterfaceAlpha;
			} else
				if (Mathf.Abs(cameraDistanceDelta / timeDelta) > cameraSpeedLimit) {//Если скорость перемещения камеры выше определенного значения
					notSelectedLabelColor.a = Mathf.Max(notSelectedLabelColor.a - timeDelta * alphaSpeedDown, 0);//уменьшаем прозрачность
				}
				else 
					if (cameraDistanceDelta == 0) {//Иначе, если камера стоит на месте,
						notSelectedLabelColor.a = Mathf.Min(notSelectedLabelColor.a + timeDelta * alphaSpeedUp, 1);//то увеличиваем
					}
			_starLabels[_notSelectedStarIndex].shColor = notSelectedLabelColor;
		}

		selectedLabelColor.a = 0;
		_starLabels[0].color = selectedLabelColor;

		var val = RemapToUnit4(logStarCameraDistance, _labelDistances);
		var cameraPosition = mainCamera.transform.position;
        var planet = _solarSystem.SelectedPlanet;
	    var starPosition = planet.LastPosition;
        int selectedStarIndex = planet.IsStar ? planet.StarIndex : 0;
		var delta = starPosition - cameraPosition;
		float mag = delta.magnitude;	
		Vector3 perp = new Vector3(delta.y, -delta.x, 0);
		perp /= perp.magnitude;//Биссекдриса угла зрения (ось звездной панели)

		float camFar = labelsCamera.farClipPlane;
		float camNear = labelsCamera.nearClipPlane;
		//Дистанция, на которую будут ставиться лэйблы
		float labelDist = camNear + (camFar - camNear) * 0.33333334f;
		float maxDistanceBeforeLabelDist = labelDist - camNear - 1;
		float maxDistanceAfterLabelDist = camFar - labelDist - 1;

		_isAnyStarLabelVisible = false;
		for(int i = 0; i < NumLabels; ++i) {
			var position = _starInfos[i].Position + _solarSystem.sun.LastPosition;//Текущее положение звезды
			var p = _starInfos[i].Position - _starInfos[selectedStarIndex].Position;

			float dist = Vector3.Dot(delta, p) / mag;
			// The selected star's label is never activated; the others activate only while the
			// remapped value is nonzero.
			float labelMove = i == selectedStarIndex ? 0 : val;
			float planeDistMeasure = i == selectedStarIndex ? 0 : dist / p.magnitude;
		
			bool shouldActivate = labelMove != 0;
			Vector3 labelScreenPosition = new Vector3();
			if(shouldActivate) {
				labelScreenPosition = mainCamera.WorldToScreenPoint(position);
				_screenPositions[i] = labelScreenPosition;
				_screenPositions[i].z = 0;
			}
			
			// screenspace clip
			shouldActivate &= labelScreenPosition.z >= 0;//условие, что объект в поле зрения
			
			if(_starLabels[i].gameObject.activeSelf != shouldActivate) {
				_starLabels[i].gameObject.SetActive(shouldActivate);
			}
			
			_isAnyStarLabelVisible |= shouldActivate;

			// planeDistMeasure is the cosine between the view direction and the star's offset from
			// the selected star, so a star straight behind it goes the full after-range deeper.
			labelScreenPosition.z = labelDist + planeDistMeasure *
					(planeDistMeasure > 0 ? maxDistanceAfterLabelDist : maxDistanceBeforeLabelDist);
	        
			if(_starLabels[i].Hide == 0) {
				labelScreenPosition.z = camFar + 100;
			}
			
			if(labelScreenPosition.z > camFar && (_starLabels[i].transform.position.z > camFar || labelScreenPosition.z <= camFar)) {
		    	continue;
			}
			
			_starLabels[i].transform.position = labelsCamera.ScreenToWorldPoint(labelScreenPosition);
		}
			
		bool skipCreateNewSortedList = false;
		bool updateBasic = false;

		var camPosition = mainCamera.transform.position;
		// Re-sorts only when the camera's distance from the origin changes by more than 1%.
		if (Mathf.Abs(camPosition.magnitude / _oldCamPosition.magnitude - 1) > 0.01)	{
			updateBasic = true;
		    _oldCamPosition = camPosition;
		}

		cameraPosition = _oldCamPosition;
		delta = starPosition - cameraPosition;
		mag = delta.magnitude;	
		
		if(updateBasic) {
			SortStars(cameraPosition);
			_lastZoomTime = 0f;
		} else if(_lastZoomTime == 0) {
			_lastZoomTime = Time.time;
			skipCreateNewSortedList = true;
		} else {
			// The first frame after a re-sort starts the timer and runs the crowding pass; later
			// frames keep running it until timeForAnimation elapses.
			skipCreateNewSortedList = _lastZoomTime > 0 && Time.time - _lastZoomTime < timeForAnimation;
		}

		var notSelectedLabelColor1 = NumLabels > 1 ? _starLabels[_notSelectedStarIndex].shColor : selectedLabelColor;

		// sphere of influence
		for(int i = 0; skipCreateNewSortedList && i < _sortedStars.Count; ++i) {
			int index1 = _sortedStars[i].Index;
			var label = _starLabels[index1];
			bool isLabelActive = label.gameObject.activeSelf;
			float coefToHide = 1;
			float coefToShow = 1;
			float notSelectedAlpha = index1 == selectedStarIndex ? selectedLabelColor.a : notSelectedLabelColor1.a;
			if(notSelectedAlpha < alphaHideLimit) {
				// Fast hide scaled by how far alpha is below the limit: limit 0.1 with alpha 0.05
				// gives -8; the tiny term avoids dividing by zero.
				coefToHide = -4 * (alphaHideLimit / (notSelectedAlpha + 1e-20f));
				coefToShow = 0;
				isLabelActive = true;
			} else {
				for(int j = 0; index1 != selectedStarIndex && j < i && isLabelActive; ++j) {
					int index2 = _sortedStars[j].Index;
					delta = _starInfos[index1].Position - _starInfos[index2].Position;
					float starDist = delta.magnitude;
					if((starDist / mag) < visibilityRadius) {
						coefToHide = -1;
						coefToShow = 0;
					}
				}
				if(index1 != selectedStarIndex)
				{
					int index2 = selectedStarIndex;
					delta = _starInfos[index1].Position - _starInfos[index2].Position;
					perp = (_starInfos[index1].Position + _starInfos[index2].Position) / 2.0f - _starInfos[selectedStarIndex].Position;
					float starDist = delta.magnitude;
					float mag2 = perp.magnitude;
					if((starDist / mag) < visibilityRadius || (mag / mag2) < visibilityRadius) {
						coefToHide = -1;
						coefToShow = 0;
					}
				}
			}

			if(isLabelActive) {
				// Hide moves at animationSpeed times the coefficient per second; once it leaves
				// 0..1, it snaps to 0 when hiding or to 1 when showing.
				label.Hide += coefToHide * animationSpeed * Time.deltaTime;
				if(Mathf.Abs(label.Hide - 0.5f) > 0.5f) {
					label.Hide = coefToShow;
				}
			} 
		}
	}

	private void SortStars(Vector3 cameraPosition) {
		_sortedStars.Clear();
		for (int i = 0; i < NumLabels; i++)
		{
			var position = _starInfos[i].Position + _solarSystem.sun.LastPosition;
			// Squared distances sort the same as true distances.
			_sortedStars.Add(new Pair((position - cameraPosition).sqrMagnitude, i));
		}
		_sortedStars.Sort();
	}

	/// <summary>
	/// Returns the visible label nearest the click, counting only those within an eighth of the
	/// screen's width and height of it, or -1 if none qualify.
	/// </summary>
	public int HitTest(Vector2 clickPosition, Camera camera) {	
		var index = -1;
		float closestDistance = 1e+10f;
	
		for(int i = 0; i < _starLabels.Count; ++i) {
			var starLabel = _starLabels[i];
			if (!starLabel.gameObject.activeInHierarchy || starLabel.Hide == 0)
				continue; // invisible star label

			// get screen space position
			Vector3 screenPosition = camera.WorldToScreenPoint(starLabel.gameObject.transform.position);
			float x = screenPosition.x - clickPosition.x;
		    float y = screenPosition.y - clickPosition.y;
			
			// check delta  from click
            if(Mathf.Abs(x) >= Screen.width / 8 || Mathf.Abs(y) >= Screen.height / 8)
                continue;
			
			var dist = x * x +  y * y;
			if (dist < closestDistance) {
                index = i;
                closestDistance = dist;
			}
		}
		
        return index;
	}
	
	/// <summary>
	/// With the default breakpoints, 16.545 gives 0.5 to the fourth power (0.0625), 16.55 to 22.5
	/// gives 1, 31.25 gives 0.5, and values outside 16.54 to 40 give 0.
	/// </summary>
	static float RemapToUnit4(float val, float[] vals) {
		float res;
		if (val < vals[0]) {
			res = 0;
		} else 
			if (val >= vals[0] && val < vals[1]) {
				res = (val - vals[0]) / (vals[1] - vals[0]);
				res *= res * res * res;
			} else 
				if (val >= vals[1] && val < vals[2]) {
					res = 1;
				} else 
					if (val >= vals[2] && val < vals[3]) {
						res = (vals[3] - val) / (vals[3] - vals[2]);
					} else 
						res = 0;
		return res;
	}

    public void OnDestroy() {
        _solarSystem = null;
    }

    ~StarLabels() {
    }
}
