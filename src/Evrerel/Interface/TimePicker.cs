/*
 * A collapsible date and time control. It has a clock button whose hands show the hour and minute,
 * a "now" button, and a tab strip of year, month, day, hour and minute fields whose selection is
 * reported as a mode number from 0 to 4. Awake binds child objects by path and wires the button
 * callbacks. Each Update redraws the time from JD, advances the two open/close animations and then
 * resizes the control from their current values. OnLayout fades tabs out as width runs short, and
 * clicks are forwarded to OnButtonClick before the control acts on them.
 */
using UnityEngine;
using Evrerel.Interface;
using Evrerel.MathLib;
using System;
using Evrerel.Astronomy;

namespace Evrerel.Interface
{
	public class TimePicker : Control {

		public delegate void OnButtonClickDelegate(TimePicker who, string id);
		public OnButtonClickDelegate OnButtonClick = null;

		public delegate void OnModeChangedDelegate(TimePicker who, int mode);
		public OnModeChangedDelegate OnModeChanged = null;

		/// <summary>
		/// Time value shown by the picker; UpdateTime converts it to local calendar fields on every
		/// frame.
		/// </summary>
		public double JD = 0;
		public bool AmPm = false;

		Button Now = null;
		Button Clock = null;
		Transform HourArrow = null;
		Transform MinuteArrow = null;
		TabControl Switcher = null; 

		CheckBox Year = null;
		SpriteText YearText = null;
		SpriteText MonthText = null;
		SpriteText DayText = null;
		SpriteText HourText = null;
		SpriteText MinuteText = null;
		SpriteText AM = null;

		/// <summary>
		/// Extra year-tab width for long BC years, either zero or half the tab's initial width;
		/// UpdateState adds it to the switcher's left border.
		/// </summary>
		float spaceForBC = 0;

		AnimatedFloat nowAnimation = new AnimatedFloat();
		AnimatedFloat openAnimation = new AnimatedFloat();

		/// <summary>
		/// All fields start at -1 so the first opened update rewrites every text; after that, only
		/// changed fields are re-rendered.
		/// </summary>
		AstroDate lastLocalTime = new AstroDate(-1, -1, -1, -1, -1, -1);

		public override void Awake()		{
			base.Awake();
			nowAnimation.target = 0;
			openAnimation.target = 0;

			Now = transform.Find("now").GetComponent<Button>();
			Now.SetButtonStates(transform.Find("normal"), transform.Find("pressed"));
			Now.OnButtonClick = OnNowClick;

			Clock = transform.Find("clock").GetComponent<Button>();
			Clock.SetButtonStates(transform.Find("normal"), transform.Find("pressed"));
			Clock.OnButtonClick = OnClockClick;

			HourArrow = transform.Find("clock/hourArrow");
			MinuteArrow = transform.Find("clock/minuteArrow");

			Switcher = transform.Find("switcher").GetComponent<TabControl>();
			Switcher.SelectElement("minute");
			Switcher.OnElementSelected = OnSwitcherChanged;

			Year = transform.Find("switcher/year").GetComponent<CheckBox>();
			YearText = transform.Find("switcher/year/text").GetComponent<SpriteText>();
			MonthText = transform.Find("switcher/month/text").GetComponent<SpriteText>();
			DayText = transform.Find("switcher/day/text").GetComponent<SpriteText>();
			HourText = transform.Find("switcher/hour/text").GetComponent<SpriteText>();
			MinuteText = transform.Find("switcher/minute/text").GetComponent<SpriteText>();

			AM = transform.Find("switcher/am").GetComponent<SpriteText>();

			// The AM/PM label is shown only when the device uses a 12-hour clock.
			AmPm = Device.Is12HourFormat;
			AM.gameObject.SetActive(AmPm);
		}
		
		/// <summary>
		/// Re-reads the clock format on resume; the label's visibility follows at the next
		/// OnLayout.
		/// </summary>
		void OnApplicationPause(bool pause) {
			if (!pause) {
				AmPm = Device.Is12HourFormat;
			}
		}
		
		void OnNowClick(Button sender)		{
			if (OnButtonClick != null)
				OnButtonClick(this, sender.name);
			UpdateTime();
		}

		void OnClockClick(Button sender)		{
			if (OnButtonClick != null)
				OnButtonClick(this, sender.name);
			Opened = !Opened;
		}

		public void OnSwitcherChanged(TabControl who, CheckBox sender)		{
			if (OnModeChanged != null)
				OnModeChanged(this, GetSelectedMode());
		}
		
		/// <summary>
		/// Tab name to mode: year 0, month 1, day 2, hour 3; minute, any other name, or a missing
		/// switcher or selection gives 4.
		/// </summary>
		public int GetSelectedMode() {
			if (Switcher == null) return 4;
			if (Switcher.GetSelected() == null) return 4;
			if (Switcher.GetSelected().name == "year") return 0;
			if (Switcher.GetSelected().name == "month") return 1;
			if (Switcher.GetSelected().name == "day") return 2;
			if (Switcher.GetSelected().name == "hour") return 3;
			return 4;
		}

		/// <summary>
		/// Inverse of GetSelectedMode; any value outside 0 to 3 selects minute.
		/// </summary>
		public void SetSelectedMode(int mode) {
			if      (mode == 0) SelectedMode = "year";
			else if (mode == 1) SelectedMode = "month";
			else if (mode == 2) SelectedMode = "day";
			else if (mode == 3) SelectedMode = "hour";
			else                SelectedMode = "minute";
		}

		public string SelectedMode
		{
			get {
				if (Switcher == null) return null;
				Button curr = Switcher.GetSelected();
				if (curr == null) return null;
				return curr.name;
			}
			
			set {
				if (Switcher == null) return;
				Button curr = Switcher.GetSelected();
				if (curr != null && curr.name == value) return;
				Switcher.SelectElement(value);
			}
		}
		
		public bool NowOpened	{
			// Reads the animation target, not its current value, so this is true as soon as
			// opening starts.
			get { return nowAnimation.target == 1; }
			set {
				if (NowOpened == value) return;
				nowAnimation.StartAnimation(value ? 1 : 0, nowAnimation.Current, Curve.Linear, 0.5f);
			}
		}

		public bool Opened		{
			get { return openAnimation.target == 1; }
			set {
				if (Opened == value) return;
				openAnimation.StartAnimation(value ? 1 : 0, openAnimation.Current, Curve.Linear, 0.5f);
			}
		}
		
		public void OpenImmediately(bool opened)
		{
			if (Opened == opened) return;
			// A duration of 0 jumps straight to the end state.
			openAnimation.StartAnimation(opened ? 1 : 0, openAnimation.Current, Curve.Linear, 0);
		}

		public bool Active
		{
			get { return this.gameObject.activeSelf; }
			set {
				if (Active == value) return;
				// Snaps closed and resizes before changing activity, so the control always
				// reappears collapsed.
				openAnimation.StopAnimation();
				openAnimation.StartAnimation(0, openAnimation.Current, Curve.Linear, 0);
				UpdateState();
				SetActive(value);
			}
		}

		/// <summary>
		/// Zero-pads to two digits: 7 gives "07" and 12 gives "12".
		/// </summary>
		public static string date_int(int i) { return (i < 10 ? "0" : String.Empty) + i.ToString(); }
		/// <summary>
		/// Years above 100 print bare, 1 to 100 get the AD suffix, and 0 and below count back, so 0
		/// prints 1 BC and -43 prints 44 BC.
		/// </summary>
		public static string format_year(int y) { return y > 100 ? y.ToString() : (y > 0 ? y.ToString() + Localization.Localize("AD") : (1 - y).ToString() + Localization.Localize("BC")); }

		public void UpdateTime()
		{
			AstroDate local = new AstroDate(JD, TimeUtils.LocalZoneHour(JD));
			AstroDate date = AstroDate.TDBtoUTC((double)local);
			// The hour hand turns 30 degrees per hour and the minute hand 6 per minute; the
			// negated angle turns them clockwise, and hour 15 gives -450, the same as 3 o'clock.
			HourArrow.rotation = Quaternion.Euler(0, 0, -date.hour * 30);
			MinuteArrow.rotation = Quaternion.Euler(0, 0, -date.minute * 6);

			// Texts change only while open; lastLocalTime freezes while closed, so fields that
			// changed are refreshed on reopening.
			if (Opened)
			{
				if (lastLocalTime.year != date.year){
					YearText.Text = format_year(date.year);
					// Year -99 and earlier, printed as 100 BC or before, widens the year tab and
					// moves its left border out to fit.
					spaceForBC = date.year > -99 ? 0 : Year.InitialSize.x / 2;
					Year.DesignSize.x = Year.InitialSize.x + spaceForBC;
					Year.BorderMin.x = -spaceForBC;
				}

				if (lastLocalTime.month != date.month)
					MonthText.Text = date_int(date.month);

				if (lastLocalTime.day != date.day)
					DayText.Text = date_int(date.day);

				// An empty AM label also forces this branch, so the first pass fills it even when
				// the hour is unchanged.
				if (lastLocalTime.hour != date.hour || AM.Text.Equals(string.Empty))
				{
					int displayHour = date.hour;
					// Hours 13 to 23 become 1 to 11 PM, 12 stays 12 PM, 0 becomes 12 AM, and 1 to
					// 11 stay AM.
					if (AmPm)
					{
						if (displayHour > 12) {
							displayHour -= 12;
							AM.Text = "PM";
						} else if (displayHour == 12) {
							AM.Text = "PM";
						}
						else
							AM.Text = "AM";
						
						if (displayHour == 0) {
							displayHour = 12;
							AM.Text = "AM";
						}
						
						HourText.Text = date_int(displayHour);
					}
					else
						HourText.Text = date_int(displayHour);
				}

				if (lastLocalTime.minute != date.minute)
					MinuteText.Text = date_int (date.minute);

				lastLocalTime = date;
			} 
		}

		void UpdateState()
		{
			float nowAppearance = nowAnimation.Current;
			float openAppearance = openAnimation.Current;

			// As nowAnimation goes from 0 to 1, the Now button's width grows from 0 to the
			// control's height while its left border shrinks from half that height to 0.
			Now.DesignSize.x = nowAppearance * DesignSize.y;
			Now.BorderMin.x = (1 - nowAppearance) * DesignSize.y / 2;

			Switcher.BorderMin.x = Switcher.BorderMax.x * nowAppearance + 
	                               (Switcher.BorderMax.x - Switcher.DesignSize.y) * (1 - nowAppearance) + spaceForBC;
			
			float SwitcherWidth = Switcher.get_sufficient_size(true, true).x + 
				                  Switcher.BorderMin.x + Switcher.BorderMax.x;
			
			float ClockWidth = Clock.DesignSize.x;
			
			// Blends the control's width from the clock's width when closed to the full switcher
			// width when open.
			DesignSize.x = SwitcherWidth * openAppearance + ClockWidth * (1 - openAppearance);
		}

		public void Update()		{
			UpdateTime();
			if (nowAnimation.Processing) nowAnimation.Update(Time.deltaTime);
			if (openAnimation.Processing) openAnimation.Update(Time.deltaTime);
			// Runs after the animations step, so sizes use this frame's values.
			UpdateState();
		}
		
		public override void OnLayout()		{
			AM.gameObject.SetActive(AmPm);
			float availableWidth = size.x / PixelScale;
			float firstSpace = availableWidth - Clock.DesignSize.x;
			// The Now button shows only while it has width and there is room beyond the clock.
			Now.gameObject.SetActive(Now.DesignSize.x > 0 && firstSpace > 0);

			float secondSpace = availableWidth - Switcher.BorderMin.x - Switcher.BorderMax.x;			
			for (int i = 0, count = Switcher.transform.childCount; i != count; ++i) {
				Control c = GetComponent(Switcher.transform.GetChild(i));
				// Each tab fades by how much of it fits: with 50 units left, a tab starting at 20
				// and 60 wide gets alpha 0.5.
				c.alpha = Mathf.Clamp01((secondSpace - c.BorderMin.x)/ c.DesignSize.x);
			}
		}
	
	}
}
