using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>What the orbit lines hold on to in the running main scene.</summary>
	public class RenderingTests
	{
		[Fact]
		public void ADestroyedOrbitLineUnpinsItsArrays()
		{
			Fingers.StartMain(7);
			GLLine line = SolarSystem.Instance.mars.Trajectory.OrbitRenderer;
			Assert.True(line.LineHandle.IsAllocated);

			Object.Destroy(line.gameObject);
			Player.Frame();
			Assert.False(line.LineHandle.IsAllocated);
			Assert.False(line.ColorsHandle.IsAllocated);
		}
	}
}
