using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// When to ask for a rating, kept in PlayerPrefs: not before the FirstSession-th start of the
	/// app, never again once a rating was given, and PostponeSessions starts later after the
	/// prompt was closed without one.
	/// </summary>
	public class RateCenter
	{
		public const int FirstSession = 3;
		public const int PostponeSessions = 5;

		const string SessionsKey = "RateSessions";
		const string NextSessionKey = "RateNextSession";
		const string RatedKey = "RateDone";

		public int Sessions
		{
			get { return PlayerPrefs.GetInt(SessionsKey, 0); }
		}

		public bool Rated
		{
			get { return PlayerPrefs.GetInt(RatedKey, 0) == 1; }
		}

		public void CountSession()
		{
			PlayerPrefs.SetInt(SessionsKey, Sessions + 1);
			PlayerPrefs.Save();
		}

		/// <summary>True when a rating prompt may be shown at the given place now.</summary>
		public bool AvailableToShow(string place)
		{
			return !Rated && Sessions >= PlayerPrefs.GetInt(NextSessionKey, FirstSession);
		}

		/// <summary>0: the prompt was closed without a rating; 1 to 5: the stars given.</summary>
		public void RateResultWithValue(int value)
		{
			if (value <= 0)
			{
				PlayerPrefs.SetInt(NextSessionKey, Sessions + PostponeSessions);
			}
			else
			{
				PlayerPrefs.SetInt(RatedKey, 1);
			}
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Rating flow of the app (on the PanelManager object): counts the starts, takes the ratings
	/// and sends a good one (4 or 5 stars) on to the store page.
	/// </summary>
	public class AlertManager : MonoBehaviour
	{
		RateCenter _rateCenter;

		public RateCenter RateCenter
		{
			get
			{
				if (_rateCenter == null)
				{
					_rateCenter = new RateCenter();
				}
				return _rateCenter;
			}
		}

		void Awake()
		{
			RateCenter.CountSession();
		}

		public void RateResultWithValue(int value)
		{
			Debug.Log("Rate result: " + value);
			RateCenter.RateResultWithValue(value);
			if (value >= 4)
			{
				Market.OpenMarket(Versions.BundleId);
			}
		}

		/// <summary>The back key: true when it closed an alert. This manager shows none of its own.</summary>
		public bool OnBackButtonPressed()
		{
			return false;
		}
	}
}
