/*
 * Gathers the text shown in the info panel for the currently selected solar-system object, such as
 * general info, legend, interior, figures, facts, wiki link and gallery, and works out which panel
 * sections have content. UpdateData takes the selected planet when no object is current and
 * rebuilds every section from localization lookups and a figures file, and it works out the
 * section list last. _iObjects and _infoModes are parallel stacks: AddInfoObject pushes,
 * RemoveInfoObject pops, and OnInfoItemOpen overwrites the top mode. Listeners learn of changes
 * through static delegates.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using Evrerel;

using Evrerel.Network;
using Evrerel.Service.Gallery;

namespace Evrerel.SolarWalk
{
	public class InfoProvider
	{
		/// <summary>
		/// Raised by AddInfoObject and by a RemoveInfoObject that leaves an object on the stack. It
		/// carries the object that is now current.
		/// </summary>
		public delegate void OnChangeInfoObjectDelegate(IInfoObject obj);
		public static		OnChangeInfoObjectDelegate	OnChangeInfoObject;

		/// <summary>
		/// Raised by OnInfoItemOpen with the item name after its four-character prefix is removed.
		/// </summary>
		public delegate void OnInfoModeChangedDelegate(string infoItem);
		public static OnInfoModeChangedDelegate OnInfoModeChanged = null;

		public delegate void OnSelectObjectDelegate(IInfoObject obj);
		public static		OnSelectObjectDelegate		OnSelectObject;

		/// <summary>
		/// Object whose data the public fields describe. It is always the top of _iObjects while
		/// the stack is non-empty.
		/// </summary>
		private IInfoObject _iObject;
		/// <summary>
		/// Kept index-aligned with _iObjects, so each entry is the open item for the object at the
		/// same index.
		/// </summary>
		private List<string> _infoModes = new List<string>();
		private List<IInfoObject> _iObjects = new List<IInfoObject>();
 
		private string _infoMode = string.Empty;
		private string labelObjectName;
		private string galleryObjectName;

		public string InfoMode
		{
			get { return _infoMode; }
		}

		public InfoView MainInfoView
		{
			set
			{
				_infoView = value;
			}
		}
		
		public InfoGalleryProvider infoGalleryProvider;

		public List<string> facts = new List<string>(); 

		// Mission Tags
		public List<string> missionTags;
		
		public string generalInfoBody;
		public string interiorBody;
		public string mythBody;
		public string mythLink;
		public string figuresBody;
		
		public List<string> figuresKeys = new List<string>();
		public List<string> figuresValues = new List<string>();
		
		
		/// <summary>
		/// Order in which sections appear in availableItems. Only entries with a branch in
		/// IsInfoItemAvailable can pass.
		/// </summary>
		private string[] totalItems = {"Object", "GenInfo", "Figures", "Myth", "Missions", "Interior", "Atlas", "Gallery", "Wiki"};
		
		/// <summary>
		/// Maps menu identifiers to the localization keys of their widgets. LocalizeItem passes any
		/// other identifier through unchanged.
		/// </summary>
		public Dictionary<string, string> menuItemTags = new Dictionary<string, string>();
		
		
		public List<string> availableItems = new List<string>();
		
		/// <summary>
		/// Scratch list reused for every figures line. UpdateFigures clears it at the start of each
		/// line.
		/// </summary>
		private List<string> currentKeys = new List<string>();
		/// <summary>
		/// A figures line ending in one of these suffixes is expanded to all three unit variants.
		/// </summary>
		private List<string> keyPostfix = new List<string> { "RELATIVE", "METRIC", "IMPERIAL"};
		
		public string wikiUrlString;
		
        private SolarWalkUI interfaceScript;
        private InfoView _infoView;
		
		private InfoProvider()
		{
			menuItemTags.Add("MenuGenInfo", "InfoAccordionWidget0");
			menuItemTags.Add("MenuGallery", "InfoGallery");
			menuItemTags.Add("MenuWiki", "InfoAccordionWidget4");
			menuItemTags.Add("MenuFigures", "InfoAccordionWidget1");
			menuItemTags.Add("MenuInterior", "InfoInterior");
			menuItemTags.Add("MenuObject", string.Empty);
			
			infoGalleryProvider = new InfoGalleryProvider(GalleryProvider.Instance);
		}
		
		
		private static InfoProvider instance;
		/// <summary>
		/// Created lazily on first access, so the constructor's gallery provider is built from
		/// GalleryProvider.Instance at that moment.
		/// </summary>
		public static InfoProvider Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new InfoProvider();
				}
				
				return instance;
			}
		}
		
		/// <summary>
		/// Routes the view's item-open events to OnInfoItemOpen. This must happen before the user
		/// opens an item, or mode changes are never recorded.
		/// </summary>
		public void Init(InfoView ownerView)
		{
			ownerView.OnInfoItemOpen = OnInfoItemOpen;
		}
		
		
		/// <summary>
		/// UpdateCurrentObject only fills _iObject when it is null, so a pushed or restored object
		/// survives a refresh.
		/// </summary>
		public void UpdateData()
		{
			UpdateCurrentObject();

			// Seeds the stacks with the first object so that OnInfoItemOpen and RemoveInfoObject
			// have a top entry to work on.
			if (_iObjects.Count == 0)
			{
				_iObjects.Add(_iObject);
				_infoModes.Add(string.Empty);
			}

			UpdateGenInfo();
			UpdateFigures();
			UpdateMyth();
			UpdateWikiLink();
			UpdateFacts();
			UpdateGallery();
			UpdateInterior();
			// Runs last because availability reads generalInfoBody, figuresKeys, interiorBody and
			// wikiUrlString set just above.
			UpdateAvailableItems();
		}
		
		public string Title
		{
			get
			{
				return (_iObject == null) ? "Info" : _iObject.Title;
			}
		}
		
		public string Tag
		{
			get
			{
				return	(_iObject == null) ? "Tag" : _iObject.objectTag;
			}
		}
		
		public string GalleryTag
		{
			get
			{
				return	(_iObject == null) ? null : _iObject.galleryTag;
			}
		}
		
		/// <summary>
		/// For example, "MenuFigures" is localized as "InfoAccordionWidget1".
		/// </summary>
		public string LocalizeItem(string s)
		{
			if (menuItemTags.ContainsKey(s)) s = menuItemTags[s];
			
			return Localization.Localize(s);
		}
		
		public bool ItemLocked(string s)
		{			
			return false;
		}

		public bool ObjectLocked()
		{
			return false;
		}
		
		public string UnlockText
		{
			get 
			{ 
				return string.Empty;
			}
		}
		
		public bool Allowed3D
		{
			get { return _iObject == null ? false : true; }
		}
		
		public bool FactsAvailable
		{
			get { return (facts.Count > 0) || ObjectLocked(); }
		}
		
		public bool RateAvailable
		{
			get {
                // Looks up the scene object "/PanelManager" on every read.
                Evrerel.Interface.AlertManager dialog = GameObject.Find("/PanelManager").GetComponent<Evrerel.Interface.AlertManager>();
                bool canBeShown = dialog != null && dialog.RateCenter.AvailableToShow("infofact");

                return canBeShown;
			}
		}

		public bool ShowInfoButton
		{
			get { return false; }
		}

		public IInfoObject NextInfoObject
		{
			get { return SolarSystem.Instance.SelectedPlanet; }
		}
        
		
		/// <summary>
		/// Scales the random value into 0..Count-1 and rounds. With 4 facts and r = 0.9, 0.9*3+0.5
		/// = 3.2 gives index 3.
		/// </summary>
		public string GetFact()
		{
            if (facts.Count > 0)
            {
                float r = UnityEngine.Random.value;
                int idx = (int)(r * (facts.Count - 1) + 0.5f);

                return facts[idx];
            }
            else
            {
                return "FACTS_NOT_AVAILABLE";
            }
		}
		
		
		public float infoCameraLastActionTime;
		private void InfoCameraUserAction()
		{
			infoCameraLastActionTime = Time.realtimeSinceStartup;
		}
		
		public bool cameraReady;
		
		public Action ShowPanelOnCameraAnimationDone;
		
		public bool CameraAnimationProcessing
		{
			get
			{
				return false;
			}
		}

		private void UpdateCurrentObject()
		{
			if (interfaceScript == null)
			{
				interfaceScript = SolarWalkUI.Instance;
			}
			if (_iObject == null)
			{
				_iObject = SolarSystem.Instance.SelectedPlanet;
			}
		}
		

		/// <summary>
		/// Wiki and Gallery need both network checks to pass. "Myth", "Missions" and "Atlas" have
		/// no branch and fall through to false.
		/// </summary>
		private bool IsInfoItemAvailable(string itemIdentifier)
		{
			if (itemIdentifier == "Object")
			{
				return true;
			}
			
			if (itemIdentifier == "GenInfo" && !string.IsNullOrEmpty(generalInfoBody))
			{
				return true;
			}

			if (itemIdentifier == "Figures")
			{
				return figuresKeys.Count > 0;
			}
			
			if (itemIdentifier == "Wiki" && Reachability.NetworkReachability != NetworkReachability.NotReachable)
			{
				return Application.internetReachability != NetworkReachability.NotReachable && !string.IsNullOrEmpty(wikiUrlString);
			}
			
			if (itemIdentifier == "Gallery" && Reachability.NetworkReachability != NetworkReachability.NotReachable)
			{
				// Uses the synchronous lookup of whatever media the gallery provider already holds
				// for the tag.
				return GalleryTag != null &&  infoGalleryProvider.MediaListByObjectTag(GalleryTag).Count > 0;
			}
			
			if (itemIdentifier == "Interior" && !string 	.IsNullOrEmpty(interiorBody))
			{
				return true;
			}
			return false;
		}
		
		private void UpdateAvailableItems()
		{
			availableItems.Clear();
			if (_iObject == null)
			{
				return;
			}
			
			foreach (string str in totalItems)
			{
				if (IsInfoItemAvailable(str))
				{
					availableItems.Add(str);
				}
			}
			
		}
		
		/// <summary>
		/// The code treats a localization result equal to its key as no entry and tries the server
		/// lookup instead. A link is kept only if it is non-empty and differs from the key.
		/// </summary>
		private void UpdateWikiLink()
		{
			wikiUrlString = string.Empty;
			if (_iObject == null)
			{
				return;
			}
			
			// Build key
			string key = "wiki_" + _iObject.objectTag;
			string localString = Localization.Localize(key, "info");
			if (key == localString)
			{
				localString = UpdateGenWikiLinkForServerObject();
			}
			
			if (!string.IsNullOrEmpty(localString) && key != localString)
			{
				wikiUrlString = localString;
			}
		}
		
		
		private string UpdateGenWikiLinkForServerObject()
		{
			return null;
		}
		
		private void UpdateGenInfo()
		{
			generalInfoBody = string.Empty;
			
			if (_iObject == null)
			{
				return;
			}
			
			// Build key
			string key = "info_" + _iObject.objectTag;
			
			// Localize
			string localString = Localization.Localize(key, "info");
			// An object tagged "star…" with no own text and no server text falls back to the
			// shared "info_Star" entry. If that entry is also missing, the body stays empty.
			if (key == localString || localString.Length == 0)
			{
				// Object not found in localization or text is empty. Check remote dataset
				localString = UpdateGenInfoForServerObject();
				
				if (localString == null && _iObject.objectTag.StartsWith("star"))
				{
					key = "info_Star";
                    Debug.Log("getnInfoKey: " + key);
                    localString = Localization.Localize(key, "info");
					if (key == localString || localString.Length == 0)
					{
						return;
					}
				}
			}
			
			// Main info text body is a general info text
			generalInfoBody = localString;
		}
		
		private string UpdateGenInfoForServerObject()
		{
			
			return null;
		}

		
		/// <summary>
		/// The legend body needs its own entry. The link is optional and becomes empty when
		/// "legend_link_&lt;tag&gt;" has none.
		/// </summary>
		private void UpdateMyth()
		{
			mythBody = string.Empty;
			if (_iObject == null)
			{
				return;
			}
			
			// Build key for legend
			string key = "legend_" + _iObject.objectTag;

			// Localize
			string localString = Localization.Localize(key, "info");
			if (key == localString || localString.Length == 0)
			{
				return;
			}
			
			// Build key for legend link
			string linkKey = "legend_link_" + _iObject.objectTag;

			// Localize
			string localLink = Localization.Localize(linkKey, "info");
			if (linkKey == localLink || localLink.Length == 0)
			{
				localLink = string.Empty;
			}
			
			mythBody = localString;
			mythLink = localLink;
		}

		private void UpdateFigures()
		{
			figuresBody = string.Empty;
			figuresKeys.Clear();
			figuresValues.Clear();
			
			if (_iObject == null)
			{
				return;
			}
			
			string kind = _iObject.GetFiguresKind();
			// Reads StreamingAssets/Info/Figures/figures_<kind>.txt, where kind comes from the
			// object.
			string path = Path.Combine(Application.streamingAssetsPath, Path.Combine("Info", Path.Combine("Figures", "figures_" + kind + ".txt")));
			string contents = Utils.LoadTextFromStreamingAssets(path);
			if (contents != null)
			{
				using (StringReader reader = new StringReader(contents))
				{
					string line;
					// Reading stops at the first empty line as well as at the end of the text.
					while ((line=reader.ReadLine())!=null && !string.IsNullOrEmpty(line))
					{
						currentKeys.Clear();
						for (int i = 0; i < keyPostfix.Count; i++)
						{
							// For example, "RADIUS_METRIC" expands to "RADIUS_RELATIVE",
							// "RADIUS_METRIC" and "RADIUS_IMPERIAL". Replace swaps every
							// occurrence of the suffix text in the line.
							if (line.EndsWith(keyPostfix[i]))
							{
								for (int j = 0; j != keyPostfix.Count; j++)
								{
									currentKeys.Add(line.Replace(keyPostfix[i], keyPostfix[j]));
								}
							}
						}
						
						// A line without a unit suffix is looked up as a single key.
						if (currentKeys.Count == 0)
						{
							currentKeys.Add(line);
						}
						
						string str = string.Empty;
						// Non-empty values for the line's keys are joined with newlines, so one
						// figure can show all its unit variants.
						for (int i = 0; i != currentKeys.Count; i++)
						{
							// Get value
							string val = _iObject.GetValueForKey(currentKeys[i]);
							if (!string.IsNullOrEmpty(val))
							{
								if (currentKeys[i] == "CONSTELLATION")
								{
									// Constellation values are replaced by their "name_"
									// localization when an entry exists, otherwise the raw value
									// stays.
									string loc = Localization.Localize("name_" + val, "name");
									if (loc != "name_" + val)
									{
										val = loc;
									}
								}
								if (string.IsNullOrEmpty(str))
								{
									str = val;
								}
								else
								{
									str = str + "\n" + val;
								}
							}
						}
						
						// A line is kept only if at least one key has a value, which keeps
						// figuresKeys and figuresValues the same length.
						if (!string.IsNullOrEmpty(str))
						{
							// Names the parent in the label. For example, with parent "Sun" the
							// key becomes "AVERAGE_DISTANCE_FROM_SUN".
							line = line.Replace("AVERAGE_DISTANCE_FROM_PARENT", "AVERAGE_DISTANCE_FROM_" + _iObject.ParentName.ToUpper());
							
							figuresKeys.Add(line);
							figuresValues.Add(str);
						}
					}
				}
			}
		}

		private void UpdateFacts()
		{
			facts.Clear();
			if (_iObject == null)
			{
				return;
			}
			
			string[] idents = _iObject.GetFactsIdentifiers();
			foreach (string ident in idents)
			{
				int index = 1;
				while (true)
				{
					// Build key
					string key = string.Format("fact_{0}_{1:00}", ident, index);
					
					// Localize sure
					string localString = Localization.Localize(key, "facts");
					if (key == localString)
					{
						break;
					}
					
					// Add fact
					facts.Add(localString);
					
					++index;
				}
			}
		}

		/// <summary>
		/// Callback for the asynchronous gallery request. It rebuilds the section list because
		/// Gallery availability depends on the media now known, and it refreshes the view set
		/// through MainInfoView.
		/// </summary>
		private void GalleryUpdated(List<string> mediaList)
		{
			UpdateAvailableItems();
			if (_infoView != null)
			{
				_infoView.PopulateGallery();
			}
		}

		private void UpdateGallery()
		{
			if (_iObject == null)
			{
				return;
			}
			
			string tag = _iObject.galleryTag;
			infoGalleryProvider.MediaListByObjectTag(tag, GalleryUpdated);
		}
		
		private void UpdateInterior()
		{
			interiorBody = string.Empty;
			if (_iObject == null)
			{
				return;
			}
			
			// Build key
			string key = "interior_" + _iObject.objectTag;
			
			// Localize
			string localString = Localization.Localize(key, "info");
			if (key == localString || localString.Length == 0)
			{
				return;
			}
			
			interiorBody = localString;
		}
		
		
		/// <summary>
		/// Pops the current object and its mode and restores the previous pair. The stack must not
		/// be empty when called. Returns false once the stack is empty, leaving no current object,
		/// so the next UpdateData takes the selected planet again.
		/// </summary>
		public bool RemoveInfoObject()
		{
			_iObjects.RemoveAt(_iObjects.Count - 1);
			_infoModes.RemoveAt(_infoModes.Count - 1);
			
			if (_iObjects.Count == 0)
			{
			    Debug.Log("_IObject set to NULL");
				_iObject = null; 	
				_infoMode = null;
				
				return false;
			}
			
			IInfoObject info = _iObjects[_iObjects.Count - 1];
			Debug.Log("Change infoObject to " + info.Title);
			
			_iObject = info;
			_infoMode = _infoModes[_infoModes.Count - 1];

			if (OnChangeInfoObject != null)
			{
				OnChangeInfoObject(info);
			}

			return true;
		}

		/// <summary>
		/// Pushes the selected planet with an empty mode and makes it current. Callers still need
		/// UpdateData to rebuild the section data.
		/// </summary>
		public void AddInfoObject()
		{
			IInfoObject info = NextInfoObject;	
				
			Debug.Log("Change infoObject to " + info.Title);
			
			_iObjects.Add(info);
			_infoModes.Add(string.Empty);
			_iObject = info;
			
			if (OnChangeInfoObject != null)
			{
				OnChangeInfoObject(info);
			}

		}
		
		private void OnInfoItemOpen(string infoItem)
		{
			Debug.Log("InfoProvider OnInfoItemOpen " + infoItem);
			_infoMode = infoItem;
			// Records the mode on the top stack entry, so it needs at least one object pushed or
			// seeded.
			_infoModes[_infoModes.Count - 1] = _infoMode;
			
			if (infoItem != null)
			{
				// Removes the four-character prefix, for example "MenuInterior" becomes
				// "Interior". Non-null names must have at least four characters.
				infoItem = infoItem.Substring(4);
			}
			
			// The interior model is shown only while the Interior item is open. Any other item, or
			// null, hides it.
			if (infoItem != "Interior")
			{
				SolarSystem.Instance.ShowInterior(false);
			}
			else
			{
				SolarSystem.Instance.ShowInterior(true);
			}
			
			if (OnInfoModeChanged != null)
			{
				OnInfoModeChanged(infoItem);
			}
			
		}
		
	}

}
