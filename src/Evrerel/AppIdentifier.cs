namespace Evrerel
{
	public static class AppIdentifier
	{
		/// <summary>The maker's own name for this app.</summary>
		public static string ApplicationIdentifier
		{
			get { return EvrerelAppIdentifier.appID; }
		}
	}
}
