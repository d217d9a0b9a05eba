/*
 * Holds a star's name, position and radius, set in the constructor; the setters are private, so
 * outside code can only read them.
 */
using UnityEngine;
using Evrerel;
using Evrerel.Astronomy;
using Evrerel.Astronomy.Planets;
using Evrerel.StarWalk;

public class StarInfo {

	public StarInfo(string name, Vector3 position, float radius) {
		Name = name;
		Position = position;
		Radius = radius;
	}

	public string Name { get; private set; }
	public Vector3 Position { get; private set; }
	public float Radius { get; private set; }
}
