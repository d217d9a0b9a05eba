/*
 * Runs the main on-screen interface of a solar-system viewer as a Unity component. Awake stores
 * the singleton and calls Init, which builds the search and menu buttons, the bottom label, the
 * share view and the time manager; Start then hooks panel loading, screenshot cameras, the sharing
 * link and interstitial ads. Each frame, Update fades the basic controls by panel state and the
 * hide flag, slides the share view and time spinner, and passes the interface alpha to star and
 * planet captions. The menu panel is built on first use and reads and changes settings through the
 * IMenuController members, which look up getters, setters and actions in name-keyed dictionaries.
 * Panel close events, share view visibility and the dontShowAds flag together decide when an
 * interstitial is tried.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Evrerel.MathLib;
using System.Linq;
using System.IO;
using Evrerel.Interface;
using Evrerel.Interface.Menu;

/// <summary>
/// Awake overwrites _instance and OnDestroy clears it, so Instance is null before the first Awake
/// and after destruction.
/// </summary>
public class SolarWalkUI : Evrerel.Interface.Control, IMenuController
{
	StoreEntry fullVersionEntry;
	StoreEntry allVersionEntry;
	public const string FULL_VERSION_INAPP_ID = "FullVersion";

	static SolarWalkUI _instance = null;
	public static SolarWalkUI Instance {
		get
		{
			return _instance;
		}
	}

	// UI components
	DynamicLabel _dynamicLabel;
	Evrerel.Interface.Button _menuButton;
	Evrerel.Interface.Button _searchButton;
	Evrerel.Interface.Spinner _timeMachine;

	/// <summary>
	/// The four controls faded together in Update; index 0, the menu button, also sets the alpha of
	/// star labels and planet captions.
	/// </summary>
	Evrerel.Interface.Control[] basicControls;
	/// <summary>
	/// The three controls whose bottom border follows the share view's visible height; the time
	/// picker is left out.
	/// </summary>
	Evrerel.Interface.Control[] bottomControls;

	/// <summary>
	/// Parent of the search button, menu button and dynamic label; its right border also adds to
	/// the distance the time spinner slides.
	/// </summary>
	[SerializeField]
	Evrerel.Interface.Control _safeZoneControl;

	public Evrerel.SolarWalk.TimeManager timeManager;

	[SerializeField]
	PanelManager panelManager;
	[SerializeField]
	AlertManager alertManager;
	public AlertManager AlertManagerInstance  {
		get
		{
			return alertManager;
		}
	}

	Action showAlertDelayed = null;
	/// <summary>
	/// When focus returns, fullscreen is requested again through an Android plugin, and orientation
	/// is set to auto-rotate only when Utils.autorotateActive is set.
	/// </summary>
	public void OnApplicationFocus(bool focus) {
		Evrerel.NativeLog.Log ("OnApplicationFocus " + focus + ", orientation = " + Screen.orientation);
		if (focus) {

			AndroidJavaObject plugin = new AndroidJavaObject ("com.renranix.plugin.FullscreenPlugin");
			if (plugin != null) {
				plugin.Call ("SetFullscreen", true);
				plugin.Dispose ();
			}
			if (Utils.autorotateActive)
			{
				Screen.orientation = ScreenOrientation.AutoRotation;
			}
			else
			{
				Screen.orientation = Screen.orientation;
			}
		}
	}
	public void OnApplicationPause(bool pause) {
		Evrerel.NativeLog.Log ("OnApplicationPause " + pause + ", orientation = " + Screen.orientation);
	}
	GooglePlay googlePlay;
	GameObject googlePlayGameObject;
	ShareView shareView;
	Evrerel.SolarWalk.LanguageList _languageList;
	NewMenuView _menuView;
	bool dontShowAds;
	bool _shareViewEnabled;
	public event Action OrientationChanged;
	Evrerel.SolarWalk.SolarWalkSearchProvider _searchProvider;

	/// <summary>
	/// Loads the prefab from Resources under Prefabs/Interface/Buttons, puts it one unit along
	/// negative z from the parent, sets the x and y anchors as a pair and copies the parent's layer
	/// to the whole hierarchy, since camera culling masks filter by layer.
	/// </summary>
	public static Evrerel.Interface.Button CreateButton(string prefab, Evrerel.Interface.Control.anchor anchor_x, Evrerel.Interface.Control.anchor anchor_y, Transform parent, Evrerel.Interface.Button.OnClickDelegate dlg) {
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Interface/Buttons/" + prefab));
		obj.name = prefab;
		Evrerel.Interface.Button _button = obj.GetComponent<Evrerel.Interface.Button>();
		_button.transform.position = parent.position - Vector3.forward;
		_button.transform.parent = parent;
		_button.Anchor = new Evrerel.Interface.Control.anchor[2] { anchor_x , anchor_y };
		_button.OnButtonClick = dlg;
		Utils.SetLayerRecursively(obj, parent.gameObject.layer);
		return _button;
	}

	/// <summary>
	/// Subscribed in Start, so it reacts only to panels loaded after that; each SearchView load
	/// gets a new search provider whose selections go to OnSearchViewItemSelected.
	/// </summary>
	private void HandlePanelLoaded(Panel panel) {
		Evrerel.Interface.SearchView searchView = panel as Evrerel.Interface.SearchView;
		if (null != searchView) {
			_searchProvider = new Evrerel.SolarWalk.SolarWalkSearchProvider();
			_searchProvider.SearchView = searchView;
			_searchProvider.ItemSelected += OnSearchViewItemSelected;
			searchView.SearchProvider = _searchProvider;
		}
	}
	
	/// <summary>
	/// Called from Awake. States.Load must come first, because the audio callbacks and the anaglyph
	/// check for the label read from it. timeManager must be fetched and initialised before
	/// basicControls is built, since that array reads timeManager.timePicker.
	/// </summary>
	public void Init()
	{
		AndroidJavaObject plugin = new AndroidJavaObject ("com.renranix.plugin.FullscreenPlugin");
		if (plugin != null) {
			plugin.Call ("SetFullscreen", true);
		}
		Singleton<Evrerel.Dispatcher>.Instance.Ensure();

		Evrerel.SolarWalk.States.Load();

		Audio.IsSoundsOn = () => { return Evrerel.SolarWalk.States.isSounds; };
		Audio.IsMusicOn = () => { return Evrerel.SolarWalk.States.isMusic;};
		
		
		
		// Panels are registered by type; GetPanel, Open and Close below find them by that same
		// type.
		panelManager.RegisterPanel<Evrerel.Interface.SearchView>("Search/SearchView");
		panelManager.RegisterPanel<Evrerel.SolarWalk.InfoView>("info/InfoView");
		panelManager.RegisterPanel<Evrerel.Interface.Menu.NewMenuView>("Menu/MenuView");
		panelManager.OnPanelDidClose += HandlePanelDidClosed;
		panelManager.OnPanelDidOpen += (obj) => { 
			Evrerel.Analytics.LogScreen((null != obj) ? obj.GetType().ToString() : "null"); };

	
		
		// The share view starts a full design height below its resting place, hidden; Update then
		// moves BorderMin.y toward DesiredShareBorder.
		shareView = ((GameObject)Instantiate(Resources.Load("Prefabs/Interface/ShareView"))).GetComponent<ShareView>();
		shareView.transform.parent = transform;
		shareView.BorderMin.y = -shareView.DesignSize.y;
		// Cancel only clears the visible flag, so the view slides out through Update.
		shareView.OnCancelClick +=  () => 
		{
			Evrerel.Analytics.LogEvent("Share", "Cancel");
			IsShareViewVisible = false;
		};
		
		// OK also snaps the border straight to the hidden place instead of sliding, then shares
		// with the Activity type.
		shareView.OnShareClick += () => 
		{			
			Evrerel.Analytics.LogEvent("Share", "OK");
			IsShareViewVisible = false;
			shareView.BorderMin.y = -shareView.DesignSize.y;
			Share(ShareItemTypes.Activity);					
		};
		

		_searchButton = CreateButton("SearchButton", Evrerel.Interface.Control.anchor.MIN_SIDE, Evrerel.Interface.Control.anchor.MIN_SIDE, _safeZoneControl.transform, OnButtonClick);

		_dynamicLabel = ((GameObject)Instantiate(Resources.Load("Prefabs/Interface/DynamicLabel"))).GetComponent<DynamicLabel>();
		_dynamicLabel.transform.parent = _safeZoneControl.transform;
		_dynamicLabel.LeftButtonClicked = (x) => { OnTargetClick(); };
		_dynamicLabel.RightButtonClicked = (x) => { OnInfoClick(); };
		_dynamicLabel.name =  "BottomDynamicButton";
		if (Evrerel.SolarWalk.States.IsAnaglyphDisplayMode)
		{
			_dynamicLabel.HideRightButton();
		}

		_menuButton = CreateButton("MenuButton", Evrerel.Interface.Control.anchor.MAX_SIDE, Evrerel.Interface.Control.anchor.MIN_SIDE, _safeZoneControl.transform, OnButtonClick);
		timeManager = GetComponent<Evrerel.SolarWalk.TimeManager>();

		// In now mode, a selected artificial satellite whose bookmarked trajectory differs from
		// its current one gets the bookmark back, and the time manager's date limits are reset to
		// that satellite's valid range.
		timeManager.NowChanged += () => { 
			if(SelectedPlanet && SelectedPlanet.IsArtificialSatellite && SelectedPlanet.TrajectoryBookmarkSafe!=null && SelectedPlanet.TrajectoryBookmarkSafe!= SelectedPlanet.Trajectory && timeManager.Now){
				SelectedPlanet.Trajectory = SelectedPlanet.TrajectoryBookmarkSafe;
				timeManager.SetDateLimits(SelectedPlanet.MinValidDate, SelectedPlanet.MaxValidDate);
			}
		};
		timeManager.Init();

		basicControls = new Evrerel.Interface.Control[4] {_menuButton,  _searchButton, timeManager.timePicker, _dynamicLabel};
		Evrerel.SolarWalk.States.OnDisplayModeChanged += HandleDisplayModeChanged;
		Styles.Instance.OnModeChanged += RefreshColors;
		RefreshColors();

		// Built after timeManager.Init, but it does not need the time manager.
		bottomControls = new Evrerel.Interface.Control[3] {_menuButton, _searchButton, _dynamicLabel};
	}

	void Start()
	{
		panelManager.OnPanelLoaded += HandlePanelLoaded;

		RequestNotificationPermission();
		// Screenshot cameras are listed as sky, star, the left and right anaglyph cameras when
		// they exist, then main and HUD.
		Evrerel.Interface.ShareProvider.GetScreenshotCamerasImpl = () =>
		{
			List<Camera> res = new List<Camera>();
			GameObject camera = GameObject.Find("/RealityCamera");
			res.Add(SolarSystem.Instance.SolarCameraManager.SkyCamera);
			res.Add(SolarSystem.Instance.SolarCameraManager.StarCamera);
			Camera anaglyphLeftCamera = SolarSystem.Instance.SolarCameraManager.LeftAnaglyphMainCamera;
			if (anaglyphLeftCamera != null)
			{
				res.Add(anaglyphLeftCamera);
			}
			Camera anaglyphRightCamera = SolarSystem.Instance.SolarCameraManager.RightAnaglyphMainCamera;
			if (anaglyphRightCamera != null)
			{
				res.Add(anaglyphRightCamera);
			}
			res.Add(SolarSystem.Instance.SolarCameraManager.MainCamera);
			res.Add(SolarSystem.Instance.SolarCameraManager.HudCamera);
			return res;
		};
		Evrerel.Interface.ShareProvider.GetSharingMessageLinkImpl = () =>
		{
			return "http://link.example/app";
		};
		// CreateAds destroys any earlier controller first, so a second call does not keep two
		// alive.
		CreateAds();
	}

	void RequestNotificationPermission()
	{
		if (!Singleton<Evrerel.NotificationScript>.Instance.IsRegisteredNotifications)
		{
			Singleton<Evrerel.NotificationScript>.Instance.RegisterForNotifications();
		}
	}

	/// <summary>
	/// Only logs the payload: each key with its value and the value's runtime type name. The
	/// foreach casts each key to string, so a key of any other type throws InvalidCastException.
	/// </summary>
	void PushAcceptedHandler(IDictionary d)
	{
		Debug.Log("OnPushAccepted");
		if (d != null)
		{
			Debug.Log("OnPushAccepted: d != null");
			foreach(string key in d.Keys)
			{
				Debug.Log("OnPushAccepted: Key = " + key + ", Value = " + d[key] + " of type " + d[key].GetType().FullName);
			}			
		}
	}

	/// <summary>
	/// Keeps the same rule as Init: the right (info) button of the label is hidden only in anaglyph
	/// mode.
	/// </summary>
	void HandleDisplayModeChanged()
	{
		SolarSystem.Instance.UpdateDisplayMode();
		if (Evrerel.SolarWalk.States.IsAnaglyphDisplayMode)
		{
			_dynamicLabel.HideRightButton();
		}
		else
		{
			_dynamicLabel.ShowRightButton();
		}
	}

	public void PrepareUI()
	{
		Layout(null);
		ReloadInterface();
	}

	void ResetClickPosition()
	{
		if (SolarSystem.Instance != null)
		{
			SolarSystem.Instance.ResetClickPosition();
		}
	}

	SolarSystem.State SLWState
	{
		get
		{
			return SolarSystem.SLWState;
		}
	}

	Planet SelectedPlanet
	{
		get
		{
			return SolarSystem.CurrentPlanet;
		}
	}

	/// <summary>
	/// Prepare runs before Open so the panel's content is ready when it appears.
	/// </summary>
	public void ShowInfoPanel()
	{
		Evrerel.SolarWalk.InfoView view = panelManager.GetPanel<Evrerel.SolarWalk.InfoView>();
		view.Prepare();
		panelManager.Open<Evrerel.SolarWalk.InfoView>();
	}

	/// <summary>
	/// Closing the info view resumes the time machine paused in OnInfoClick and always tries an
	/// interstitial. Closing any other panel tries one unless dontShowAds is set; that flag is
	/// cleared there, so it skips exactly one ad.
	/// </summary>
	void HandlePanelDidClosed(Panel panel) {
		Evrerel.SolarWalk.InfoView infoView = panel as Evrerel.SolarWalk.InfoView;
		if (null != infoView) {
			SolarSystem.Instance.InfoAppear(false);
			TimeMachineManager.Resume();
			TryToShowInterstitial();
		}
		else {		
			if (dontShowAds)
			{					
				dontShowAds = false;
			}
			else
			{
				TryToShowInterstitial();
			}
		}
	}

	//Target button callback, zoom to selected planet and show its label
	public void OnTargetClick()
	{
		// Nothing happens when no planet is selected, not even the click sound.
		if(SelectedPlanet == null) {
			return;
		}

		Audio.PlayClick();
		Evrerel.Analytics.LogEvent("Click", "Target", SelectedPlanet.transform.name);
		SolarSystem.Instance.SetSelectedPlanet(SelectedPlanet, true, false);
	}

	// Info button callback, show/hide GUI panel with planet parameters
	void OnInfoClick()
	{
		// Ignored unless planet mode is on, no camera animation is pending and no panel is open.
		// The info view is not opened here: SolarSystem.InfoAppear is asked instead, and the time
		// machine stays paused until an InfoView close reaches HandlePanelDidClosed.
		if (!SolarSystem.PlanetModeOn || SolarSystem.CameraAnimatorPending)
		{
			return;
		}
		if (panelManager.IsAnyOpened)
		{
			return;
		}
		
		Audio.PlayClick();
		panelManager.CloseAll();
		
		Evrerel.Analytics.LogEvent("Click", "Info", SelectedPlanet.transform.name);
		SolarSystem.Instance.InfoAppear(true);
		TimeMachineManager.Pause();
	}

	/// <summary>
	/// Shared click handler for both created buttons; the sender is matched by reference.
	/// </summary>
	void OnButtonClick(Evrerel.Interface.Button sender) {
		Audio.PlayClick();
		if (sender == _menuButton) {
			OnMainMenuButtonClick();
		}
		else if (sender == _searchButton) {
			OnSearchButtonClick();
		}
	}

	void OnSearchButtonClick() {
		// When another panel is open the search view is not opened, but the click is still logged.
		if (!panelManager.IsAnyOpened) {
			panelManager.Open<Evrerel.Interface.SearchView>();
		}
		Evrerel.Analytics.LogEvent("Click", "Search");
	}

	void OnMainMenuButtonClick() {
		// The menu and its dictionaries are built on the first menu click only.
		if(_menuView == null)
		{
			Debug.Log("CreateMenu");
			CreateMenu();
		}

		if (!panelManager.IsAnyOpened) {
			panelManager.Open<Evrerel.Interface.Menu.NewMenuView>();
		}
		Evrerel.Analytics.LogEvent("Click", "Menu");
	}

	// Updates the UI tweaks based on the display mode
	public void ReloadInterface()
	{
		Debug.Log("SolarWalkUI ReloadInterface");
		// Anaglyph mode turns on a global shader keyword and sets the global offset to PixelScale;
		// plain mode only turns the keyword off and leaves the offset as it was.
		if (Evrerel.SolarWalk.States.IsAnaglyphDisplayMode)
		{
			Shader.EnableKeyword("ANAGLYPH_3D");
			Shader.SetGlobalFloat("_AnaglyphOffset", PixelScale);
		}
		else
		{
			Shader.DisableKeyword("ANAGLYPH_3D");
		}
		RefreshColors();
	}

	public bool CheckItemAvailability(string itemName) {
		return true;
	}

	/// <summary>
	/// The order must match the category numbers the search view sends: 0 is Solar, 1 Satellites, 2
	/// Stars.
	/// </summary>
	enum SearchViewCategory {
		Solar,
		Satellites,
		Stars
	}

	/// <summary>
	/// The search view is closed even when SolarSystem.Instance is null. For example, categoryNum 1
	/// casts to Satellites and goes to SatelliteSelectedFromSearch; a number such as 5 becomes an
	/// undefined value, is logged as "5" and hits the default branch.
	/// </summary>
	public void OnSearchViewItemSelected(int categoryNum, string itemName) {
		Debug.Log("OnSearchViewItemSelected " + categoryNum + " " + itemName);
		panelManager.Close<Evrerel.Interface.SearchView>();
		if (SolarSystem.Instance != null) {
			SearchViewCategory category = (SearchViewCategory)categoryNum;
			Evrerel.Analytics.LogEvent("Selected-FromSearch", category.ToString(), itemName);
			switch (category) {
			case SearchViewCategory.Solar:
				SolarSystem.Instance.SolarObjectSelectedFromSearch(itemName);
				break;
			case SearchViewCategory.Satellites:
				SolarSystem.Instance.SatelliteSelectedFromSearch(itemName);
				break;
			case SearchViewCategory.Stars:
				SolarSystem.Instance.StarSelectedFromSearch(itemName);
				break;
			default:
				break;
			}
		}
	}

	public bool ShowStoreIfUnavailable(string storeID) {
		return false;
	}

	#region properties

	bool ShowHiSurfaceButton
	{
		get
		{
			return false;
		}
	}

	#endregion

	/// <summary>
	/// Init runs here rather than in Start, so the controls exist before any Start or Update. The
	/// licensing object is created afterwards and hidden from the hierarchy and inspector.
	/// </summary>
	public override void Awake()
	{
		_instance = this;
		Init();		

		googlePlayGameObject = Instantiate(Resources.Load<GameObject>("Prefabs/Licensing/GooglePlay"));
		googlePlay = googlePlayGameObject.GetComponent<GooglePlay>();
		googlePlay.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
		googlePlay.PublicKey_Modulus_Base64 = "YOUR_LICENSE_PUBLIC_KEY_MODULUS_BASE64";
		googlePlay.PublicKey_Exponent_Base64 = "AQAB";
		HardwareInputManager.BackPressed += OnBackButtonPressed;
	}

	public void Update()
	{
		// The app quits when the licensing object has been destroyed, made inactive or had its
		// component disabled; the branches only log which case happened.
		if (googlePlayGameObject == null || !googlePlayGameObject.activeInHierarchy || !googlePlay.enabled)
		{
			if (googlePlayGameObject == null)
			{
				Debug.Log("Quit 1");
			}
			else if (!googlePlayGameObject.activeInHierarchy)
			{
				Debug.Log("Quit 2");
			}
			else if (!googlePlay.enabled)
			{
				Debug.Log("Quit 3");
			}
			Debug.Log("Quit from update");
			Application.Quit();
		}

		// A queued alert runs once, on the next frame, and is then cleared.
		if (showAlertDelayed != null)
		{
			showAlertDelayed();
			showAlertDelayed = null;
		}		

		Layout(null);

		bool noControlsPlease = panelManager.IsAnyOpened || panelManager.IsAnyAnimating;
		// The alpha moves toward 0 or 1 with a step of deltaTime / 0.5, which is about 0.033 at 60
		// fps. Mouse input follows only while alpha is above 0.5, and a control is deactivated
		// only once its alpha reaches 0.
		foreach (Evrerel.Interface.Control control in basicControls)
		{
			Evrerel.MathLib.MathEx.go_to(ref control.alpha, (noControlsPlease || hideInterface) ? 0 : 1, Time.deltaTime / 0.5f);
			control.MouseControl = control.alpha > 0.5f;
			bool active = control.alpha > 0;
			control.SetActive(active);
		}

		if (shareView != null)
		{
			// The step is twice the design height times deltaTime, which covers a full height in
			// half a second.
			float speed = shareView.DesignSize.y * Time.deltaTime * 2;
			MathEx.go_to(ref shareView.BorderMin.y, DesiredShareBorder, speed);
		}

		foreach (Evrerel.Interface.Control control in bottomControls)
		{
		 	if(control != null)
			{
				// Bottom controls lift by the share view's visible height, or by 0 when there is
				// no share view.
				control.BorderMin.y = shareView != null ? shareView.VisibleSize : 0;
			}
		}

		timeManager.Now = Evrerel.SolarWalk.States.isNow;
		// The spinner is shown only when its picker is open, no panel is open or animating, and
		// the interface is not hidden. It slides between 0 and minus its width plus the safe
		// zone's right border, over about half a second.
		bool time_picker_active = !noControlsPlease && !hideInterface && timeManager.timePicker.Opened;
		float distanceTime = timeManager.timeSpinner.DesignSize.x + _safeZoneControl.BorderMax.x;
		float speedTime = distanceTime * Time.deltaTime / 0.5f;
		// For example, a 1080 pixel wide screen with PixelScale 3 gives a caption limit of 120.
		_dynamicLabel.CaptionLimit = Screen.width / PixelScale / 3;
		MathEx.go_to(ref timeManager.timeSpinner.BorderMax.x, time_picker_active ? 0 : -distanceTime, speedTime);
		
		// Star labels and planet captions take the menu button's alpha, so they fade with the
		// interface.
		SolarSystem.Instance.StarLabels.InterfaceAlpha = basicControls[0].alpha;
		foreach(Planet p in SolarSystem.Instance.AllPlanets)
		{
			if(p != null)
			{
				p.CaptionColor.a = basicControls[0].alpha;
			}
		}
	}

	public void RefreshColors() {
		UIUtils.ColorizeRecursively(transform, Styles.Instance.ColorByKey);
	}
	public override void OnEnd()
	{
	}

	/// <summary>
	/// State chenger after mouse button down event.
	/// </summary>
	public void SolarSystemTouchBegin()
	{
		// A touch while the interface is hidden or a panel is open shows the interface again, and
		// touchUsed stops the matching click from hiding it.
		if (hideInterface || panelManager.IsAnyOpened)
		{
			hideInterface = false;
			touchUsed = true;
		}
	}

	/// <summary>
	/// Every touch end closes all panels and resets touchUsed.
	/// </summary>
	public void SolarSystemTouchEnd()
	{
		panelManager.CloseAll();
		touchUsed = false;
	}

	bool hideHiSurfaceButton;
	/// <summary>
	/// Set by SolarSystemClicked and cleared by SolarSystemTouchBegin; Update fades the basic
	/// controls to 0 while it is set.
	/// </summary>
	bool hideInterface;
	bool touchUsed;
	public void SolarSystemClicked()
	{
		if (!touchUsed)
		{
			if (!hideInterface)
			{
				hideInterface = true;
			}
		}
	}
	#region SLW functions
	
	public void UpdateDynamicLabel(string s)
	{
		_dynamicLabel.Caption = s;
	}
	#endregion

	public ShareView ShareView
	{
		get
		{
			return shareView;
		}
	}

	bool IsShareViewVisible
	{
		get 			
		{
			return _shareViewEnabled;
		}
		set
		{
			// Only a change from false to true sets dontShowAds; setting true again while already
			// visible leaves the flag alone.
			if (value && value != _shareViewEnabled)
			{
				dontShowAds = true;
			}
			_shareViewEnabled = value;
		}
	}

	/// <summary>
	/// The target is 0, fully shown, only when the view is marked visible, no panel is animating
	/// and none is open; otherwise it is minus the design height. For example, a height of 200
	/// gives -200. With no share view the target is 0.
	/// </summary>
	public float DesiredShareBorder
	{
		get
		{
			if (shareView == null) {
				return 0;
			}
			return IsShareViewVisible && !panelManager.IsAnyAnimating ? (!panelManager.IsAnyOpened ? 0 : -shareView.DesignSize.y) : -shareView.DesignSize.y;
		}
	}

	void ShowShareView()
	{
		// Panels are closed first because DesiredShareBorder keeps the view hidden while any panel
		// is open.
		panelManager.CloseAll();
		IsShareViewVisible = true;
		shareView.alpha = 1f;
	}

	/// <summary>
	/// A finalizer runs only when the garbage collector reclaims the object, not when Unity
	/// destroys the component.
	/// </summary>
	~SolarWalkUI()
	{
		Debug.Log("SolarWalkUI destructor");
	}

	/// <summary>
	/// Relies on Start having run: ads and _dynamicLabel must exist. The session length is saved
	/// before the ads controller is destroyed.
	/// </summary>
	public void OnDestroy() {
		ads.SaveSessionLength();
		panelManager.OnPanelLoaded -= HandlePanelLoaded;

		Evrerel.SolarWalk.States.OnDisplayModeChanged -= HandleDisplayModeChanged;
		Styles.Instance.OnModeChanged -= RefreshColors;
		HardwareInputManager.BackPressed -= OnBackButtonPressed;
		_dynamicLabel.LeftButtonClicked = null;
		_dynamicLabel.RightButtonClicked = null;

		Evrerel.Interface.MouseManager.UnregisterAll();

		basicControls = null;
		
		_instance = null;

		timeManager = null;
		DestroyAds();
	}

	public void OnOrientationChanged()
	{
		panelManager.UpdatePanels();
	}
	/// <summary>
	/// The alert manager gets the back press first, then the panel manager; the app quits only when
	/// both return false.
	/// </summary>
	void OnBackButtonPressed() {
		if (!AlertManagerInstance.OnBackButtonPressed() && !panelManager.OnBackButtonPressed())
		{
			Application.Quit();
		}
	}

	#region Ads

	public bool AdsSupported {
		get {
			return true;
		}
	}

	Evrerel.Service.InterstitialsController ads;
	
	void CreateAds() {
		DestroyAds();
		// The controller gets a delegate rather than a value, so it reads AdsSupported again
		// whenever it calls it.
		ads = new Evrerel.Service.InterstitialsController(() => AdsSupported, "http://ads-db.example/ads");
	}

	void DestroyAds() {
		if (null != ads)
		{
			ads.Destroy();
		}
	}

	void TryToShowInterstitial() {
		ads.TryToShowInterstitial("Interstitial");
	}

	#endregion

	#region Menu

	string MenuPath {
		get {
			return Path.Combine(Application.streamingAssetsPath, "menu.json");
		}
	}

	/// <summary>
	/// Pairs a getter with a setter for one menu value. The string entries have a null setter, so
	/// they are meant to be read only.
	/// </summary>
	public class MenuParameter<T> {
		public MenuParameter(Func<T> getter, Action<T> setter) {
			Getter = getter;
			Setter = setter;
		}

		public Func<T> Getter {
			get;
			private set;
		}

		public Action<T> Setter {
			get;
			private set;
		}
	}

	Dictionary<string, MenuParameter<bool>> _boolParameters;
	Dictionary<string, MenuParameter<string>> _stringParameters;
	Dictionary<string, MenuParameter<float>> _floatParameters;
	Dictionary<string, Action<string>> _menuActions;
	
	/// <summary>
	/// The dictionary keys are the names the menu view passes back through IMenuController.
	/// _menuView is assigned only at the end, after the dictionaries, and then gets this object as
	/// its controller together with the menu.json path.
	/// </summary>
	void CreateMenu() {
		_boolParameters = new Dictionary<string, MenuParameter<bool>> {
			{ "Sound", new MenuParameter<bool>(() => Evrerel.SolarWalk.States.isSounds, x => SetIsSoundEnabled(x)) },
			{ "Music", new MenuParameter<bool>(() => Evrerel.SolarWalk.States.isMusic, x => SetIsMusicEnabled(x)) },
			{ "Orrery", new MenuParameter<bool>(() => Evrerel.SolarWalk.States.isOrreryMode, x => SetIsOrreryMode(x)) },
			{ "Anaglyph", new MenuParameter<bool>(() => Evrerel.SolarWalk.States.IsAnaglyphDisplayMode, x => SetIsAnaglyphMode(x)) },
		};

		_stringParameters = new Dictionary<string, MenuParameter<string>> {
			{ "Language", new MenuParameter<string>(() => GetLanguageName(), null) },
			{ "LanguageComment", new MenuParameter<string>(() => GetLanguageComment(), null) },
		};

		_floatParameters = new Dictionary<string, MenuParameter<float>> {
		};

		_menuActions = new Dictionary<string, Action<string>> {
			{ "OpenItem", x => {
					if (_menuView == null)
					{
						CreateMenu();
					}

					Evrerel.Analytics.LogEvent("Menu", "OpenItem", (x != null) ? x : "null");
					_menuView.OpenItem(x);
				}
			},
			{ "OpenUrl", x => { Evrerel.Analytics.LogEvent("Menu", "OpenURL", x); OpenUrl(x); } },
			{ "OpenMarket", x => { Evrerel.Analytics.LogEvent("Menu", "OpenMarket", x); Market.OpenMarket(x, true, Evrerel.AppIdentifier.ApplicationIdentifier, "menu"); } },
			{ "Share", x => { Evrerel.Analytics.LogEvent("Menu", "Share"); ShowShareView(); } },
			{ "Rate", x => { Evrerel.Analytics.LogEvent("Menu", "Rate"); Market.OpenMarket(Versions.BundleId); } },
			{ "RateWithValue", x => 
				{
					Evrerel.Analytics.LogEvent("Menu", "RateWithValue", (x != null) ? x : "null");
					// Convert.ToInt32 turns null into 0 and throws FormatException on text that is
					// not a number; for example, "4" gives 4.
					int rating = Convert.ToInt32(x);
					alertManager.RateResultWithValue(rating);
				}
			},
			{ "SendFeedback", _ => {Evrerel.Analytics.LogEvent("Menu","Feedback") ; SendFeedback(); } },
			{ "OpenLanguage", _ => {OpenLanguage(); } },
		};

		_menuView = panelManager.GetPanel<NewMenuView>();
		_menuView.Init(this, MenuBuilder.Instance, MenuPath);
		CreateLanguageList();
	}

	void CreateLanguageList()
	{
		_languageList = new GameObject("LanguageList").AddComponent<Evrerel.SolarWalk.LanguageList>();
		NavigationBar titleBar = Utils.CreateComponent<NavigationBar>("Prefabs/Interface/TitleBar");
		// The language list becomes the menu's "Language" child item, which OpenLanguage opens by
		// that name.
		_menuView.AddChild("Language", _languageList, titleBar);
	}

	/// <summary>
	/// Localize returning the key unchanged is taken as a missing entry. For example, "pt-BR" first
	/// tries "language_pt-BR" and then falls back to "language_pt". The active language must be at
	/// least two characters long, or Substring throws.
	/// </summary>
	string GetLanguageName() {
		string key = "language_" + Localization.activeLanguage;
		string name = Localization.Localize(key);
		if (name == key) {
			name = Localization.Localize("language_" + Localization.activeLanguage.Substring(0, 2));
		}
		return name;
	}

	string GetLanguageComment() {
		return Localization.Localize("SETTINGS_LANGUAGE_COMMENT");
	}

	void OpenLanguage() {
		_menuView.OpenItem("Language");
		_languageList.Set();
	}

	void SetIsSoundEnabled(bool value) {
		Evrerel.Analytics.LogEvent("Menu", "Settings", "Sound");
		Evrerel.Analytics.LogEvent("Settings", "Sound", value.ToString());
		Evrerel.SolarWalk.States.isSounds = value;
	}

	/// <summary>
	/// The value is only logged; the view mode is toggled, so the menu shows whatever the getter
	/// reads afterwards.
	/// </summary>
	void SetIsOrreryMode(bool value) {
		Evrerel.Analytics.LogEvent("Menu", "Settings", "Orrery");
		Evrerel.Analytics.LogEvent("Settings", "Orrery", value.ToString());
		SolarSystem.TryToToggleViewMode();
	}

	void SetIsAnaglyphMode(bool value) {		
		Evrerel.Analytics.LogEvent("Menu", "Settings", "Anaglyph");
		Evrerel.Analytics.LogEvent("Settings", "Anaglyph", value.ToString());
		Evrerel.SolarWalk.States.displayMode = value ? Evrerel.SolarWalk.States.DisplayMode.Anaglyph : Evrerel.SolarWalk.States.DisplayMode.Plain;
	}

	void SetIsMusicEnabled(bool value) {
		Evrerel.Analytics.LogEvent("Menu", "Settings", "Music");
		Evrerel.Analytics.LogEvent("Settings", "Music", value.ToString());
		Evrerel.SolarWalk.States.isMusic = value;
	}

	void SendFeedback() {
		Sharing.Instance.ShareEmail(Evrerel.Device.GetDeviceDescription(), null, "Support", "support@company.example");
	}

	#region IMenuController implementation

	bool IMenuController.GetBoolean(string name) {
		return GetParameter(name, _boolParameters);
	}

	void IMenuController.SetBoolean(string name, bool value) {
		SetParameter(name, value, _boolParameters);
	}

	string IMenuController.GetString(string name) {
		return GetParameter(name, _stringParameters);
	}

	void IMenuController.SetString(string name, string value) {
		SetParameter(name, value, _stringParameters);
	}

	float IMenuController.GetFloat(string name) {
		return GetParameter(name, _floatParameters);
	}

	void IMenuController.SetFloat(string name, float value) {
		SetParameter(name, value, _floatParameters);
	}

	/// <summary>
	/// An unknown action name throws InvalidOperationException rather than being ignored.
	/// </summary>
	void IMenuController.PerformAction(string name, string parameter) {
		Action<string> action = _menuActions.GetOrElse(name, null);
		if (action != null) {
			action(parameter);
		}
		else {
			throw new System.InvalidOperationException("Invalid menu action: " + name);
		}
	}

	void IMenuController.PlayClick() {
		Audio.PlayClick();
	}

	bool IMenuController.IsItemEnabled(string name) {
		return true;
	}

	/// <summary>
	/// Shared by the three typed getters; an unknown name throws InvalidOperationException.
	/// </summary>
	T GetParameter<T>(string name, Dictionary<string, MenuParameter<T>> parameters) {
		MenuParameter<T> parameter = parameters.GetOrElse(name);
		if (parameter != null) {
			return parameter.Getter();
		}
		else {
			throw new System.InvalidOperationException("Invalid menu parameter: " + name);
		}
	}

	/// <summary>
	/// Bool and string changes persist States at once, but float changes are not saved.
	/// _floatParameters is empty, so any float name throws.
	/// </summary>
	void SetParameter<T>(string name, T value, Dictionary<string, MenuParameter<T>> parameters) {
		MenuParameter<T> parameter = parameters.GetOrElse(name);
		if (parameter != null) {
			parameter.Setter(value);
			if (typeof(T) != typeof(float)) {
				Evrerel.SolarWalk.States.Save();
			}
		}
		else {
			throw new System.InvalidOperationException("Invalid menu parameter: " + name);
		}
	}

	void OpenUrl(string url) {
		Application.OpenURL(url);
	}

	bool IMenuController.PerformResultAction(string name, string parameter) {
		return true;
	}

	public float DefaultItemHeight {
		get {
			return 56;
		}
	}

	bool? IMenuController.ItemHasSeparator(string name) {
		return null;
	}

	public float DefaultSectionHeaderHeight { 
		get {
			return 28;
		}
	}

	/// <summary>
	/// Returns a default range for every name, and SetFloatRange ignores what it is given.
	/// </summary>
	public Evrerel.FloatRange GetFloatRange(string name) {
		return new Evrerel.FloatRange();
	}

	public void SetFloatRange(string name, Evrerel.FloatRange value) {
	}

	bool IMenuController.UseDefaultRootTitleBar { 
		get { return true; }
	}

	#endregion

	#endregion

	#region Share

	void Share(string shareTypeString) {
		Share(StringToShareType(shareTypeString));
	}

	/// <summary>
	/// The screenshot is captured into persistentDataPath as screenshot.png by a coroutine. Only
	/// the Activity type shares anything, waiting on that file through actionWithScreenshot; other
	/// types are only logged. customMessage, when given, replaces the formatted text.
	/// </summary>
	public void Share(ShareItemTypes type, string signatureMessage = null, string customMessage = null){

		String message = Localization.Localize ("FACEBOOK_NAME", "share");
		String screenshotPath = Path.Combine (Application.persistentDataPath, "screenshot.png");

		Sharing.screenshotCameras = ShareProvider.GetScreenshotCameras ();
		Camera p = GameObject.Find("HudCamera").GetComponent<Camera>();

		StartCoroutine (Sharing.CaptureScreenshot (cam => {}, cam => {}, screenshotPath, 0, 0));
		switch (type) {
		case ShareItemTypes.Activity:
			Evrerel.Analytics.LogEvent("Share", "Activity");
			message = customMessage == null ? FormatSharingMessage (message) : customMessage;

			StartCoroutine (Sharing.actionWithScreenshot (() => {
				Sharing.Instance.ShareActivity(message, Localization.Localize("EmailSubject", "share"), null, "#solarwalk", screenshotPath, "image/png");
			}, screenshotPath));
			break;
			
		}
		Debug.Log("Share: " + type);
	}

	/// <summary>
	/// The result always starts from the SHARE_MESSAGE_SOLARWALK2 text, whatever is passed in; the
	/// link is appended after a space only when it is not empty.
	/// </summary>
	string FormatSharingMessage(string message) {
		message = Localization.Localize("SHARE_MESSAGE_SOLARWALK2", "share");

		string link = Evrerel.Interface.ShareProvider.GetSharingMessageLink();
		if (link.Length > 0) {
			message = message + " " + Evrerel.Interface.ShareProvider.GetSharingMessageLink();
		}
		return message;
	}

	/// <summary>
	/// Maps the lowercase names to share types; any other string, null included, throws
	/// InvalidOperationException.
	/// </summary>
	ShareItemTypes StringToShareType(string shareTypeString) {
		switch (shareTypeString) {
		case "mail":
			return ShareItemTypes.Email;
		case "twitter":
			return ShareItemTypes.Twitter;
		case "facebook":
			return ShareItemTypes.Facebook;
		case "instagram":
			return ShareItemTypes.Instagram;
		case "gallery":
			return ShareItemTypes.Gallery;
		case "activity":
			return ShareItemTypes.Activity;
		default:
			throw new System.InvalidOperationException("Invalid share item type: " + shareTypeString);
		}
	}
	#endregion
}
