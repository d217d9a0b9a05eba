/*
 * Holds timed events for one target component. When playback moves from one time to another,
 * ChangePosition sends every event whose time lies in the span crossed to the target through
 * SendMessage. The message is named by the event's FunctionName, and the Event itself is passed as
 * the argument.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmetec {
	/// <summary>
	/// A command list that is evaluated at a given position
	/// </summary>
	public class Command {

        private Component _target;
        
        public List<Event> events = new List<Event>();

        public Command(Component target) {
            _target = target;
        }
        public void ChangePosition(float from, float to, float previous) {
            // begin is true when from equals the time the previous step ended at. In that case the
            // starting end of the span is excluded, so an event exactly at from, which the earlier
            // step already sent, is not sent again. For example, moving forward from 1 to 2 with
            // previous 1 skips an event at 1 and sends one at 2.
            bool begin = (from == previous);
            // A step where to equals from counts as forward.
            bool backwards = to < from;
            if (_target != null) {
                foreach (Event ev in events) {
                    double time = ev.Time;
                    if (backwards) {
                        if (begin) {
                            if (time >= to && time < from) {
                                _target.SendMessage(ev.FunctionName, ev);
                            }
                        } else if (time >= to && time <= from) {
                            _target.SendMessage(ev.FunctionName, ev);
                        }
                    } else {
                        if (begin) {
                            if (time > from && time <= to) {
                                _target.SendMessage(ev.FunctionName, ev);
                            }
                        } else if (time >= from && time <= to) {
                            _target.SendMessage(ev.FunctionName, ev);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One timed message. Data rides along to the receiver, because the whole struct is sent.
        /// </summary>
        public struct Event {
            public float Time;
            public string FunctionName;
            public string Data;

            public Event(float time, string functionName, string data) {
                Time = time;
                Data = data;
                FunctionName = functionName;
            }
        }
	}
}
