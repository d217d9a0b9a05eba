/*
 * Lists the languages the app can use, with an extra first row that selects the system language.
 * Data is loaded only after Set is called, so the list is empty until then. List index 0 is the
 * system row, and index i above that shows languages[i - 1]. Clicking a row that is not already
 * active changes the language, logs it, and reloads the application scene so everything is rebuilt
 * in the new language. Items are recycled through a small cache, and the bottom inset follows the
 * safe zone whenever the orientation changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Evrerel;
using Evrerel.Interface;

namespace Evrerel.SolarWalk
{
    public class LanguageList : ListControl
    {
        string[] languages;

        /// <summary>
        /// Number of rows placed before the language entries; it is used both to offset the
        /// language index and to detect the system row.
        /// </summary>
        private int indexShift = 1;
    
        public override void Awake() {
            base.Awake();

            MouseControl = true;
            
            Orientation.Instance.OrientationChanged += OrientationChanged;
            // Called once here so the inset is correct before the first orientation change.
            OrientationChanged();
        }

        private void OnDestroy() {
            // Checks HasInstance so tearing down does not touch an Orientation that is already
            // gone.
            if (Orientation.HasInstance) {
                Orientation.Instance.OrientationChanged -= OrientationChanged;
            }
        }

        void Init()
        {
            if (languages == null) {
                languages = new string[]{"en"
                    , "de"
                    , "es"
                    , "fr"
                    , "it"
                    , "ja"
                    , "ko"
                    , "ru"
                    , "zh_CN"
                    , "zh"
                    , "pt"
                };
            }
        }

        List<ListItem> itemCache = new List<ListItem>();

        public void Set(){
            Init();
        }

        public override int ItemCount(int section)
        {
            // Reports no rows until Set has filled the array; with the 11 codes it reports 12
            // rows.
            return languages == null ? 0 : languages.Length + indexShift;
        }

        public override Control CreateItem(int section, int index)
        {
            var isSystemLanguage = index - indexShift < 0;
            ListItem item;
            // Reuses a cached item when there is one; the Right marker is only created for new
            // items and is kept when an item is recycled.
            if (itemCache.Count > 0) {
                item = itemCache[0];
                itemCache.RemoveAt(0);
            } else {
                item = Utils.CreateComponent<ListItem>("Prefabs/Interface/ListItem");
                item.Right = Utils.CreateComponent<SpriteBase>("Prefabs/Interface/Menu/CurrentLanguage");
            }

            item.TextColorTag = isSystemLanguage ? "SystemLanguageItemText" : "cellTextColor";
            item.CommentColorTag = isSystemLanguage ? "SystemLanguageItemText" : "cellBottomTextColor";

            bool isCurrentLanguage = false;
            if (isSystemLanguage) {
                item.Text = SystemLanguageNameInList();
                item.Comment = SystemLanguageCommentInList();
                // The system row is marked current only when the active language equals the
                // detected system language.
                isCurrentLanguage = Localization.activeLanguage.Equals(Localization.systemLanguage);
            } else {
                string langShortName = languages[index - indexShift];
                item.Text = Localization.Localize("language_" + langShortName);
                item.Comment = string.Empty; 
                isCurrentLanguage = Localization.activeLanguage.Equals(langShortName);
            }
                
                item.Right.SetActive(isCurrentLanguage);
            // Assignment replaces any handler left from an earlier use of a recycled item. The
            // shifted index is passed on, so the system row reports -1 and list row 3 reports 2,
            // which is "es".
            item.OnButtonClick = (_) => {
                OnItemClick(0, index - indexShift);
            };
            UIUtils.ChangeStyleRecursively(item.transform, Styles.Instance.ColorByKey, Styles.Instance.FontSizeByKey);
            
            // Every row except the last in the section gets a separator.
            item.HasSeparator = ! IsLastItemInSection(section, index);
            
            return item;
        }

        public override bool WillItemDestroy(Control ctrl, int section, int index) {
            // Keeps up to five removed items for reuse; after that the list may destroy them.
            if (itemCache.Count < 5) {
                itemCache.Add(ctrl as ListItem);
                return false;
            }
            return true;
        }

        string SystemLanguageNameInList() {
            return Localization.Localize("DEFAULT_LANGUAGE");
        }

        string SystemLanguageCommentInList() {
            return Localization.Localize("DEFAULT_LANGUAGE_COMMENT");
        }

        public override float GetItemSpace(int section, int index)
        {
            return 56;
        }

        IEnumerator ApplyLanguage() {
            // The search index is cleared before the scene reload so it is rebuilt under the new
            // language.
            SearchIndex.Instance.Clear();
            // Loads the application scene in Single mode, replacing the current scenes, and the
            // coroutine waits frame by frame until the load is done.
            var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("RunApplication", UnityEngine.SceneManagement.LoadSceneMode.Single);
            while (!operation.isDone) {
                yield return new WaitForEndOfFrame();
            }
        }

        public override void OnItemClick(int section, int index)
        {
            if (index < 0) { // SystemLanguage
                // Clicking the language that is already active does nothing, so the scene is not
                // reloaded.
                if (Localization.activeLanguage.Equals(Localization.systemLanguage)) return;
                Localization.SetDefaultLanguage();
            } else {
                if (Localization.activeLanguage.Equals(languages[index])) return;
                Localization.activeLanguage = languages[index];
            }
            Analytics.LogEvent("Menu", "Settings", "Language", true);
            Analytics.LogEvent("Settings", "Language", index < 0 ? "default" : languages[index], true);
            StartCoroutine(ApplyLanguage());

        }

        void OrientationChanged() {
            // The bottom safe-zone inset is divided by PixelScale to turn it into interface units.
            maxInset = SafeZones.GetInterfaceSafeZoneInsets().bottom / PixelScale;
        }
    }
}
