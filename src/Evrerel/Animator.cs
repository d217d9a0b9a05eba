using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel
{
	/// <summary>
	/// A step of a scripted interface animation, advanced by Update until HasEnded. Lerp moves a
	/// value at a fixed speed, Single runs an action once, Queue runs steps one after another.
	/// </summary>
	public class Animator
	{
		public bool HasEnded { get; protected set; }

		public virtual void Update(float dt)
		{
			HasEnded = true;
		}

		/// <summary>Moves a value from `from` to `to` at `speed` units a second, handing each value to set.</summary>
		public static Animator Lerp(float from, float to, float speed, Action<float> set)
		{
			return new LerpStep(from, to, speed, set);
		}

		/// <summary>Runs the action on the first update.</summary>
		public static Animator Single(Action action)
		{
			return new SingleStep(action);
		}

		/// <summary>Runs the steps in order, each after the one before has ended.</summary>
		public static Animator Queue(params Animator[] steps)
		{
			return new QueueStep(steps);
		}

		class LerpStep : Animator
		{
			float value;
			readonly float to;
			readonly float speed;
			readonly Action<float> set;

			public LerpStep(float from, float to, float speed, Action<float> set)
			{
				value = from;
				this.to = to;
				this.speed = speed;
				this.set = set;
			}

			public override void Update(float dt)
			{
				value = Mathf.MoveTowards(value, to, speed * dt);
				set(value);
				HasEnded = value == to;
			}
		}

		class SingleStep : Animator
		{
			readonly Action action;

			public SingleStep(Action action)
			{
				this.action = action;
			}

			public override void Update(float dt)
			{
				action();
				HasEnded = true;
			}
		}

		class QueueStep : Animator
		{
			readonly Queue<Animator> steps;

			public QueueStep(Animator[] steps)
			{
				this.steps = new Queue<Animator>(steps);
				HasEnded = this.steps.Count == 0;
			}

			/// <summary>The update's time goes to the current step; steps that end at once let the next one run in the same update.</summary>
			public override void Update(float dt)
			{
				while (steps.Count > 0)
				{
					Animator step = steps.Peek();
					step.Update(dt);
					if (!step.HasEnded)
						break;
					steps.Dequeue();
					dt = 0;
				}
				HasEnded = steps.Count == 0;
			}
		}
	}
}
