/*
 * Bundles two matrices, point arrays and draw parameters as private value-type fields.
 */
using UnityEngine;
namespace Platform
{
	public struct PointRendererData {
		private Matrix4x4 projection;
		private Matrix4x4 modelview;
		private PointRendererArrays arrays;
		private GLPointsParams param;
	}
}
