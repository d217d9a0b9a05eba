/*
 * Shows localized key and value pairs as a two-column scrolling table with alternating row colors.
 * The public UpdateTable stores the raw lists, and Update rebuilds the filtered, localized lists
 * from them and makes sure enough pooled TableRow objects exist. OnLayout pushes the width and
 * texts into each row before the base list lays them out, so row heights reflect wrapped text.
 * Rows are never destroyed by the list: each index always maps to the same pooled row.
 */
using System.Collections.Generic;
using Evrerel.Interface;
using UnityEngine;
using System;
using Evrerel;

namespace Evrerel.Interface {
public class TableList : ListControl {
    private List<string> _allKeys;
    private List<string> _allValues;

    /// <summary>
    /// Stores the lists without copying them, so later changes by the caller show up on the next
    /// per-frame rebuild. Values are matched to keys by position, so values needs at least as many
    /// entries as keys.
    /// </summary>
    public void UpdateTable(List<string> keys, List<string> values) {
        _allKeys = keys;
        _allValues = values;
        UpdateTable();
    }
    /// <summary>
    /// Pool of rows indexed like tableKeys. It only grows: rows past the current count stay
    /// inactive and are reused if the table grows again.
    /// </summary>
    private List<TableRow> tableRows = new List<TableRow>();

    private Vector2 prevSize = Vector2.zero;

    private bool _prevIsImperial;

    public override int ItemCount(int section) {
        return tableKeys.Count;
    }

    public override float GetItemSpace(int section, int index) {
        // Reads the row's height, which depends on the width and texts set in OnLayout.
        return tableRows[index].Height;
    }

    public override Control CreateItem(int section, int index) {
        // Stripes rows by position: for example index 0 takes "evenRowColor" and index 1
        // "oddRowColor".
        var colorTag = index % 2 == 0 ? "evenRowColor" : "oddRowColor";

        tableRows[index].Colorize(Styles.Instance.ColorByKey(colorTag));
        return tableRows[index];
    }

    public override void Update() {
        base.Update();
        // The table is rebuilt every frame, so needsReload is set again each frame and OnLayout
        // resets content every time it runs. Nothing is built before the data setter has run.
        if (null != _allKeys) UpdateTable();
    }

    public override void OnLayout() {
        if (null == tableKeys) return;

        for (var i = 0; i < tableKeys.Count; ++i) {
            // Width must be set before the texts so the row's text height, and so GetItemSpace,
            // uses the wrapped layout.
            tableRows[i].SetExpectedWidth(size.x);
            tableRows[i].SetTexts(tableKeys[i], tableValues[i]);
        }
        if (needsReload) {
            ResetContent();
            needsReload = false;
        }

        // On resize, content is rebuilt and scrolled back to the first row, since all row heights
        // may change.
        if (prevSize != size) {
            prevSize = size;
            ResetContent();
            ScrollToItem(0, 0);
        }

        base.OnLayout();
    }

    private List<string> tableKeys;
    private List<string> tableValues;

    private bool needsReload;

    private bool NeedShowKey(string key) {
        return true;
    }

    private void UpdateTable() {
        tableKeys = new List<string>();
        tableValues = new List<string>();
        for (int i = 0; i < _allKeys.Count; i++) {
            string key = _allKeys[i];
            if (!NeedShowKey(key)) {
                continue;
            }
            // Keys are shown by their localized name, looked up as the key plus "_TAG_NAME" in the
            // "infotags" table, while values are shown as given.
            tableKeys.Add(Localization.Localize(key + "_TAG_NAME", "infotags"));
            tableValues.Add(_allValues[i]);
        }
        needsReload = true;
        var resourcePath = "Prefabs/Interface/Info/TableRow";
        GameObject prefab = null;
        for (var i = 0; i < tableKeys.Count; ++i) {
            if (tableRows.Count <= i) {
                // The prefab is loaded at most once per rebuild, and only when the pool needs a
                // new row.
                if (null == prefab) prefab = (GameObject) Resources.Load(resourcePath);
                tableRows.Add(GameObject.Instantiate(prefab).GetComponent<TableRow>());
                tableRows[i].gameObject.transform.parent = transform;
                tableRows[i].SetActive(false);
            }
        }
    }

    public override bool WillItemDestroy(Control ctrl, int section, int index) {
        return false;
    }

    public override void OnEnableImplEvrerel() {
        clippingPanel.SetActive(true);

        base.OnEnableImplEvrerel();
    }

    public override void OnDisableImplEvrerel() {
        clippingPanel.SetActive(false);

        base.OnDisableImplEvrerel();
    }

    public Action OnItemClickAction;

    public override void OnItemClick(int section, int index) {
        if (null != OnItemClickAction) OnItemClickAction();
    }
    
}
}
