/*
 * Rating prompt with a row of star checkboxes and a submit button. Clicking a star turns on that
 * star and every star before it and turns off the rest; submit reports the highest star that is on
 * as the rating and raises OnSubmit. Close reports a rating of 0 instead. OnLayout puts the stars
 * and the button side by side when they fit the width, and otherwise stacks them.
 */
using UnityEngine;
using Evrerel.Interface;

namespace Evrerel.SolarWalk {
    public class RateView : Control
    {
        public Button submit;
        public SpriteText submitTitle;
        public Control starsBox;
        public CheckBox[] stars = new CheckBox[0];
        
        public System.Action OnSubmit;
        
        private SolarWalkUI interfaceScript;

        private Vector2 initialSubmitBorderMax;
        private Vector2 initialSubmitBorderMin;

        public override void Awake()
        {
            base.Awake();
            // The button's starting borders are saved so that each layout measures from them, not
            // from values set by an earlier layout.
            initialSubmitBorderMax = submit.BorderMax;
            initialSubmitBorderMin = submit.BorderMin;
            submitTitle.Text = Localization.Localize("RATE_INFO_PATTERN").Replace("%APP_NAME%", Application.productName);
            interfaceScript = SolarWalkUI.Instance;
            submit.OnButtonClick = (_) => 
            {
                // Scans from the last star so the highest star that is on wins: with stars 0 to 2
                // on, i is 2 and the rating sent is 3. If no star is on, nothing is sent.
                for (var i = stars.Length - 1; i >= 0; --i)
                {
                    if (stars[i].GetOn())
                    {
                        interfaceScript.AlertManagerInstance.RateResultWithValue(i + 1);
                        OnSubmit.Raise();
                        break;
                    }
                }
            };
        }

        private void Start()
        {
            foreach(var star in stars)
            {
                // Every star starts on, so submitting at once gives the highest rating.
                star.SetOn(true);
                star.OnButtonClick = ChangeStarsState;
            }
        }

        private void ChangeStarsState(Button who)
        {
            var isPastClicked = false;
            foreach (var star in stars)
            {
                // The clicked star is still turned on, because the flag is set only after that
                // star is handled. Clicking the second of five stars leaves stars one and two on
                // and three to five off.
                star.SetOn(! isPastClicked);
                isPastClicked |= (star == who);
            }
        }

        public void Close()
        {
            if (null != interfaceScript)
            {
                interfaceScript.AlertManagerInstance.RateResultWithValue(0);
                Analytics.LogEvent("Rate", "Close", "Infofact", true);
            }
        }

        public override void OnLayout()
        {
            // The button's width is its title width rounded to an even whole number of pixels,
            // plus the title's own horizontal borders.
            var submitTextWidth = EvenSize(WholePixel(submitTitle.GetTextWidth(submitTitle.Text)));
            submit.DesignSize.x = submitTextWidth + submitTitle.BorderMax.x + submitTitle.BorderMin.x;
            var requiredHorizontalSpace = starsBox.DesignSize.x + submit.DesignSize.x + initialSubmitBorderMin.x;

            // Side-by-side example: width 400, stars 250, button 80 and a starting min border of
            // 10 need 340, so the stars start at 30 and the button at 250 + 30 + 10 = 290.
            if (size.x > requiredHorizontalSpace)
            {
                var xBorder = WholePixel((size.x - requiredHorizontalSpace) / 2);
                starsBox.BorderMin.x = xBorder;
                starsBox.BorderMax.y = 0;
                submit.BorderMin.x = starsBox.DesignSize.x + starsBox.BorderMin.x + initialSubmitBorderMin.x;
                submit.BorderMax.y = initialSubmitBorderMax.y;
            }
            else
            {
                // put star panel and button submit "OK" one below another
                var requiredVerticalSpace = starsBox.DesignSize.y + submit.DesignSize.y;
                starsBox.BorderMin.x = WholePixel((size.x - starsBox.DesignSize.x) / 2);
                // A negative max border lifts the stars by half the combined height, and the
                // button is placed below them.
                starsBox.BorderMax.y = -WholePixel(requiredVerticalSpace / 2);
                submit.BorderMin.x = WholePixel((size.x - submit.DesignSize.x) / 2);
                submit.BorderMax.y = submit.DesignSize.y;
            }
        }
    }
}
