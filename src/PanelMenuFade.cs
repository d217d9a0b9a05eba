/*
 * Fades the edges of a scroll view and shows scroll arrows only when there is more content past
 * that edge. Each frame it reads the ScrollView's displacement, content size and view size to pick
 * a 0 or 1 target for the start and end edges. It then eases the current fade values toward those
 * targets and applies them to the clipping panel edges on the scroll axis and to the arrow alphas.
 */
using UnityEngine;
using Evrerel;
using Evrerel.Interface;
using Evrerel.MathLib;

public class PanelMenuFade : MonoBehaviour {
	public FadeClippingPanel clippingPanel;
	public ScrollView scrollView;

	public float    begTarget, endTarget;
	public float    begValue, endValue;
	
	public float    displacement;

	public SpriteBase arrowLeft, 
		arrowRight, 
		arrowTop, 
		arrowBottom;
	
	public Button btnLeft, 
		btnRight, 
		btnTop, 
		btnBottom;

	public float	MAX_BORDER_VALUE	= 50, 
					animationSpeed		= 10, 
					begLimit			= 26,
					endLimit			= 26		;
	

	// Use this for initialization
	void Start () {
		btnLeft.OnButtonClick += OnArrowClick;
		btnRight.OnButtonClick += OnArrowClick;
		btnTop.OnButtonClick += OnArrowClick;
		btnBottom.OnButtonClick += OnArrowClick;


	}
	
	// Update is called once per frame
	void Update () {
		displacement = scrollView.Displacement;
		
		// Example: a displacement of -30 with begLimit 26 gives -4, below 0, so the start fade and
		// arrow turn on; content must be scrolled more than begLimit from the start.
		if(displacement + begLimit < 0)
			begTarget = 1;
		else begTarget = 0;
		
		// The end edge turns on while more than endLimit of content lies beyond the visible size.
		if(scrollView.ContentSize + displacement - scrollView.Size > endLimit)
			endTarget = 1;
		else endTarget = 0;
		
		
		// The values are moved toward their targets by go_to with a step of Time.deltaTime *
		// animationSpeed, so the fades ease in and out over a few frames instead of jumping.
		MathEx.go_to(ref begValue,	begTarget,	Time.deltaTime * animationSpeed);
		MathEx.go_to(ref endValue,	endTarget,	Time.deltaTime * animationSpeed);
			
		// Dimension 1 fades the top and bottom edges, and Dimension 0 fades the left and right
		// edges.
		clippingPanel.topFade    = scrollView.Dimension == 1 ? MAX_BORDER_VALUE * begValue : 0;
		clippingPanel.bottomFade = scrollView.Dimension == 1 ? MAX_BORDER_VALUE * endValue : 0;
			
		clippingPanel.leftFade	 = scrollView.Dimension == 0 ? MAX_BORDER_VALUE * begValue : 0;
		clippingPanel.rightFade	 = scrollView.Dimension == 0 ? MAX_BORDER_VALUE * endValue : 0;
			
		if(arrowLeft != null)	arrowLeft.color.a	= begValue;
		if(arrowRight != null)	arrowRight.color.a	= endValue;
			
		if(arrowTop != null)	arrowTop.color.a	= begValue;
		if(arrowBottom != null)	arrowBottom.color.a	= endValue;
			
		// Buttons follow the targets rather than the eased values, so they turn on and off at once
		// while the arrows fade.
		btnLeft.SetActive	(begTarget == 1);
		btnRight.SetActive	(endTarget == 1);
		btnTop.SetActive	(begTarget == 1);
		btnBottom.SetActive	(endTarget == 1);
	}

	void OnArrowClick(Button who) {
		Debug.Log("Arrow " + who.name + " pressed");
		// The start buttons scroll to position 0 and the end buttons scroll to the full content
		// size.
		scrollView.ScrollToPos( who == btnLeft || who == btnTop ? 0 : scrollView.ContentSize, true, false );
	}
}
