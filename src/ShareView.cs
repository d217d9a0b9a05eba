/*
 * Panel with share and cancel buttons that forwards their clicks to the OnShareClick and
 * OnCancelClick actions and takes its height from a safe-zone child control.
 */
using System;
using UnityEngine;
using Evrerel.Interface;

public class ShareView : Control
{
    public Button btnShare;
    public Button btnCancel;
    
    [SerializeField] Control _safeZoneControl;

    public Action OnShareClick;
    public Action OnCancelClick;

    void Start()
    {    
         btnShare.OnButtonClick +=
            (_who =>
                {
                    // Checked on each click, so the action can be set or cleared after Start.
                    if (OnShareClick != null)
                        OnShareClick();
                }
            );
         btnCancel.OnButtonClick +=
             (_who =>
                 {
                     if (OnCancelClick != null)
                         OnCancelClick();
                 }
             );
         
         // Both the normal and pressed labels get the same text, so the caption stays the same
         // while the button is pressed.
         var normal = btnCancel.GetChild<SpriteText>("normal");
         var pressed = btnCancel.GetChild<SpriteText>("pressed");
         normal.Text = Localization.Localize("Cancel");
         pressed.Text = Localization.Localize("Cancel");
    }
    
    public override void OnLayout()
    {
        // Keeps the width and sets the height to the safe zone's height plus its BorderMin.y.
        DesignSize = 
                        new Vector2(
                                    DesignSize.x, 
                                    _safeZoneControl.DesignSize.y + ( _safeZoneControl.BorderMin.y )
                                   )
                        ;
    }
    
     public float Height
     {
        get { return _safeZoneControl.DesignSize.y; }
     }
   
     /// <summary>
     /// The border plus the design height, scaled by PixelScale and divided by Utils.PixelScale(1).
     /// </summary>
     public float VisibleSize { get { return (BorderMin.y + DesignSize.y) * PixelScale / Utils.PixelScale(1); } }
}
