// Stand-in for the push notification service (the maker's NotificationScript door): it logs the permission request; the service never answers.
using UnityEngine;

namespace Evrerel
{
	public class NotificationScript
	{
		/// <summary>Stays false: the push service's answer never comes here.</summary>
		public bool IsRegisteredNotifications
		{
			get { return false; }
		}

		public void RegisterForNotifications()
		{
			Debug.Log("Push stand-in: asked to register for notifications");
		}
	}
}
