/*
 * Runs the information panel for the object shown in the scene: a navigation bar with back and
 * share buttons, a scrolling menu of section buttons, a sliding panel with the chosen section's
 * text, table, gallery or web page, and a fact or rating strip along the bottom. UpdateOnEnabled
 * fills everything from the InfoProvider singleton, and a menu tap flows through OnButtonClick and
 * MenuButtonClicked, which pick the content object and move the slider through its SliderState
 * transitions. OnLayout recomputes positions from shared progress values: the slider animation,
 * _appearanceProgress (which folds in the object-switch animation), and the fact and rate
 * progress. Changing objects fades the panel out, changes the provider's object, calls Prepare,
 * and fades back in through ShowPanel once the camera is done.
 */
using System;
using System.Collections.Generic;
using Evrerel.Interface;
using Evrerel.MathLib;
using UnityEngine;

namespace Evrerel.SolarWalk
{
	public class InfoView:Panel
	{
		/// <summary>
		/// Raised with the menu button name, such as "MenuGallery", when a section is opened, and
		/// with null when RollBack leaves the current object.
		/// </summary>
		public delegate void OnInfoItemOpenDelegate(string infoItem);
		public OnInfoItemOpenDelegate OnInfoItemOpen;

		/// <summary>
		/// Height of one menu button; MenuLayout spaces buttons by this plus a 2-unit gap.
		/// </summary>
		private const int menuItemHeight = 50;
		/// <summary>
		/// Duration in seconds for the slider, fact, rate and object-switch animations whenever
		/// they animate.
		/// </summary>
		private const float animationDuration = 0.30f;
		/// <summary>
		/// Seconds after the last camera action during which the fact and rate strips are driven
		/// out of view.
		/// </summary>
		private const float infoTouchTimeLimit = 2f;
		private const float sliderPanelOpenBorderLandscape = 58f;
		private const float sliderPanelOpenBorderPortrait = 88f;
		
		/// <summary>
		/// Arrow rotation in degrees for the selected menu button while the slider is opened or
		/// opening; OnLayout sets 180 in landscape and 90 in portrait, and sets arrowAngleClosed to
		/// 0 or 270.
		/// </summary>
		private float arrowAngleOpened = 180f;
		private float arrowAngleClosed;
		
		/// <summary>
		/// Subtracted in OnLayout from the slider's size and from the top offsets of the slider and
		/// portrait menu next to the navigation bar.
		/// </summary>
		public float BorderOverlay;
		/// <summary>
		/// Set once the wiki URL is loaded; Prepare clears it so the next "MenuWiki" tap loads the
		/// page for the new object.
		/// </summary>
		private bool wikiLoaded;
		
		private Evrerel.Interface.Control navigationBar;
		[SerializeField]
		private Control navigationBarSafeZoneControl;
		
		 
		private Evrerel.Interface.Control sliderPanel;
		private Evrerel.Interface.Control sliderLandscape;
		private Evrerel.Interface.Control sliderPortrait;
		
		
		
		private Evrerel.Interface.Control menuPanel;
		[SerializeField]
		private Control menuPanelFadeIcons;
		private Evrerel.Interface.Control menuLandscape;
		private Evrerel.Interface.Control menuPortrait;
		
		
		private Evrerel.Interface.Control mainView;
		private Evrerel.Interface.Control mainLandscape;
		private Evrerel.Interface.Control mainPortrait;
	
		[SerializeField]
		private Control menuPanelSafeZoneControl;
		[SerializeField]
		private Control factView;
		[SerializeField]
		private Control factViewSafeZoneControl;
		private RateView rateView;
		 
		private ScrollView menuScrollView;
		
		 
		private Evrerel.Interface.SpriteText navigationTitle;
		private Evrerel.Interface.Sprite factShadow;
		
		/// <summary>
		/// The content child of the main view's SafeZone that UpdateSliderActiveView keeps active;
		/// null deactivates every content child.
		/// </summary>
		private GameObject activeSliderGameObject;
		/// <summary>
		/// Offsets that SliderLayout interpolates between: 0 is fully open, and the negative panel
		/// width (landscape) or height (portrait) is fully out of view.
		/// </summary>
		private float sliderPosBegin;
		private float sliderPosEnd;
		
		/// <summary>
		/// Set by SliderLayout; the fact and rate strips are kept out of view in proportion to it.
		/// </summary>
		private float sliderProgress;
		 
		private GalleryVList galleryVList;
		private BigGalleryView bigGalleryView;
		private TextList genInfoList;
		private TextList interiorList;
		private TextList mythList;
		private TableList tableList;
		private Evrerel.Interface.Control atlasView;
		private Evrerel.Interface.Control missionView;
		private ClippingPanel clippingPanel;
		
		private Evrerel.Interface.WebView webWiki;
		 
		
		private Evrerel.Interface.SpriteText factText;
		/// <summary>
		/// Design height from the scene, used as the minimum fact view height however short the
		/// text is.
		/// </summary>
		private float defaultFactViewHeight;
		/// <summary>
		/// Visibility of the fact and rating strips, where 1 is fully shown and 0 fully out of
		/// view; Prepare resets both to 1.
		/// </summary>
		private float factProgress = 1f;
		private float rateProgress = 1f;
		
		/// <summary>
		/// The web views that Update, OnDisableImplEvrerel and DidClose show, hide or deactivate
		/// together; Awake adds only webWiki.
		/// </summary>
		private List<Evrerel.Interface.WebView> webViewList = new List<Evrerel.Interface.WebView>();
		
		/// <summary>
		/// switchAnimation moves the slider; switchObjectAnimation fades the whole panel when the
		/// shown object changes, and its Current scales _appearanceProgress.
		/// </summary>
		private AnimatedFloat switchAnimation = new AnimatedFloat();
		private AnimatedFloat factAnimation = new AnimatedFloat();
		private AnimatedFloat rateAnimation = new AnimatedFloat();
		private AnimatedFloat switchObjectAnimation = new AnimatedFloat();
		
		/// <summary>
		/// Visible menu buttons keyed by their index in infoProvider.availableItems; because the
		/// dictionary is sorted, MenuLayout places them in that order.
		/// </summary>
		private SortedDictionary<int, GameObject> menuDict = new SortedDictionary<int, GameObject>();
		
		/// <summary>
		/// Product of the panel's own appearance state and switchObjectAnimation.Current; at 0
		/// every part is moved off screen, and at 1 every part is in place.
		/// </summary>
		private float _appearanceProgress = 0;
	
		/// <summary>
		/// Name of the selected menu button, such as "MenuGenInfo", and empty after UpdateOnEnabled
		/// or DidClose. prevItem keeps the one before it, so MenuButtonClicked can skip the hide
		/// animation when nothing was selected.
		/// </summary>
		private string selectedItem;
		private string prevItem;
		
		/// <summary>
		/// Size for which OnLayout last rebuilt anchors and sizes; any change, such as a rotation,
		/// triggers the rebuild.
		/// </summary>
		private Vector2 infoSize = Vector2.zero;
		
		private SliderState sliderState;
		
		private InfoProvider infoProvider = InfoProvider.Instance;
		 
		private Button backButton;
		
		/// <summary>
		/// Completion kept by RollBack until ShowPanel calls it with false after the new object's
		/// panel has appeared.
		/// </summary>
		private Action<bool> rollBackCompletion;
		
		/* MonoBehavioour methods */
		
		private void Start(){
			// Runs after Awake, which has already looked up the navigation bar that DoInit uses.
			DoInit ();
			OnEnableImplEvrerel();
		}

		private void DoInit(){
			
			// hide menu object information on start
			switchObjectAnimation.StartAnimation(1f, 1f, Curve.Linear, 0f);
			
			//Navigation Bar
			backButton = navigationBar.GetChild<Button>("SafeZone/BackButton");
			backButton.OnButtonClick = BackButonClick;
			Button buttonShare = navigationBar.GetChild<Button>("SafeZone/ShareButton");
			buttonShare.OnButtonClick = delegate(Button a) {
				Audio.PlayClick();
				SolarWalkUI.Instance.Share(ShareItemTypes.Activity, null, null);
			};
			
			navigationBar.SetActive(true);
		}
		
		private void BackButonClick(Button who)
		{
			// Taps are ignored while the panel, slider or camera is moving, so a second RollBack
			// cannot replace a pending OnFinish handler.
			if (switchObjectAnimation.Processing || switchAnimation.Processing || infoProvider.CameraAnimationProcessing) {
				return;
			}
			Audio.PlayClick();
			
			// Only a true completion closes the panel, and it comes when RemoveInfoObject reports
			// no change. A false one comes from ShowPanel after the previous object is shown, and
			// the panel stays open.
			RollBack (delegate(bool x) {
				if (x) {
					Opened = false;				
				}
			});
		}
		
		/// <summary>
		/// Fades the panel out, then steps back one object in the provider. If RemoveInfoObject
		/// reports a change, Prepare refills the panel and completion is kept until ShowPanel,
		/// which runs when the camera finishes, fades the panel back in and calls it with false;
		/// otherwise completion is called with true at once.
		/// </summary>
		private void RollBack(Action<bool> completion) {
			// Cleared first so that a completion kept from an earlier roll cannot fire for this
			// one.
			rollBackCompletion = null;
			switchObjectAnimation.OnFinish = delegate {
				if(OnInfoItemOpen != null){
					OnInfoItemOpen(null);
				}
				bool roll = infoProvider.RemoveInfoObject();
				if (roll) {
					rollBackCompletion = completion;
					infoProvider.ShowPanelOnCameraAnimationDone += ShowPanel;
					Prepare();
				} else if (completion != null) {
					completion(true);
				}
				// The handler detaches itself so later runs of switchObjectAnimation do not repeat
				// the roll.
				switchObjectAnimation.OnFinish = null;
			};
			switchObjectAnimation.StartAnimation(0f, 1f, Curve.NonLinear, animationDuration);	
		}
		
		/// <summary>
		/// Rolls back repeatedly: each false completion starts another RollBack until
		/// RemoveInfoObject returns false, and that true completion closes the panel. If
		/// RemoveInfoObject returns true twice and then false, two fade-out and fade-in cycles run
		/// before the close.
		/// </summary>
		public void ExternalClose()
		{
			if (switchObjectAnimation.Processing || switchAnimation.Processing || infoProvider.CameraAnimationProcessing) {
				return;
			}
			
			// Declared before it is assigned so that the delegate can pass itself to RollBack.
			Action<bool> completion = null;
			completion = delegate(bool x) {
				if (x) {
					Opened = false;	
				} else {
					RollBack (completion);
				}
			};
			RollBack (completion);
		}
		
		/// <summary>
		/// Registers with the provider before base.Awake, then finds the child controls, moves the
		/// title and nav buttons under the SafeZone, adds shadows, wires menu, list and fact taps,
		/// and calls infoProvider.Init last, after every field is assigned.
		/// </summary>
		public override void Awake()	{	
		
			infoProvider.MainInfoView = this;
						
			base.Awake();
			
			navigationBar = GetChild<Control>("NavigationBar");
			SafeZoneControl safeZone = navigationBar.GetChild<SafeZoneControl>("SafeZone");
						
			navigationBar.GetComponent<NavigationBar>().ForceInit();
			
			// The title, back and share controls are moved into the SafeZone, which is why DoInit
			// looks them up as "SafeZone/BackButton" and "SafeZone/ShareButton".
			navigationTitle = navigationBar.transform.Find("InfoTitle").GetComponent<SpriteText>();
			navigationTitle.transform.SetParent(safeZone.transform);
			
			navigationBar.transform.Find("BackButton").GetComponent<Transform>().SetParent(safeZone.transform);
			navigationBar.transform.Find("ShareButton").GetComponent<Transform>().SetParent(safeZone.transform);
			
			GameObject navShadow = (GameObject)Instantiate(Resources.Load("Prefabs/Interface/PanelShadowVertical"));
			navShadow.transform.parent = navigationBar.gameObject.transform;
			navShadow.transform.localPosition = new Vector3(0,0,100);
 			
			menuPanel = GetChild<Control>("PanelMenu");
			menuScrollView = menuPanel.GetChild<ScrollView>("SafeZone/MenuScrollView");
						
			
			menuLandscape = menuPanel.GetChild<Control>("BackViewLandscape");
			GameObject menuShadowLandscape = (GameObject)Instantiate(Resources.Load("Prefabs/Interface/PanelShadow"));
			menuShadowLandscape.transform.parent = menuLandscape.gameObject.transform;
			menuShadowLandscape.transform.localPosition = new Vector3(0,0,100);
			
			
			menuPortrait = menuPanel.GetChild<Control>("BackViewPortrait");
			GameObject menuShadowPortrait = (GameObject)Instantiate(Resources.Load("Prefabs/Interface/PanelShadowVertical"));
			menuShadowPortrait.transform.parent = menuPortrait.gameObject.transform;
			menuShadowPortrait.transform.localPosition = new Vector3(0,0,100);
			
			GameObject factShadowGO = (GameObject)Instantiate(Resources.Load("Prefabs/Interface/PanelShadowVertical"));
			factShadowGO.transform.parent = factView.gameObject.transform;
			factShadowGO.transform.localPosition = new Vector3(0,0,100);
			factShadowGO.transform.localEulerAngles = new Vector3(0,0,180);
			factShadow = factShadowGO.GetComponent<Evrerel.Interface.Sprite>();
			// The shadow is rotated 180 degrees, stretched across the width and pinned to the max
			// vertical side, with its vertical borders swapped to suit the new anchor.
			factShadow.Anchor = new Control.anchor[]{ Control.anchor.BOTH_SIDE, Control.anchor.MAX_SIDE};
			factShadow.BorderMax.y = factShadow.BorderMin.y;
			factShadow.BorderMin.y = 0f;
			
			rateView = GetChild<RateView>("RateView");
			// A submitted rating triggers a full refresh, which chooses between the rate and fact
			// strips again.
			rateView.OnSubmit = UpdateOnEnabled;
			
			factText = factView.GetChild<SpriteText>("SafeZone/text");
			
			// Tapping the fact strip shows another fact, or acts as the back button when the
			// object is locked.
			factView.gameObject.GetComponent<Button>().OnButtonClick += delegate(Button a) {
				if (infoProvider.ObjectLocked()) {
					OnUnlockClick(factView);
				} else {
					factText.Text = infoProvider.GetFact();
				}
			};
			defaultFactViewHeight = factView.DesignSize.y;
			
			 
		//	horizontal case
			
		//	control for slider
			sliderPanel = GetChild<Control>("PanelSlider");
		
			sliderLandscape = sliderPanel.GetChild<Control>("BackViewLandscape");
			sliderPortrait = sliderPanel.GetChild<Control>("BackViewPortrait");
		//	end of horizontal case	
		
		//	panel with content
			
			mainView = sliderPanel.GetChild<Control>("SafeZone/MainView");
			mainLandscape = mainView.GetChild<Control>("BackViewLandscape");
			mainPortrait = mainView.GetChild<Control>("BackViewPortrait");
			
			clippingPanel = mainView.GetChild<ClippingPanel>("SafeZone/GalleryListClippingPanel");
			
			// Each scroll child whose name starts with "Menu" is a section button; its name
			// without that prefix is the item key used by infoProvider.
			foreach (Transform child in menuScrollView.transform) 
			{
				GameObject obj = child.gameObject;				
				
				if (obj.name.StartsWith("Menu")) {
					obj.GetComponent<Button>().OnButtonClick += new Button.OnClickDelegate (OnButtonClick);
				}				
			}	
				
			genInfoList = mainView.GetChild<TextList>("SafeZone/TextList");
			mythList = mainView.GetChild<TextList>("SafeZone/MythList");	
			tableList = mainView.GetChild<TableList>("SafeZone/TableList");
			interiorList = mainView.GetChild<TextList>("SafeZone/InteriorList");
			
			// A tap inside a list sends that list's own menu name, which OnButtonClick treats as a
			// repeat selection, so it toggles the slider between opened and closed.
			genInfoList.OnItemClickAction += delegate() {
				OnButtonClick("MenuGenInfo");
			};
			
			mythList.OnItemClickAction += delegate() {
				OnButtonClick("MenuMyth");
			};
			
			tableList.OnItemClickAction += delegate() {
				OnButtonClick("MenuFigures");
			};
			
			interiorList.OnItemClickAction += delegate() {
				OnButtonClick("MenuInterior");
			};
			
			webWiki = mainView.GetChild<WebView>("SafeZone/WebWiki");
			
			webViewList.Add(webWiki);
			
			foreach (WebView wv in webViewList) {
				WebViewInit(wv);
			}
			
			 
			galleryVList = mainView.GetChild<GalleryVList>("SafeZone/GalleryList");
			galleryVList.pictureProvider = infoProvider.infoGalleryProvider;
			galleryVList.SetActive(false);
				
			bigGalleryView = GetChild<BigGalleryView>("BigGallery");
			bigGalleryView.transform.parent = base.transform;
			bigGalleryView.ImageScaleMode = Evrerel.Interface.ScaleMode.ASPECT_FILL_TO_FIT;
			if (bigGalleryView != null) {
				bigGalleryView.SetActive(false);
				bigGalleryView.PictureProvider = infoProvider.infoGalleryProvider;
				bigGalleryView.CloseDelegate = HideBigGallery;
			}
			
			ShortFactsLayout();
			RateLayout();
			
			menuPanel.SetActive(true);
			sliderPanel.SetActive(true);
			
			infoProvider.Init(this);
		}
		
		/// <summary>
		/// Web views start active but invisible; Update sets their visibility each frame.
		/// </summary>
		private void WebViewInit(WebView wv) {
			wv.Init();
			wv.SetVisibility(false);
			wv.SetActive(true);
		}
		
		 
				
		public override void Update()
		{				
			base.Update();
			
			
			// Web views are hidden when the slider is hidden or closed. Otherwise the loop below
			// sets visibility from the active state and the big gallery.
			if (sliderState == SliderState.HIDDEN || sliderState == SliderState.CLOSED) {
				foreach (Evrerel.Interface.WebView wv in webViewList) {
					wv.SetVisibility(false);
				}
			} else {
				foreach (Evrerel.Interface.WebView wv in webViewList) {
					wv.SetVisibility(wv.gameObject.activeInHierarchy && (bigGalleryView != null && !bigGalleryView.gameObject.activeInHierarchy));
				}
			}
			
			// Recolors the menu buttons every frame: the selected button gets the selected color
			// tag and a visible arrow, and the others get the unselected tag with the arrow
			// hidden. The "locked" sprite keeps its own color.
			foreach (Transform child in menuScrollView.transform) 
			{
				GameObject obj = child.gameObject;				
			
				if (!obj.name.StartsWith("Menu")) {
					continue;
				}
				
				foreach (Transform childSprite in obj.transform) 
				{
					SpriteBase sprite = childSprite.GetComponent<SpriteBase>();					
					if (sprite == null || sprite.name == "locked") {
						continue;
					}
					sprite.colorTag = obj.name == selectedItem ? "infoSelectedSectionTextColor" : "infoUnselectedSectionTextColor";
					if (sprite.name == "arrow") {
						if (obj.name == selectedItem) {
							// Only the selected arrow is rotated; the opened angle applies in
							// OPENED and both opening transitions, and the closed angle in every
							// other state.
							childSprite.transform.rotation = Quaternion.AngleAxis((sliderState == SliderState.OPENED || sliderState == SliderState.HIDE2OPEN || sliderState == SliderState.CLOSE2OPEN ? arrowAngleOpened : arrowAngleClosed), Vector3.forward);
						} 
						sprite.alpha = obj.name == selectedItem ? 1 : 0;
					}
					
					if (sprite != null && sprite.colorTag != null && sprite.colorTag.Length > 0) {
						sprite.color = Styles.Instance.ColorByKey(sprite.colorTag);
					}	
				}
			}			
		}
		
		/// <summary>
		/// Refreshes the panel for the provider's current object: shows it fully at once if it is
		/// inactive, reloads provider data, resets both strips to shown, hides the slider without
		/// animation and refills all content.
		/// </summary>
		public void Prepare() {
			if (!gameObject.activeSelf) {
				switchObjectAnimation.StartAnimation(1f, 1f, Curve.Linear, 0f);
			}

			wikiLoaded = false;
		
			infoProvider.UpdateData();
						
			Analytics.LogEvent("Info", "Open", infoProvider.Tag, true);
			
			factProgress = 1f;
			rateProgress = 1f;
					
			// Setting HIDDEN first sends HideSlider down its CLOSE2HIDE branch; its OnFinish then
			// sets HIDDEN again.
			sliderState = SliderState.HIDDEN;
			if (Screen.width > Screen.height) {
				// Begin and end both sit at the negative size, so the slider has no distance to
				// travel.
				sliderPosBegin = sliderPosEnd = -sliderPanel.size.x;
			} else {
				sliderPosBegin = sliderPosEnd = -sliderPanel.size.y;
			}
			HideSlider(false);
			UpdateOnEnabled();
		}
		
		 
		
		public override void WillOpen()
		{ 
			base.WillOpen();						
			if (bigGalleryView != null) {
				bigGalleryView.SetActive(false);
			}
		}
	
		/// <summary>
		/// Pushes provider content into every list, the title and the menu, then chooses the bottom
		/// strip, selects a section and fills the gallery. A rating prompt takes precedence over
		/// facts, and facts show only when the provider has them. The section is InfoMode when it
		/// names an available item, otherwise the first available item; with no items nothing is
		/// selected.
		/// </summary>
		private void UpdateOnEnabled() {
			Button menuObjectButton = menuScrollView.transform.Find("MenuObject").GetComponent<Button>();
			if (menuObjectButton != null) {
				SpriteBase iconSprite = menuObjectButton.GetChild<SpriteBase>("icon");
				SpriteBase iconNo3DSprite = menuObjectButton.GetChild<SpriteBase>("iconNo3D");
				iconSprite.SetActive(infoProvider.Allowed3D);
				iconNo3DSprite.SetActive(!infoProvider.Allowed3D);
			}
			
			
			
			genInfoList.Text = infoProvider.generalInfoBody;
			genInfoList.Copyright = string.Empty;
			
			interiorList.Text = infoProvider.interiorBody;		
			interiorList.Copyright = string.Empty;
			
			
			
			mythList.Text = infoProvider.mythBody;
			mythList.Copyright = infoProvider.mythLink;
			
			tableList.UpdateTable(infoProvider.figuresKeys, infoProvider.figuresValues);
			
			navigationTitle.Text = infoProvider.Title;
			UpdateMenuItems();
			
			menuScrollView.ScrollToItem(0, 0);
		
			if (infoProvider.RateAvailable) {
				factView.SetActive(false);
				rateView.SetActive(true);
			} else {
				rateView.SetActive(false);
				
				if (infoProvider.FactsAvailable) {
					factText.Text = infoProvider.GetFact();
					factView.SetActive(true);
				} else {
					factView.SetActive(false);
				}
			}
			
			// Cleared so the next OnButtonClick never sees a repeat selection and always reaches
			// MenuButtonClicked, with prevItem empty so any hide happens without animation.
			selectedItem = string.Empty;
			// InfoMode holds a button name, so the "Menu" prefix is cut off before the lookup in
			// availableItems.
			if (!string.IsNullOrEmpty(infoProvider.InfoMode) && infoProvider.availableItems.Contains(infoProvider.InfoMode.Substring("Menu".Length))) {
				OnButtonClick(infoProvider.InfoMode);
				foreach (int i in menuDict.Keys) {
					Control child = menuDict[i].GetComponent<Control>();
					if (child.name == infoProvider.InfoMode) {
						// Scrolls so the selected button sits at the start of the menu, using its
						// top offset in landscape or left offset in portrait, less the list's
						// displacement.
						menuScrollView.ScrollToPos((Screen.width > Screen.height ? child.BorderMax.y : child.BorderMin.x) - menuScrollView.Displacement,false,false);
					}
				}
			} else if (infoProvider.availableItems.Count > 0) {
				
				string item = infoProvider.availableItems[0];
				OnButtonClick("Menu"+item);
			}
			UpdateSliderActiveView();
			PopulateGallery();
		}
		
		/// <summary>
		/// While disabled, web views are hidden and every slider content child is deactivated.
		/// </summary>
		public override void OnDisableImplEvrerel()
		{		
			foreach (Evrerel.Interface.WebView wv in webViewList) {
				wv.SetVisibility(false);
			}
			activeSliderGameObject = null;
			UpdateSliderActiveView();
		}				
		
		/// <summary>
		/// Shows each "Menu" button whose suffix is in availableItems and hides the rest, storing
		/// the shown ones in menuDict by their index there. A button's "locked" child is shown when
		/// the provider marks its item locked. Two buttons with the same suffix would share an
		/// index and make Add throw.
		/// </summary>
		private void UpdateMenuItems() {
			menuDict.Clear();
			foreach (Transform child in menuScrollView.transform) 
			{
				GameObject obj = child.gameObject;				
				
				if (obj.name.StartsWith("Menu")) {
					string menuItemName = obj.name.Substring("Menu".Length);
					int index = infoProvider.availableItems.FindIndex(s => s == menuItemName);
					
					
					if (index >= 0 && index <= infoProvider.availableItems.Count) {
						
						obj.SetActive(true);
						menuDict.Add(index , obj);
						Transform lockT = obj.transform.Find("locked");
						if (lockT) {
							lockT.gameObject.SetActive(infoProvider.ItemLocked(menuItemName));
						}
					} else {						
						obj.SetActive(false);
					}
				}
				
			}	
			menuScrollView.ResetContent();
			MenuLayout();
		}
		
		/// <summary>
		/// Rebuilds the menu; PopulateGallery calls it once the gallery has at least one media
		/// item.
		/// </summary>
		private void AddGalleryItem() {
			menuDict.Clear();
			UpdateMenuItems();
		}
		
		/// <summary>
		/// Acts only for "MenuWiki": it activates the view if needed, keeps it invisible and loads
		/// the provider's wiki URL.
		/// </summary>
		private void PrepareWebView(WebView wv, string menuName) {
			
			if (menuName == "MenuWiki") {
				if (!wv.isActiveAndEnabled) {
					wv.SetActive(true);
					wv.SetVisibility(false);
				}
				wv.LoadURL(infoProvider.wikiUrlString);
				wikiLoaded = true;
				return;
			}
		}
		 
		
		/// <summary>
		/// Lays out the visible buttons in a row in portrait or a column in landscape, 52 units
		/// apart. For example, four buttons give 4*52-2 = 206 units of content; on a 320-unit-wide
		/// portrait screen the row starts (320-206)/2 = 57 units past the displacement, so the
		/// buttons sit at 57, 109, 161 and 213. Content wider than the screen gets no offset and
		/// scrolls.
		/// </summary>
		public void MenuLayout() {
			float fullContentSize = menuDict.Keys.Count*(menuItemHeight+2) - 2;
			menuScrollView.ContentSize = fullContentSize;
			menuScrollView.Dimension = Screen.width < Screen.height ? 0 : 1;
			float temp = menuScrollView.Displacement;
				
			if (Screen.width < Screen.height) { 
				temp += Mathf.Max ((Screen.width / PixelScale - fullContentSize) / 2f, 0f);
			}
			
			temp = WholePixel(temp);
			
			foreach (int index in menuDict.Keys) {
				Control child = menuDict[index].GetComponent<Control>();
				if (Screen.width > Screen.height) {
					child.Anchor = new Control.anchor[]{Control.anchor.CENTER, Control.anchor.MAX_SIDE};
					child.BorderMax.y = temp;
					child.BorderMin.x = 0f;
				} else {
					child.Anchor = new Control.anchor[]{Control.anchor.MIN_SIDE, Control.anchor.CENTER};
					child.BorderMin.x = temp;
					child.BorderMax.y = 0f;
				}
				
				// Buttons not on the scroll view's item layer are moved to it together with all
				// their children.
				if (child.gameObject.layer != menuScrollView.ItemLayer) {
					child.gameObject.SetLayerRecursively(menuScrollView.ItemLayer);	
				}	
				
				temp += menuItemHeight + 2;
			}			
		}
		
		/// <summary>
		/// Interpolates the slider edge from sliderPosBegin at progress 0 to sliderPosEnd at
		/// progress 1, then takes the min with the appearance offset so the slider never sits
		/// further in than the panel's appearance allows. For example, begin -300, end 0 and
		/// progress 0.25 give -225; with _appearanceProgress 0.5 and a 300 design width the other
		/// term is -150, so -225 stays.
		/// </summary>
		public void SliderLayout() {
			float progress = switchAnimation.Current;
			
			float targetPos = 
				(1f - progress) * sliderPosBegin
				+ progress  * sliderPosEnd;
			
			if (Screen.width > Screen.height) {
				sliderPanel.BorderMax.x = Mathf.Min (targetPos, (_appearanceProgress - 1f)*sliderPanel.DesignSize.x);
			} else {
				sliderPanel.BorderMin.y = Mathf.Min (targetPos, (_appearanceProgress - 1f) * sliderPanel.DesignSize.y);
			}
			// In HIDDEN and the two hide transitions sliderProgress is 1 - progress, so it reaches
			// 0 once the slider is hidden. In every other state it follows progress, so a CLOSED
			// slider still holds 1 and keeps the strips out of view.
			if (sliderState == SliderState.OPEN2HIDE || sliderState == SliderState.CLOSE2HIDE || sliderState == SliderState.HIDDEN) {
				sliderProgress = 1f - progress;
			} else {
				sliderProgress = progress;
			}
		}
		
		/// <summary>
		/// While the slider is HIDDEN, shows the fact strip after infoTouchTimeLimit seconds
		/// without camera action and hides it while the camera is in use, with a new fact each time
		/// it returns. For example, a last action at 10.0 s and a current time of 11.5 s give 1.5
		/// &lt; 2, so a fully shown strip starts hiding; at 12.5 s a fully hidden strip starts
		/// showing. It then sizes the view to the wrapped text.
		/// </summary>
		public void ShortFactsLayout() {
			if (sliderState == SliderState.HIDDEN) {
				if (factAnimation.Processing) {
					factAnimation.Update(Time.deltaTime);
				} else {
					bool touched = Time.realtimeSinceStartup - infoProvider.infoCameraLastActionTime < infoTouchTimeLimit;
					// Animations start only from the fully shown or fully hidden end, so a change
					// in touch state waits for any running animation to finish.
					if (!touched && factProgress == 0f) {
						factAnimation.StartAnimation(1f, 0f, Curve.Linear, animationDuration);
						factText.Text = infoProvider.GetFact();
					} else if (touched && factProgress == 1f) {
						factAnimation.StartAnimation(0f, 1f, Curve.Linear, animationDuration);
					}	
				}			
				if (factAnimation.Processing) {
					factProgress = factAnimation.Current;
				}
			} else {
				// Outside HIDDEN the fact animation stops and factProgress keeps its last value.
				factAnimation.StopAnimation();
			}
			
			
			Control factControl = factText.parent;
			// The wrapping width is the parent's expected width less the text's side borders.
			float width =  factControl.expected_size(factControl.parent).x - factText.BorderMin.x - factText.BorderMax.x;
			factText.SetExpectedWidth(width);
			
			
			float textHeight = factText.DesignSize.y + factText.BorderMin.y + factText.BorderMax.y;
			factView.DesignSize.y = Mathf.Max(textHeight, defaultFactViewHeight) + (factViewSafeZoneControl != null ? factViewSafeZoneControl.BorderMin.y : 0f);
			// The offset is (min(1 - sliderProgress, factProgress) * _appearanceProgress - 1)
			// times the view plus shadow height. With factProgress 1, sliderProgress 0 and
			// appearance 1 it is 0, fully in place; with factProgress 0.5 it is half that height
			// out.
			factView.BorderMin.y = (Mathf.Min(1f-sliderProgress, factProgress) * _appearanceProgress - 1f)*(factView.DesignSize.y + factShadow.DesignSize.y);
		}
				
		/// <summary>
		/// Uses the same touch timing as the fact strip for the rating view, without changing text
		/// or computing a height.
		/// </summary>
		private void RateLayout() {
			if (sliderState == SliderState.HIDDEN) {
				if (rateAnimation.Processing) {
					rateAnimation.Update(Time.deltaTime);
				} else {
					bool touched = Time.realtimeSinceStartup - infoProvider.infoCameraLastActionTime < infoTouchTimeLimit;
					if (!touched && rateProgress == 0f) {
						rateAnimation.StartAnimation(1f, 0f, Curve.Linear, animationDuration);
					} else if (touched && rateProgress == 1f) {
						rateAnimation.StartAnimation(0f, 1f, Curve.Linear, animationDuration);
					}	
				}			
				if (rateAnimation.Processing) {
					rateProgress = rateAnimation.Current;
				}
			} else {
				rateAnimation.StopAnimation();
			}
			rateView.BorderMin.y = (Mathf.Min(1f-sliderProgress, rateProgress) * _appearanceProgress - 1f)*(rateView.DesignSize.y);
		}
	
		/// <summary>
		/// Rebuilds anchors and sizes only when the panel size changes. On every call it swaps the
		/// landscape and portrait backgrounds, slides the bar and menu in by _appearanceProgress,
		/// advances the slider and object-switch animations by the frame time, and lays out the
		/// slider, strips and menu. Those two animations advance only when this method runs.
		/// </summary>
		public override void OnLayout() {
			bool isLandscape = !Device.IsPortrait;
			
			if (size != infoSize) {
				if (navigationBarSafeZoneControl != null) {
					// The navigation bar height adds the top safe inset, converted to design units
					// by the safe zone's pixel scale.
					navigationBar.DesignSize.y = navigationBarSafeZoneControl.DesignSize.y + SafeZones.GetInterfaceSafeZoneInsets().top / navigationBarSafeZoneControl.PixelScale;
				}
				if (isLandscape) {
					// The landscape menu is a column 60 units wide plus the left safe inset; the
					// slider takes the remaining width beside it, below the navigation bar.
					float menuWidth = (58 + 2f) + SafeZones.GetInterfaceSafeZoneInsets().left / menuPanelSafeZoneControl.PixelScale;
				
					menuPanel.DesignSize.x = menuWidth;
						menuPanel.Anchor = new Control.anchor[2];
						menuPanel.BorderMax.x = 0f;
						
					menuPanel.DesignSize.y = size.y - navigationBar.DesignSize.y;	
						sliderPanel.Anchor = new Control.anchor[]{Control.anchor.MAX_SIDE, Control.anchor.BOTH_SIDE};
						sliderPanel.BorderMax.y = navigationBar.DesignSize.y - BorderOverlay;
						sliderPanel.BorderMin.y = 0f;
						mainView.BorderMin.x = 0f; 				
						mainView.BorderMax.y = 0f;
						factView.BorderMin.x = menuWidth;
						rateView.BorderMin.x = menuWidth;
						sliderPanel.DesignSize.x = size.x - menuPanel.DesignSize.x - BorderOverlay;
					
					// Slider offsets snap to the resting position of the current state: 0 for
					// opened or opening states and the negative width for all others, so a resize
					// lands without animation.
					if (sliderState == SliderState.HIDDEN || sliderState == SliderState.CLOSE2HIDE || sliderState == SliderState.OPEN2HIDE) {
						sliderPosEnd = sliderPosBegin = -sliderPanel.DesignSize.x;
					} else if (sliderState == SliderState.CLOSED || sliderState == SliderState.HIDE2CLOSE || sliderState == SliderState.OPEN2CLOSE ) {
						sliderPosEnd = sliderPosBegin = -sliderPanel.DesignSize.x;						
					} else if (sliderState == SliderState.OPENED || sliderState == SliderState.HIDE2OPEN || sliderState == SliderState.CLOSE2OPEN) {
						sliderPosEnd = sliderPosBegin = 0f;
					}
					
					foreach (Transform child in menuScrollView.transform) 
					{
						GameObject obj = child.gameObject;				
						
						if (obj.name.StartsWith("Menu")) {
							foreach (Transform childSprite in obj.transform) 
							{
								SpriteBase sprite = childSprite.GetComponent<SpriteBase>();
								if (sprite == null) {
									continue;
								}
								if (sprite.name == "arrow") {
									sprite.Anchor = new Control.anchor[]{Control.anchor.MAX_SIDE, Control.anchor.CENTER};	
								}
							}
						}				
					}					
					
					
					//portrait/landscape adjustment for closing animation:
					arrowAngleClosed = 0f;
					arrowAngleOpened = 180f;
					
					
				} else {
					// The portrait menu is a 60-unit strip across the width under the navigation
					// bar, and the fact strip is 80 units tall plus the bottom safe inset.
					menuPanel.Anchor = new Control.anchor[]{Control.anchor.BOTH_SIDE, Control.anchor.MAX_SIDE};
					menuPanel.BorderMin.x = 0f;
					menuPanel.BorderMax.x = 0f;
					menuPanel.DesignSize.y = 60f;
						sliderPanel.Anchor = new Control.anchor[]{Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE};
						sliderPanel.BorderMax.y = 0f;
						sliderPanel.BorderMin.x = sliderPanel.BorderMax.x = 0f;
						mainView.BorderMax.y = 0f;
						mainView.BorderMin.x = 0f;
						factView.BorderMin.x = 0f;
						factView.DesignSize.y  = 80f + SafeZones.GetInterfaceSafeZoneInsets().bottom / menuPanelSafeZoneControl.PixelScale;
						rateView.BorderMin.x = 0f;
						sliderPanel.DesignSize.y = size.y - menuPanel.DesignSize.y - navigationBar.DesignSize.y - BorderOverlay;
					
					if (sliderState == SliderState.HIDDEN || sliderState == SliderState.CLOSE2HIDE || sliderState == SliderState.OPEN2HIDE) {
						sliderPosEnd = sliderPosBegin = -sliderPanel.DesignSize.y;
					} else if (sliderState == SliderState.CLOSED || sliderState == SliderState.HIDE2CLOSE || sliderState == SliderState.OPEN2CLOSE ) {
						sliderPosEnd = sliderPosBegin = -sliderPanel.DesignSize.y;						
					} else if (sliderState == SliderState.OPENED || sliderState == SliderState.HIDE2OPEN || sliderState == SliderState.CLOSE2OPEN) {
						sliderPosEnd = sliderPosBegin = 0f;
					}
					
					foreach (Transform child in menuScrollView.transform) 
					{
						GameObject obj = child.gameObject;				
						
						if (obj.name.StartsWith("Menu")) {
							foreach (Transform childSprite in obj.transform) 
							{
								SpriteBase sprite = childSprite.GetComponent<SpriteBase>();
								if (sprite == null) {
									continue;
								}
								if (sprite.name == "arrow") {
									sprite.Anchor = new Control.anchor[]{Control.anchor.CENTER, Control.anchor.MIN_SIDE};	
								}
							}
						}				
					}
					arrowAngleClosed = 270f;
					arrowAngleOpened = 90f;
				}
				infoSize = size;
				
				menuPanelFadeIcons.Anchor = menuPanel.Anchor;
				menuPanelFadeIcons.DesignSize = menuPanel.DesignSize;
				menuPanelFadeIcons.BorderMax.y = navigationBar.DesignSize.y;
				menuPanelFadeIcons.BorderMin.x = 0f;
			}
			
			menuLandscape.SetActive(isLandscape);
			menuPortrait.SetActive(!isLandscape);
		
			sliderLandscape.SetActive(isLandscape);
			sliderPortrait.SetActive(!isLandscape);
		
			mainLandscape.SetActive(isLandscape);
			mainPortrait.SetActive(!isLandscape);
			
			
			// At _appearanceProgress 0 the landscape menu is pushed out by its full width and the
			// bar by its full height. In portrait the bar and menu move together: with a 64-unit
			// bar and a 60-unit menu, appearance 0.5 gives a bar offset of -62, and the menu
			// follows directly under it.
			if (isLandscape) {		
				menuPanel.BorderMin.x = (_appearanceProgress - 1f) * menuPanel.DesignSize.x;
				navigationBar.BorderMax.y =  (_appearanceProgress - 1f) * navigationBar.DesignSize.y;
			} else {
				navigationBar.BorderMax.y =  (_appearanceProgress - 1f) * (navigationBar.DesignSize.y + menuPanel.DesignSize.y);
				menuPanel.BorderMax.y = navigationBar.BorderMax.y + navigationBar.DesignSize.y - BorderOverlay;
			}
			
			if (switchAnimation.Processing) {
				switchAnimation.Update (Time.deltaTime);
			}
			
			if (switchObjectAnimation.Processing) {
				switchObjectAnimation.Update (Time.deltaTime);
			}
			SliderLayout();
			ShortFactsLayout();
			RateLayout();
			
			MenuLayout();			
		}
	
		/// <summary>
		/// Activates only activeSliderGameObject among the main view's SafeZone children, leaving
		/// "border" and any ClippingPanel untouched, and turns the clipping panel on when the
		/// active child is a ListControl.
		/// </summary>
		private void UpdateSliderActiveView() {
			foreach(Transform child in mainView.transform.Find("SafeZone")) {
				if (child.name != "border" && child.gameObject.GetComponent<ClippingPanel>() == null) {
					bool isActive = child.gameObject == activeSliderGameObject;
					child.gameObject.SetActive(isActive);	
				}
			}
			
			if (activeSliderGameObject != null) {
				if (activeSliderGameObject.GetComponent<ListControl>() != null) {
					clippingPanel.SetActive(true);
				}
			}
		}	
		
		/// <summary>
		/// Moves the slider from wherever its edge is now toward 0, taking zero time when animated
		/// is false. The state becomes CLOSE2OPEN from CLOSED, HIDE2OPEN from any other state, and
		/// OPENED when the animation finishes.
		/// </summary>
		private void OpenSlider(bool animated) {
			UpdateSliderActiveView();
			switchAnimation.OnFinish = delegate {
				sliderState = SliderState.OPENED;
			};
			sliderState = sliderState == SliderState.CLOSED ? SliderState.CLOSE2OPEN : SliderState.HIDE2OPEN;
			
			if (Screen.width > Screen.height) {
				sliderPosBegin = sliderPanel.BorderMax.x;
			} else {
				sliderPosBegin = sliderPanel.BorderMin.y;
			}	
			sliderPosEnd    = 0f;
			
			switchAnimation.StartAnimation(1f, 0f, Curve.Linear, animated ? animationDuration : 0f);
		}
		
		/// <summary>
		/// Moves the slider out to minus its full size, entering OPEN2CLOSE from OPENED or
		/// HIDE2CLOSE from any other state, and CLOSED when the animation finishes.
		/// </summary>
		public void CloseSlider(bool animated) {
			switchAnimation.OnFinish = delegate {	
				sliderState = SliderState.CLOSED;
			};
			
			sliderState = sliderState == SliderState.OPENED ? SliderState.OPEN2CLOSE : SliderState.HIDE2CLOSE;
			
			if (Screen.width > Screen.height) {
				sliderPosBegin = sliderPanel.BorderMax.x;
				sliderPosEnd = -sliderPanel.size.x;
			} else {
				sliderPosBegin = sliderPanel.BorderMin.y;
				sliderPosEnd = -sliderPanel.size.y;
			}
			
			switchAnimation.StartAnimation(1f, 0f, Curve.Linear, animated ? animationDuration : 0f);
		}
		
		/// <summary>
		/// Follows the same path as CloseSlider but ends in HIDDEN, the only state in which the
		/// fact and rate strips can return.
		/// </summary>
		private void HideSlider(bool animated) {
			switchAnimation.OnFinish = delegate {		 
				sliderState = SliderState.HIDDEN;
			};
			 
			sliderState = sliderState == SliderState.OPENED ? SliderState.OPEN2HIDE : SliderState.CLOSE2HIDE;
			
			if (Screen.width > Screen.height) {
				sliderPosBegin = sliderPanel.BorderMax.x;
				sliderPosEnd = -sliderPanel.size.x;
			} else {
				sliderPosBegin = sliderPanel.BorderMin.y;
				sliderPosEnd = -sliderPanel.size.y;
			}
		
			switchAnimation.StartAnimation(1f, 0f, Curve.Linear, animated ? animationDuration : 0f);
		}
		
		
		/// <summary>
		/// Slides the slider out, swaps the content while it is out of view, then slides it back
		/// in; when doOpenSlider is false it settles into CLOSED without animation. The inner
		/// OnFinish replaces the outer one for the second half.
		/// </summary>
		private void CloseAndOpenSlider(bool doOpenSlider) {
			
			
			
			Debug.Log ("CLOSE AND OPEN slider");
			switchAnimation.OnFinish = delegate {	
				UpdateSliderActiveView();
								
				if (doOpenSlider) {
					switchAnimation.OnFinish = delegate {
						sliderState = SliderState.OPENED;
					};
					
					sliderState = SliderState.CLOSE2OPEN;
						if (Screen.width > Screen.height) {
							sliderPosBegin = sliderPanel.BorderMax.x;
						} else {
							sliderPosBegin = sliderPanel.BorderMin.y;
						}	
						sliderPosEnd    = 0f;
					
					switchAnimation.StartAnimation(1f, 0f, Curve.Linear, animationDuration);
				} else {
					CloseSlider(false);	// just close
				}
			};
			sliderState = SliderState.OPEN2CLOSE;
			if (Screen.width > Screen.height) {
				sliderPosBegin = sliderPanel.BorderMax.x;
				sliderPosEnd = -sliderPanel.size.x;
			} else {
				sliderPosBegin = sliderPanel.BorderMin.y;
				sliderPosEnd = -sliderPanel.size.y;
			}
			
		
			switchAnimation.StartAnimation(1f, 0f, Curve.Linear, animationDuration);
		}
		
		/// <summary>
		/// Hides the fact strip first; when that finishes, the new content is activated and the
		/// slider opens from HIDDEN, or closes at once. The handler detaches itself so the next
		/// fact animation does not open the slider again.
		/// </summary>
		private void HideFactsAndOpenSlider(bool doOpenSlider) {
			factAnimation.StopAnimation();
			factAnimation.OnFinish = delegate {
				UpdateSliderActiveView();
				factAnimation.OnFinish = null;
				if (doOpenSlider) {
					if (Screen.width > Screen.height) {
						sliderPosBegin = sliderPanel.BorderMax.x;
					} else {
						sliderPosBegin = sliderPanel.BorderMin.y;
					}	
					sliderPosEnd    = 0f;
					sliderState = SliderState.HIDE2OPEN;
					switchAnimation.OnFinish = delegate {
						sliderState = SliderState.OPENED;	
					};
					switchAnimation.StartAnimation(1f, 0f, Curve.Linear, animationDuration);
				} else {
					CloseSlider(false);
				}
			};
			factAnimation.StartAnimation(0f, 1f, Curve.Linear, animationDuration);
		
		}
		
		/// <summary>
		/// Does for the rating strip what HideFactsAndOpenSlider does for the fact strip.
		/// </summary>
		private void HideRateAndOpenSlider(bool doOpenSlider) {
			rateAnimation.StopAnimation();
			rateAnimation.OnFinish = delegate {
				UpdateSliderActiveView();
				rateAnimation.OnFinish = null;
				if (doOpenSlider) {
					if (Screen.width > Screen.height) {
						sliderPosBegin = sliderPanel.BorderMax.x;
					} else {
						sliderPosBegin = sliderPanel.BorderMin.y;
					}	
					sliderPosEnd    = 0f;
					sliderState = SliderState.HIDE2OPEN;
					switchAnimation.OnFinish = delegate {
						sliderState = SliderState.OPENED;	
					};
					switchAnimation.StartAnimation(1f, 0f, Curve.Linear, animationDuration);
				} else {
					CloseSlider(false);
				}
			};
			rateAnimation.StartAnimation(0f, 1f, Curve.Linear, animationDuration);
		
		}
		
		/// <summary>
		/// Reads the GameObject's activeSelf. Only setting false has an effect, and it calls Close
		/// when the panel is open.
		/// </summary>
		public bool Opened {
			get {
				return this.gameObject.activeSelf;
			}
			set {
				if (Opened == value) {
					//nothing to do
					return;
				}
			
				if (!value) {
					Close();
				}
			}
		}
		
		public override void OnBackButtonPressed() {
			 BackHandler();
		}
		
		/// <summary>
		/// The platform back button first closes an open big gallery, and otherwise acts like the
		/// navigation back button.
		/// </summary>
		private void BackHandler() {
			if (bigGalleryView != null && bigGalleryView.gameObject.activeSelf) {
				HideBigGallery();
			} else {
				BackButonClick(null);
			}
		}
		
		public override void DidOpen() {
			base.DidOpen();
		}
		
		 
		
		public override void WillClose() {
			base.WillClose();
			if (rateView != null && rateView.isActiveAndEnabled) {
				rateView.Close();
			}
		}
		
		/// <summary>
		/// Clearing the selection means the next UpdateOnEnabled starts with no section; web views
		/// stay inactive until PrepareWebView activates the wiki view again.
		/// </summary>
		public override void DidClose()
		{
			base.DidClose();
			
			selectedItem = string.Empty;
			prevItem = string.Empty;
			
			foreach (Evrerel.Interface.WebView wv in webViewList) {
				wv.SetActive(false);
			}
		}
		
		
		
		
		
		
		/// <summary>
		/// Loads the gallery media ids for the provider's gallery tag and rebuilds the menu when
		/// there is at least one.
		/// </summary>
		public void PopulateGallery() {
			if (galleryVList) {
				galleryVList.galleryMediaIds = infoProvider.infoGalleryProvider.MediaListByObjectTag(infoProvider.GalleryTag);
				galleryVList.ResetContent();
				if (galleryVList.galleryMediaIds.Count > 0) {
					AddGalleryItem();
				}
			}
		}
				
		
		private void OnButtonClick(Button sender) {			 
			OnButtonClick (sender.name);
		}
		
		/// <summary>
		/// Runs when the provider reports the camera animation done: it unsubscribes itself, fades
		/// the panel back in and then calls any completion kept by RollBack with false.
		/// </summary>
		private void ShowPanel()
		{
			switchObjectAnimation.OnFinish = delegate {
				switchObjectAnimation.OnFinish = null;
				if (rollBackCompletion != null) {				
					rollBackCompletion(false);
				}
			};
			switchObjectAnimation.StartAnimation(1f, 0f, Curve.NonLinear, animationDuration);
			infoProvider.ShowPanelOnCameraAnimationDone-=ShowPanel;			
		}
		
		
		/// <summary>
		/// Handles a section tap by name. "InfoButton" fades the panel, adds an info object in the
		/// provider and runs Prepare, then waits for the camera before fading back in. Tapping the
		/// selected section toggles between OPENED and CLOSED, and does nothing during transitions.
		/// A locked item acts as the back button. Otherwise the listeners are told, the selection
		/// moves with prevItem keeping the old one, and MenuButtonClicked does the rest.
		/// </summary>
		public void OnButtonClick(string senderName) {
			
			if (senderName == "InfoButton") {
				switchObjectAnimation.OnFinish = delegate {
					switchObjectAnimation.OnFinish = null;
					infoProvider.ShowPanelOnCameraAnimationDone += ShowPanel;
					infoProvider.AddInfoObject();
					Prepare();
				};
				switchObjectAnimation.StartAnimation(0f, 1f, Curve.NonLinear, animationDuration);					
				return;
			}
			
			
			if (selectedItem == senderName) {
				if (sliderState == SliderState.OPENED) {
					CloseSlider(true);
				} else if (sliderState == SliderState.CLOSED) {
					OpenSlider(true);
				}
				return;
			} 			
			
			// The name is expected to start with "Menu"; dropping that prefix gives the provider's
			// item key.
			string menuItemName = senderName.Substring("Menu".Length);
			
			if (infoProvider.ItemLocked(menuItemName)) {
				backButton.OnButtonClick(backButton);
				return;
			}
			
			if (OnInfoItemOpen != null) {
				OnInfoItemOpen(senderName);
			}
			
			prevItem = selectedItem;
			selectedItem = senderName;
			
			Analytics.LogEvent("InfoMode", senderName, infoProvider.Tag, true);
			
			MenuButtonClicked(senderName);
		}
		
		private WebView GetWebForButtonName(string btnName) {
			if (btnName == "MenuWiki") {
				return webWiki;
			}
			return null;
		}
		 
				
		/// <summary>
		/// Picks the content object for the section and decides whether the slider opens.
		/// "MenuObject" only shows a new fact and hides the slider, and lists scroll back to their
		/// first item. Other names go to the web view lookup, which gives null content for anything
		/// but "MenuWiki"; the wiki page loads on first use for each object.
		/// </summary>
		public void MenuButtonClicked(string btnName) {
			
			bool shouldOpenSlider = false;
			
			if (btnName == "MenuObject") {
			
				activeSliderGameObject = null;
				factText.Text = infoProvider.GetFact();
				shouldOpenSlider = false;

				
			} else if (btnName == "MenuGallery") {
							
				activeSliderGameObject = galleryVList.gameObject;				
				galleryVList.ScrollToItem(0,0);
				shouldOpenSlider = true;
				
			} else if (btnName == "MenuGenInfo") {
				
				activeSliderGameObject = genInfoList.gameObject;				
				genInfoList.ScrollToItem(0,0);
				shouldOpenSlider = true;
			} else if (btnName == "MenuInterior") {
				activeSliderGameObject = interiorList.gameObject;				
				interiorList.ScrollToItem(0,0);
				shouldOpenSlider = true;
			} else if (btnName == "MenuMyth") {
				activeSliderGameObject = mythList.gameObject;				
				mythList.ScrollToItem(0,0);
				shouldOpenSlider = true;
			} else if (btnName == "MenuFigures") {
				activeSliderGameObject = tableList.gameObject;
				tableList.ScrollToItem(0,0);
				shouldOpenSlider = true;
			
			} else {

				WebView webView = GetWebForButtonName(btnName);
				if (btnName == "MenuWiki" && !wikiLoaded) {
					PrepareWebView(webWiki, "MenuWiki");
				}
				activeSliderGameObject = webView != null ? webView.gameObject : null;
				shouldOpenSlider = true;
			}
			
			
			
			if (shouldOpenSlider) {
				// For "MenuAtlas", "MenuInterior" and "MenuMissions" the slider ends closed rather
				// than open, with the content already switched.
				bool nowOpening = (!(btnName == "MenuAtlas" || btnName == "MenuInterior" || btnName == "MenuMissions"));
				// A visible fact or rating strip over a hidden slider is animated away before the
				// slider opens; a hidden or closed slider opens directly; an opened or moving
				// slider is closed and reopened with the new content.
				if (sliderState == SliderState.HIDDEN && factProgress != 0f && factView.isActiveAndEnabled) {
				
					HideFactsAndOpenSlider(nowOpening);	
		
				} else if (sliderState == SliderState.HIDDEN && rateProgress != 0f && rateView.isActiveAndEnabled) {
				
					HideRateAndOpenSlider(nowOpening);	
		
				} else if (sliderState == SliderState.CLOSED || sliderState == SliderState.HIDDEN) {
				
					if (nowOpening) {
						OpenSlider(true);	
					} else {
						UpdateSliderActiveView();
						CloseSlider(false);		// no animation
					}
					
				} else {
				
					CloseAndOpenSlider(nowOpening);
			
				}
			} else {
				if (sliderState!=SliderState.HIDDEN) {
					// The hide animates only if a section was selected before, so the first
					// selection after UpdateOnEnabled hides at once.
					HideSlider(prevItem != string.Empty);	
				}
			}
			
			
			
			// The title becomes the object title, " - " and the localized section name, or just
			// the object title for "MenuObject".
			navigationTitle.Text = infoProvider.Title + (selectedItem != "MenuObject" ? " - " + infoProvider.LocalizeItem(selectedItem) : string.Empty);
			
			MenuLayout();			
		}
				
		 
		
		/// <summary>
		/// Fills the full-screen gallery with the same media list as the thumbnails and opens it at
		/// imageIndex, starting from that thumbnail's position and size.
		/// </summary>
		public void ShowBigGallery(int imageIndex) {
			if (bigGalleryView != null) {
				bigGalleryView.pictures = infoProvider.infoGalleryProvider.MediaListByObjectTag(infoProvider.GalleryTag).ToArray();
				bigGalleryView.SetActive(true);
				bigGalleryView.ShowImage(imageIndex, galleryVList.GetPicturePos(imageIndex, bigGalleryView), galleryVList.PictureSize);
			} else {
				return;
			}
		}
		
		/// <summary>
		/// Scrolls the thumbnail list to the image's row and lays it out, so the closing animation
		/// goes to where the thumbnail now sits. For example, image 7 with 3 pictures per row
		/// scrolls to row 7/3 = 2.
		/// </summary>
		public void HideBigGallery() {
			if (bigGalleryView != null) {
				galleryVList.ScrollToItem(0, bigGalleryView.index / galleryVList.PicsInRow);
				galleryVList.Layout(mainView);
				bigGalleryView.CloseImage(galleryVList.GetPicturePos(bigGalleryView.index, bigGalleryView), galleryVList.PictureSize);
			}
		}
						
		 
		
		/// <summary>
		/// switchObjectAnimation.Current multiplies the panel's own appearance state, so an object
		/// switch slides every part out and back without closing the panel.
		/// </summary>
		public override void UpdateAppearanceProgress(float animationState) {
			_appearanceProgress = animationState * switchObjectAnimation.Current;
		}
		
		 
		
		public override PanelAnchorType PanelAnchorX {
			get {
				return PanelAnchorType.Custom;
			}
		}
	
		 
		
		/// <summary>
		/// The parameter is not used; a tap on a locked object's fact strip triggers the back
		/// button.
		/// </summary>
		private void OnUnlockClick(Control c) {
			backButton.OnButtonClick (backButton);
		}
				
	}
}
