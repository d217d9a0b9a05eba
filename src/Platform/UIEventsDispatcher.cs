/*
 * Defines an abstract dispatcher for UI requests plus a static event raised when the application
 * becomes active, and supplies a dispatcher whose request method does nothing.
 */
using UnityEngine;
using SystemStringBuilder = System.Text.StringBuilder;

namespace Platform
	{
	public abstract class UIEventsDispatcher
	{
	public abstract void GetCassiniPicture(string picPath, int id);

	public delegate void DispatcherEvent();
	public delegate void DispatcherEventWithString(string str);
	
	public static event DispatcherEvent applicationDidBecomeActive;

	public static void OnApplicationDidBecomeActiveEvent() {
		// Skips the call when nothing is subscribed.
		if(UIEventsDispatcher.applicationDidBecomeActive != null)
			UIEventsDispatcher.applicationDidBecomeActive();
    }
    
    public static UIEventsDispatcher TmpDispatcher() {
		return new NullUIEventsDispatcher();
	}
	}

    class NullUIEventsDispatcher : UIEventsDispatcher
    {
    public override void GetCassiniPicture(string picPath, int id)
    {
    }
    }
	}
