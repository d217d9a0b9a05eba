using System;
using System.Reflection;

namespace Dalmetec {

	/// <summary>
	/// Animates the property or field of an object with primitive (float, Vector, etc.) types/values.
	/// </summary>
    public class PrimitiveAnimation : IAnimationObject {
        /// <summary>
        /// Animates the field/property of the object specified in Path.
        /// </summary>
        /// <param name="obj">The object that is being animated</param>
        /// <param name="path"> Path example "camera|dome|transform|rotation" path would animate the rotation
        ///     of the camera's dome (child node) transform (component). Note that this path is only valid for
        /// 	the Unity framework.</param>
        public PrimitiveAnimation(object obj, string path, IEnvelope envelope) {
            Bind(obj, path, envelope);
        }
		
		/// <summary>
		/// Binds the object to the current animation omitting creating
		/// the overhead of having multiple instances of the sequence per instance.
		/// </summary>
		/// <returns>True if object could binded</returns>
		/// <param name="obj">The object to be bound</param>
		/// <param name="path">Path to this objects (name) for example "camera|dome|transform|rotation" path would animate the rotation
        ///     of the camera's dome (child node) transform (component). Note that this path is only valid for
        /// 	the Unity framework.</param>
		/// <param name="envelope">The animation envelope</param>
	    public bool Bind(object obj, string path, IEnvelope envelope) {
        	_envelope = envelope;
            // Path segments are field or property names walked from obj, one per segment.
            string[] parts = path.Split('|');
        	
            object parent = null;
            object node = obj;
        	
            _field = null;
            _property = null;
            foreach (string part in parts) {
                parent = node;
        		
                Type type = node.GetType();
                // Fields are tried before properties, so a field wins when both share a name.
                _field = type.GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
                if (_field != null) {
                    node = _field.GetValue(node);
                } else {
                    _property = type.GetProperty(part);
                    if (_property != null) {
                        // Property getters run while binding, so binding can have side effects.
                        node = _property.GetGetMethod().Invoke(node, null);
                    } else {
                        // An unresolvable segment stops the walk, leaving _target unset so
                        // ChangeTime does nothing.
                        return false;
                    }
                }
            }
            // The owner of the last member is what gets written to; a struct owner is a boxed
            // copy, so writes to it do not reach the original.
            _target = parent;
            return true;
        }
		/// <summary>
		/// Gets the duration of the animation
		/// </summary>
		/// <value>Animation duration</value>
		public float Length {
            get {
                return _envelope.Length;
            }
        }
		
		/// <summary>
		/// Sets the animation to a point in time.
		/// </summary>
		/// <param name="time">Time to move to</param>
        public void ChangeTime(float time) {
            // Nothing is written when Bind failed or never ran.
            if (_target == null) {
                return;
            }
            // The envelope's boxed value must match the member's type, or the assignment throws.
            object value = _envelope.Evaluate(time);
            if (_field != null) {
                _field.SetValue(_target, value);
            } else if (_property != null) {
                _property.SetValue(_target, value, null);
            }
        }
        object _target;
        FieldInfo _field;
        PropertyInfo _property;
        public IEnvelope _envelope;
    }
}
