using System.Collections.Generic;
using System;
using Evrerel.MathLib;

namespace Dalmetec {
	/// <summary>
    /// Holds an animation record
    /// </summary>
    public class Animation {
    	private List<IAnimationObject> animationObjects = new List<IAnimationObject>();
    	private float _length;
    	private float _time;
    	/// <summary>
    	/// -1 marks that no step has happened yet, so the next step includes events at its start.
    	/// </summary>
    	private float _previousTime = -1;
    	
    	public List<Command> Commands = new List<Command>();
    	/// <summary>
    	///  Animations over time
    	/// </summary>
    	public float Time {
    		get {
    			return _time;
    		}
    		set {
    			_time = value;
    			// Setting Time jumps without firing commands and resets the event boundary.
    			_previousTime = -1;
                MoveAnimationObjects(); 
    		}
    	}
    	/// <summary>
    	///  Normalized animation (0-1)
    	/// </summary>
    	public float Position {
    		get {
    			// Zero length reports 0 instead of dividing by zero.
    			return (_length == 0) ? 0 : _time / _length;
    		}
    		set {
    			// Position 0.5 on a 4 second animation sets Time to 2.
    			Time = _length * value;
    		}
    	}
    	/// <summary>
    	/// Adds the time to the current position in the animation.
    	/// </summary>
    	/// <returns>Returns how much the time exceeded the length of the animation</returns>
    	/// <param name="deltaTime">How far to move back or forward (positive value = forward)</param>
    	public float AddTime(float deltaTime) {
    		float oldTime = _time;
    		float overFlow = 0;
    		_time += deltaTime;
    		// Time is clamped to 0..length; the excess is returned, negative when moving before 0,
    		// e.g. length 10, time 8, delta 5 returns 3.
    		if (_time > _length) {
    			overFlow = _time - _length;
    			_time = _length;
    		}
            if (_time < 0) {
                overFlow = _time;
                _time = 0;
            }
    		// Objects move before commands fire, so handlers see the new state.
    		MoveAnimationObjects();
    		ChangePosition(oldTime, _time, _previousTime);
    		_previousTime = _time;
    		return overFlow;
    	}
    	/// <summary>
    	/// Adds the time to the current position in the animation... in looping fashion.
    	/// If this animation is at 10s and the delta time is 5, it will
    	/// wrap around.
    	/// </summary>
    	/// <param name="deltaTime">The delta time to add to the looped animation</param>
    	/// <returns>The amount of cycles the animation played</returns>
    	public int AddTimeCycle(float deltaTime) {
            float oldTime = _time;
            // A zero-length animation counts every call as one cycle and fires events in 0..1.
            if (_length == 0) {
                Time = 0;
                ChangePosition(0, 1, -1);
                return 1;
            }
            _time += deltaTime;
            // Floor lets negative times wrap too, e.g. length 10, time 8, delta 5 gives cycle 1
            // and time 3.
            int cycle = (int)Math.Floor((double)_time / _length);
            _time -= _length * cycle;
    		MoveAnimationObjects();
    		if (cycle > 0) {
                // Forward wrap fires events to the end, then from the start to the new time.
                ChangePosition(oldTime, _length, _previousTime);
                // Only one wrap is fired, even when cycle is above 1.
                ChangePosition(0, _time, -1);
            } else if (cycle < 0) {
                // Backward wrap fires down to 0, then from the end down to the new time.
                ChangePosition(oldTime, 0, _previousTime);
                ChangePosition(_length, _time, -1);
            } else {
                ChangePosition(oldTime, _time, _previousTime);
            }
    		_previousTime = _time;
    		// Returns whole cycles crossed in either direction.
    		return Math.Abs(cycle);
    	}
    	private void MoveAnimationObjects() {

            foreach (IAnimationObject ao in animationObjects) {
                ao.ChangeTime(Time);
            }
        }
        private void ChangePosition(float from, float to, float previous) {
            foreach (Command command in Commands) {
                command.ChangePosition(from, to, previous);
            }
        }
		/// <summary>
		/// Adds an animation object to the sort of event record that this animation is
		/// </summary>
		/// <param name="animationObject">Animation object.</param>
		public void Add(IAnimationObject animationObject) {
			animationObjects.Add(animationObject);
			// Length grows to the longest object added and never shrinks.
			_length = Math.Max(animationObject.Length, _length);
		}
    }
}
