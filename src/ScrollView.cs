/*
 * Turns the list control into a plain scroll area: it has one empty Control item whose extent
 * along the scroll axis is ContentSize. Callers set ContentSize and add their content to the item.
 * Size and Displacement report the view extent and the item's offset on the axis that Dimension
 * selects, and PanelMenuFade uses them to work out how far the view is scrolled.
 */
using UnityEngine;
using Evrerel.Interface;

public class ScrollView : ListControl
{
    private float _contentSize;

    public float ContentSize
    {
        get { return _contentSize; }
        set { _contentSize = value; }
    }

    public float Size
    {
        get
        {
            // Reports 0 until the list has created its item, and also for any Dimension other than
            // 0 or 1.
            if (theOnlyItem == null)
                return 0;
            if (Dimension == 1)
                return size.y;
            if (Dimension == 0)
                return size.x;
            return 0;
        }
    }

    public float Displacement
    {
        get
        {
            if (theOnlyItem == null)
                return 0;
            // Vertical scrolling is read from the item's max border and horizontal scrolling from
            // its min border.
            if (Dimension == 1)
                return theOnlyItem.BorderMax.y;
            if (Dimension == 0)
                return theOnlyItem.BorderMin.x;
            return 0;
        }
    }

    public int ItemLayer
    {
        get
        {
            if (theOnlyItem == null)
                return 0;
            return theOnlyItem.gameObject.layer;
        }
    }

    protected Control theOnlyItem;

    public override bool WillItemDestroy(Control ctrl, int section, int index)
    {
        // The single item is never given up for destruction, so content attached to it survives
        // reloads.
        return false;
    }

    public override int ItemCount(int section)
    {
        return 1;
    }

    public override float GetItemSpace(int section, int index)
    {
        return ContentSize;
    }

    public override Control CreateItem(int section, int index)
    {
        if (theOnlyItem == null)
        {
            var go = new GameObject();
            // Created once and reused on every call, so the list always has exactly this one item.
            theOnlyItem = go.AddComponent <Control>();
            go.name = "Item " + section + " " + index;
            go.transform.parent = transform;
        }
        return theOnlyItem;
    }
}
