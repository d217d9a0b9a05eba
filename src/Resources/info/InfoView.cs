/*
 * Builds the info panel in code and registers it as the "info/InfoView" resource at load. The
 * factory makes the root and its InfoView, then adds every part through the small helpers below.
 * Add creates a named child carrying a Control with its anchors and design size. Background adds a
 * tinted Sprite9, and Icon adds a Sprite whose texture path is taken from its parent's object name
 * and its own. Once all parts exist, Wire fills five non-public InfoView fields by reflection, and
 * the Interface layer is applied to the whole tree last, so every child made above gets it.
 */
using System.Reflection;
using Evrerel.Interface;
using Evrerel.SolarWalk;
using UnityEngine;
using Sprite = Evrerel.Interface.Sprite;

/// <summary>
/// The info panel over the whole screen. "NavigationBar" on top (title, back and share, which
/// the view moves under its "SafeZone"); "PanelMenu" with the section buttons "Menu*" in
/// "SafeZone/MenuScrollView" (each an "icon", "locked" and "arrow"; the object item also
/// "iconNo3D"); "MenuFadeIcons" with the menu's scroll arrows; the facts bar "FactView" (its text at
/// "SafeZone/text") and the "RateView" along the bottom; "PanelSlider" with the section contents
/// in "SafeZone/MainView/SafeZone"; "BigGallery". The view sets the anchors and sizes of the
/// panels itself in OnLayout.
/// </summary>
public static class InfoViewPrefab
{
	/// <summary>
	/// Also the side of the square back and share buttons, 44 by 44.
	/// </summary>
	const float BarHeight = 44;
	/// <summary>
	/// Shared by the facts bar and the rate bar, which are both anchored to the bottom edge.
	/// </summary>
	const float BottomHeight = 60;
	/// <summary>
	/// Star i sits at i times this along x inside a box five stars wide, so star3 starts at 72 in a
	/// 180-wide box.
	/// </summary>
	const float StarSize = 36;
	/// <summary>
	/// Dark blue-grey backing at 85% opacity, used by every Background.
	/// </summary>
	static readonly Color Back = new Color(0.08f, 0.1f, 0.13f, 0.85f);

	/// <summary>
	/// Buttons are created in this order, and each name also picks its texture folder, e.g.
	/// Textures/Interface/Info/MenuGallery/icon.
	/// </summary>
	static readonly string[] MenuItems = { "MenuObject", "MenuGenInfo", "MenuFigures", "MenuInterior", "MenuGallery", "MenuWiki" };

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("info/InfoView", () =>
		{
			GameObject root = new GameObject("InfoView");
			InfoView view = root.AddComponent<InfoView>();
			// The root stretches over both axes of its parent.
			view.Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE };

			// Navigation bar: the safe zone's design height is the bar's height without the inset.
			NavigationBar bar = Add<NavigationBar>(root, "NavigationBar", Control.anchor.BOTH_SIDE, Control.anchor.MAX_SIDE, new Vector2(0, BarHeight));
			// The bar's backing lets taps through, unlike the panel backings below.
			Background(bar.gameObject, "background", false);
			SafeZoneControl barZone = Add<SafeZoneControl>(bar.gameObject, "SafeZone", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, new Vector2(0, BarHeight));
			// Zero design size and centred, with an 18-point font.
			Add<SpriteText>(bar.gameObject, "InfoTitle", Control.anchor.CENTER, Control.anchor.CENTER, Vector2.zero).FontSize = 18;
			// The icon texture comes from the button's name:
			// Textures/Interface/Info/BackButton/icon.
			IconButton(bar.gameObject, "BackButton", Control.anchor.MIN_SIDE);
			IconButton(bar.gameObject, "ShareButton", Control.anchor.MAX_SIDE);

			// Section menu.
			Control menu = Add<Control>(root, "PanelMenu", Control.anchor.MIN_SIDE, Control.anchor.MIN_SIDE, Vector2.zero);
			// Both orientation backings are created and both take taps.
			Background(menu.gameObject, "BackViewLandscape", true);
			Background(menu.gameObject, "BackViewPortrait", true);
			SafeZoneControl menuZone = Add<SafeZoneControl>(menu.gameObject, "SafeZone", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			ScrollView scroll = Add<ScrollView>(menuZone.gameObject, "MenuScrollView", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			// Stored through the base field; the cast at the fade wiring works because Add
			// returned a FadeClippingPanel here.
			scroll.clippingPanel = Add<FadeClippingPanel>(scroll.gameObject, "FadeClippingPanel", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			foreach (string item in MenuItems)
			{
				// Every section button gets the same 50 by 50 size and anchors.
				Button button = Add<Button>(scroll.gameObject, item, Control.anchor.CENTER, Control.anchor.MAX_SIDE, new Vector2(50, 50));
				Icon(button.gameObject, "icon", 32, Control.anchor.CENTER);
				if (item == "MenuObject")
				{
					// Only the object item gets this alternate icon, and it starts inactive.
					Icon(button.gameObject, "iconNo3D", 32, Control.anchor.CENTER).gameObject.SetActive(false);
				}
				// A non-centred Icon is anchored at MAX_SIDE along x and MIN_SIDE along y, so the
				// lock and the arrow share that corner; the lock starts hidden.
				Icon(button.gameObject, "locked", 12, Control.anchor.MAX_SIDE).gameObject.SetActive(false);
				Icon(button.gameObject, "arrow", 10, Control.anchor.MAX_SIDE);
			}

			// A sibling of PanelMenu, not a child, so its arrows are not clipped by the scroll
			// view.
			Control fadeIcons = Add<Control>(root, "MenuFadeIcons", Control.anchor.MIN_SIDE, Control.anchor.MIN_SIDE, Vector2.zero);
			PanelMenuFade fade = fadeIcons.gameObject.AddComponent<PanelMenuFade>();
			fade.clippingPanel = (FadeClippingPanel)scroll.clippingPanel;
			fade.scrollView = scroll;
			// The out parameter writes each arrow sprite straight into the matching PanelMenuFade
			// field.
			fade.btnLeft = Arrow(fadeIcons, "btnLeft", Control.anchor.MIN_SIDE, Control.anchor.BOTH_SIDE, out fade.arrowLeft);
			fade.btnRight = Arrow(fadeIcons, "btnRight", Control.anchor.MAX_SIDE, Control.anchor.BOTH_SIDE, out fade.arrowRight);
			fade.btnTop = Arrow(fadeIcons, "btnTop", Control.anchor.BOTH_SIDE, Control.anchor.MAX_SIDE, out fade.arrowTop);
			fade.btnBottom = Arrow(fadeIcons, "btnBottom", Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE, out fade.arrowBottom);

			// Facts bar: a button; its height follows the text.
			Button facts = Add<Button>(root, "FactView", Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE, new Vector2(0, BottomHeight));
			Background(facts.gameObject, "background", false);
			SafeZoneControl factsZone = Add<SafeZoneControl>(facts.gameObject, "SafeZone", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			SpriteText factText = Add<SpriteText>(factsZone.gameObject, "text", Control.anchor.CENTER, Control.anchor.CENTER, Vector2.zero);
			// The text is inset 12 horizontally and 8 vertically on each side.
			factText.BorderMin = factText.BorderMax = new Vector2(12, 8);

			// Created after the facts bar, so both bottom bars exist before the content panel.
			RateBar(root);

			// Sliding content panel.
			Control slider = Add<Control>(root, "PanelSlider", Control.anchor.MAX_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Background(slider.gameObject, "BackViewLandscape", true);
			Background(slider.gameObject, "BackViewPortrait", true);
			SafeZoneControl sliderZone = Add<SafeZoneControl>(slider.gameObject, "SafeZone", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Control main = Add<Control>(sliderZone.gameObject, "MainView", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			// Plain Controls without sprites, unlike the tinted backings of the same name one
			// level up.
			Add<Control>(main.gameObject, "BackViewLandscape", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Add<Control>(main.gameObject, "BackViewPortrait", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Control content = Add<Control>(main.gameObject, "SafeZone", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			// Keeps every content list 8 points in from the MainView edges.
			content.BorderMin = content.BorderMax = new Vector2(8, 8);
			Add<ClippingPanel>(content.gameObject, "GalleryListClippingPanel", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Add<TextList>(content.gameObject, "TextList", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Add<TextList>(content.gameObject, "MythList", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Add<TableList>(content.gameObject, "TableList", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Add<TextList>(content.gameObject, "InteriorList", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Add<WebView>(content.gameObject, "WebWiki", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			Add<GalleryVList>(content.gameObject, "GalleryList", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
			// Stretched across the width, then anchored to the top and cut to 1 point high, so it
			// draws a thin line; it lets taps through.
			Sprite9 border = Background(content.gameObject, "border", false);
			border.Anchor[1] = Control.anchor.MAX_SIDE;
			border.DesignSize.y = 1;

			// Added after every other panel.
			Add<BigGalleryView>(root, "BigGallery", Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);

			// GetField returns null if a name does not match a non-public instance field of
			// InfoView, and SetValue then throws.
			Wire(view, "navigationBarSafeZoneControl", barZone);
			Wire(view, "menuPanelFadeIcons", fadeIcons);
			Wire(view, "menuPanelSafeZoneControl", menuZone);
			Wire(view, "factView", facts);
			Wire(view, "factViewSafeZoneControl", factsZone);
			// Runs last, so every child created above is moved to the Interface layer.
			Utils.SetLayerRecursively(root, LayerMask.NameToLayer("Interface"));
			return root;
		});
	}

	/// <summary>Five stars ("star1".."star5", each a "normal" and a lit "pressed" look) and the submit button with its title.</summary>
	static void RateBar(GameObject root)
	{
		RateView rate = Add<RateView>(root, "RateView", Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE, new Vector2(0, BottomHeight));
		// Unlike the bar backings, the rate bar itself takes taps.
		rate.MouseControl = true;
		Background(rate.gameObject, "background", false);
		// 5 × 36 gives a 180 by 36 box holding the five stars.
		rate.starsBox = Add<Control>(rate.gameObject, "starsBox", Control.anchor.MIN_SIDE, Control.anchor.CENTER, new Vector2(5 * StarSize, StarSize));
		rate.stars = new CheckBox[5];
		for (int i = 0; i < rate.stars.Length; i++)
		{
			CheckBox star = Add<CheckBox>(rate.starsBox.gameObject, "star" + (i + 1), Control.anchor.MIN_SIDE, Control.anchor.CENTER, new Vector2(StarSize, StarSize));
			star.BorderMin.x = i * StarSize;
			Icon(star.gameObject, "normal", 28, Control.anchor.CENTER);
			// The lit look is tinted gold; the normal look keeps its default colour.
			Icon(star.gameObject, "pressed", 28, Control.anchor.CENTER).color = new Color(1f, 0.8f, 0.2f);
			rate.stars[i] = star;
		}
		// Zero design width and 40 high, inset 16 from the left.
		rate.submit = Add<Button>(rate.gameObject, "submit", Control.anchor.MIN_SIDE, Control.anchor.CENTER, new Vector2(0, 40));
		rate.submit.BorderMin.x = 16;
		rate.submitTitle = Add<SpriteText>(rate.submit.gameObject, "title", Control.anchor.CENTER, Control.anchor.CENTER, Vector2.zero);
		// Gives the title 12 points of space on the left and right.
		rate.submitTitle.BorderMin.x = rate.submitTitle.BorderMax.x = 12;
	}

	static T Add<T>(GameObject parent, string name, Control.anchor x, Control.anchor y, Vector2 size) where T : Control
	{
		// The child's object name matters: Icon reads it to build texture paths.
		T control = PrefabParts.Child(parent, name).AddComponent<T>();
		control.Anchor = new[] { x, y };
		control.DesignSize = size;
		return control;
	}

	/// <summary>A stretched dark backing; panel backings take the taps, so they do not reach the 3D view.</summary>
	static Sprite9 Background(GameObject parent, string name, bool takesTaps)
	{
		// Fills its parent on both axes.
		Sprite9 back = Add<Sprite9>(parent, name, Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE, Vector2.zero);
		PrefabParts.Renderer(back.gameObject, "Interface/Sprite");
		back.color = Back;
		back.MouseControl = takesTaps;
		return back;
	}

	static Sprite Icon(GameObject parent, string name, float size, Control.anchor side)
	{
		// CENTER centres the sprite on both axes; any other side anchors x to that side and y to
		// MIN_SIDE.
		Sprite icon = Add<Sprite>(parent, name, side, side == Control.anchor.CENTER ? Control.anchor.CENTER : Control.anchor.MIN_SIDE, new Vector2(size, size));
		// The path joins the parent's object name and the icon's name, e.g. star1/normal or
		// btnTop/arrow.
		PrefabParts.Renderer(icon.gameObject, "Interface/Sprite").sharedMaterial.mainTexture = Resources.Load<Texture2D>("Textures/Interface/Info/" + parent.name + "/" + name);
		// Each icon takes its texture region as 64 by 64 UV units.
		icon.uv_width = icon.uv_height = 64;
		return icon;
	}

	static Button IconButton(GameObject parent, string name, Control.anchor side)
	{
		// A square BarHeight button, vertically centred, with a 28-point icon.
		Button button = Add<Button>(parent, name, side, Control.anchor.CENTER, new Vector2(BarHeight, BarHeight));
		Icon(button.gameObject, "icon", 28, Control.anchor.CENTER);
		return button;
	}

	static Button Arrow(Control parent, string name, Control.anchor x, Control.anchor y, out SpriteBase arrow)
	{
		// A 26-point button holding a 16-point arrow icon.
		Button button = Add<Button>(parent.gameObject, name, x, y, new Vector2(26, 26));
		arrow = Icon(button.gameObject, "arrow", 16, Control.anchor.CENTER);
		return button;
	}

	static void Wire(InfoView view, string field, Control value)
	{
		typeof(InfoView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, value);
	}
}
