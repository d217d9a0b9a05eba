using System;
using Evrerel.Interface;
using UnityEngine;

namespace Evrerel.SolarWalk
{
	/// <summary>
	/// Joins the time picker and the time spinner to TimeMachineManager. The picker shows the
	/// date, its now button goes back to the present and its fields choose the unit the spinner
	/// turns; the spinner moves the date and sets the rate time runs at. Now follows
	/// States.isNow, which SolarWalkUI sets it to every frame.
	/// </summary>
	public class TimeManager : MonoBehaviour, IValueProvider
	{
		/// <summary>Days one spinner step turns, by picker mode: year, month, day, hour, minute.</summary>
		public static readonly double[] Units = { 365.25, 365.25 / 12, 1, 1.0 / 24, 1.0 / 1440 };

		public TimePicker timePicker;
		public Spinner timeSpinner;

		public event Action NowChanged;

		bool now = true;
		double lastJD;

		public double JD
		{
			get { return TimeMachineManager.JD; }
		}

		/// <summary>
		/// Following the present. Only the saved flag, applied at start, sets it to false from
		/// outside, so the saved date comes back then.
		/// </summary>
		public bool Now
		{
			get { return now; }
			set
			{
				if (now == value)
					return;
				GoTo(value);
				SetNow(value);
			}
		}

		public void Init()
		{
			timePicker.OnButtonClick = OnPickerButtonClick;
			timePicker.OnModeChanged = OnModeChanged;
			timeSpinner.valueProvider = this;
			timeSpinner.SetUnit(Units[timePicker.GetSelectedMode()]);
			// Time starts where the saved flag says, but Now stays true until SolarWalkUI applies
			// the flag after SolarSystem's start has gone to the present; a save before then
			// keeps the saved date.
			GoTo(States.isNow);
		}

		/// <summary>Time goes to the present, or back to the saved date.</summary>
		static void GoTo(bool present)
		{
			if (present)
				TimeMachineManager.Now = true;
			else
				TimeMachineManager.JD = States.LoadJD();
		}

		public void SetDateLimits(double minDate, double maxDate)
		{
			TimeMachineManager.SetDateLimits(minDate, maxDate);
		}

		void SetNow(bool value)
		{
			now = value;
			States.isNow = value;
			if (value)
				timeSpinner.Stop();
			if (NowChanged != null)
				NowChanged();
		}

		void OnPickerButtonClick(TimePicker who, string id)
		{
			if (id == "now")
			{
				Now = true;
				timePicker.JD = TimeMachineManager.JD;
			}
		}

		void OnModeChanged(TimePicker who, int mode)
		{
			timeSpinner.SetUnit(Units[mode]);
		}

		void Update()
		{
			// SolarSystem puts TimeMachineManager back to the present by itself (a satellite
			// chosen in search).
			if (TimeMachineManager.Now && !now)
				SetNow(true);
			double jd = TimeMachineManager.JD;
			if (!now)
			{
				// A spin that leaves the date where it was is held at a limit.
				if (jd == lastJD && TimeMachineManager.JDPerSec != 0)
					timeSpinner.Stop();
				TimeMachineManager.JDPerSec = timeSpinner.getJDPerSec();
			}
			lastJD = jd;
			timePicker.JD = jd;
			timePicker.NowOpened = !now;
		}

		public double GetValue()
		{
			return TimeMachineManager.JD;
		}

		public bool UpdateValue(double value)
		{
			if (now)
				SetNow(false);
			TimeMachineManager.JD = value;
			return TimeMachineManager.JD != value;
		}

		public float GetMaxSpeed()
		{
			return TimeMachineManager.MaxJDPerSec > 0 ? TimeMachineManager.MaxJDPerSec : -1;
		}
	}
}
