namespace Evrerel.Interface
{
	/// <summary>
	/// The bar on top of a panel: a "Title" text and a "BackButton". It takes the taps on it, so
	/// they do not reach what lies under the panel.
	/// </summary>
	public class NavigationBar : Control
	{
		bool _initialized;

		public SpriteText Title { get; private set; }
		public Button BackButton { get; private set; }

		public override void Awake()
		{
			base.Awake();
			MouseControl = true;
			ForceInit();
		}

		/// <summary>Finds the title and the back button now, before this bar's own Awake if need be.</summary>
		public void ForceInit()
		{
			if (_initialized)
			{
				return;
			}
			_initialized = true;
			Title = GetChild<SpriteText>("Title", false);
			BackButton = GetChild<Button>("BackButton", false);
		}
	}
}
