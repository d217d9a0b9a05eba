using Evrerel.Interface;
using UnityEngine;
using System;
 
namespace Evrerel.Interface {
public class TextList : Evrerel.Interface.ListControl {

    private SpriteText contentText;
    private SpriteText copyrightText;

    private bool showReadMore = true;
    private string contentString;
    private string copyrightLink;

    private const float border = 5f;

    private bool _shouldUpdateTexts;
    private Vector2 prevSize = Vector2.zero;
    public override bool WillItemDestroy(Control ctrl, int section, int index) {
        return false;
    }


    public override int ItemCount(int section) {
        return string.IsNullOrEmpty(copyrightLink) ? 1 : 2;
    }

    public override float GetItemSpace(int section, int index) {
        switch (index) {
            case 0:				
                // An empty string gives a zero-height item, so an empty content row takes no
                // space.
                return string.IsNullOrEmpty(contentString) ? 0 : ContentText.DesignSize.y;
            case 1:				
                return string.IsNullOrEmpty(copyrightLink) ? 0 : CopyrightText.DesignSize.y;
            default:						
                return 0;
        }
    }

    public override Control CreateItem(int section, int index) {
        // Turns off discrete snapping so the list scrolls freely across long text.
        discreteMagnet = false;
        switch (index) {
            case 0:						
                return ContentText;
            case 1:						
                CopyrightText.SetActive(true);
                return CopyrightText;
            default:					
                return null;
        }
    }

    public SpriteText ContentText {
        get {
            if (contentText == null) {
                var resourcePath = "Prefabs/Interface/Info/TextItem";
                var prefab = (GameObject)Resources.Load(resourcePath);
                var instance = GameObject.Instantiate(prefab);
                instance.name = "ContentTextItem";
                instance.transform.parent = transform;
                contentText = instance.GetComponent<SpriteText>();
                contentText.BorderMax.x = contentText.BorderMin.x = border;
                UIUtils.ChangeStyleRecursively(contentText.gameObject.transform, Styles.Instance.ColorByKey, Styles.Instance.FontSizeByKey);
            }
            return contentText;
        }
    }

    public SpriteText CopyrightText {
        get {
            if (copyrightText == null) {
                var resourcePath = "Prefabs/Interface/Info/TextItemClickable";
                var prefab = (GameObject)Resources.Load(resourcePath);
                var instance = GameObject.Instantiate(prefab);
                instance.name = "CopyrightTextItem";
                instance.transform.parent = transform;
                copyrightText = instance.GetComponent<SpriteText>();
                copyrightText.BorderMax.x = copyrightText.BorderMin.x = border;

                Button b = copyrightText.GetChild<Button>("Button");
                b.OnButtonClick += (who) => Application.OpenURL(copyrightLink);
                UIUtils.ChangeStyleRecursively(copyrightText.gameObject.transform, Styles.Instance.ColorByKey, Styles.Instance.FontSizeByKey);
            }
            return copyrightText;
        }
    }

    public override void OnLayout() {
        // Widths are set on every layout, before the texts, so the heights returned by
        // GetItemSpace match the current width.
        ContentText.SetExpectedWidth(size.x - border * 2);
        CopyrightText.SetExpectedWidth(size.x - border * 2);

        if (_shouldUpdateTexts) {
            _shouldUpdateTexts = false;
            ContentText.Text = contentString;

            string spacer = string.Empty;
            if (!string.IsNullOrEmpty(contentString)) {
                spacer = "\n";
            }
            if (showReadMore) {
                CopyrightText.Text = spacer + Localization.Localize("READ_MORE");
            } else {
                CopyrightText.Text = spacer + copyrightLink;
            }

            // Rebuilds the items so the list picks up the new text heights.
            ResetContent();
        }

        // On resize the content is rebuilt and scrolled back to the top.
        if (prevSize != size) {
            prevSize = size;
            ResetContent();
            ScrollToItem(0, 0);
        }

        base.OnLayout();
    }

    public string Text {
        set {
            contentString = value;
            _shouldUpdateTexts = true;
        }
    }

    public string Copyright {
        set {
            copyrightLink = value;
            CopyrightText.SetActive(false);
            _shouldUpdateTexts = true;
        }
    }

    public bool ShowReadMore {
        set {
            showReadMore = value;
            CopyrightText.SetActive(false);
            _shouldUpdateTexts = true;
        }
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
