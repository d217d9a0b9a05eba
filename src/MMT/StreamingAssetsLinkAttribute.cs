/*
 * Unity property attribute that stores a type and a label, fixed at construction because both
 * setters are private.
 */
using UnityEngine;

namespace MMT
{
	public class StreamingAssetsLinkAttribute : PropertyAttribute
	{
		public System.Type LinkType { get; private set; }

		public string Label { get; private set; }

		public StreamingAssetsLinkAttribute(System.Type a_type, string a_label)
		{
			LinkType = a_type;
			Label = a_label;
		}
	}
}
