// Stand-in for the network reachability service (the maker's Reachability door): it reports the network online unless a test sets it.
using UnityEngine;

namespace Evrerel.Network
{
	public static class Reachability
	{
		private static NetworkReachability state = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>A test may set it, e.g. to NotReachable to go offline.</summary>
		public static NetworkReachability NetworkReachability
		{
			get
			{
				Debug.Log("Reachability stand-in: network " + state);
				return state;
			}
			set
			{
				state = value;
			}
		}
	}
}
