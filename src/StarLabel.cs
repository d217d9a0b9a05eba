/*
 * A star name label built from a text mesh child and a line sprite child, exposing their colour,
 * text and font size. Setting Text measures the rendered text width and stores it in width. Awake
 * must run before the Text, colour or font accessors are used, because they go through the cached
 * children.
 */
using UnityEngine;
using Evrerel.Interface;

public class StarLabel : Control {

	public float OverallWidth = 256;
	private Transform _textPart;
	private Transform _linesPart;
	private TextMesh _textMesh;
	public float dx, width;
	private ConstSprite _sprite;	
	private static float _leftWidth;
	private string _newText;
	
	public string Text {
		get {return this._textMesh.text;}
		set {
			this._newText = value;
			this._textMesh.text = this._newText;
			var textWidth = _textPart.GetComponent<Renderer>().bounds.size.x;
			UpdateLayout(textWidth);
		}
	}
	
	/// <summary>
	/// Visibility factor set by StarLabels; a value of 0 there pushes the label beyond the far
	/// plane and excludes it from hit tests.
	/// </summary>
	public float Hide { get; set; }
	
	/// <summary>
	/// Writes sharedMaterial, so every renderer using that material changes; color instead gives
	/// each renderer its own material copy.
	/// </summary>
	public Color shColor {
		get { return _textPart.GetComponent<Renderer>().sharedMaterial.color;}
		set { _textPart.GetComponent<Renderer>().sharedMaterial.color = value;

			_linesPart.GetComponent<Renderer>().sharedMaterial.color = value;}
	}
	
	public Color color {
		get { return _textPart.GetComponent<Renderer>().material.color;}
		set { _textPart.GetComponent<Renderer>().material.color = value;

			_linesPart.GetComponent<Renderer>().material.color = value;}
	}

	public int FontSize {
		get { return _textMesh.fontSize; }
		set { _textMesh.fontSize = value; }
	}

	override public void Awake() {
		base.Awake();
		
		_textPart = transform.Find("StarLabelText");
		_linesPart = transform.Find("StarLabelLines");
		_textMesh = _textPart.GetComponent<TextMesh>();
		_sprite = _linesPart.GetComponent<ConstSprite>();
	}
	
	void Start() {
		var scale = Utils.PixelScale(1);

		// no scaling on large screens with no zoom
		scale = 1;

		FontSize = (int)(FontSize * scale);
		_sprite.xy_width *= scale;
		_sprite.UpdateMesh();
		_textMesh.transform.position = new Vector3(0f, -10 * scale, 0f);
		var textWidth = _textPart.GetComponent<Renderer>().bounds.size.x;
		UpdateLayout(textWidth);
	}

	public void UpdateLayout(float middleWidth) {
		width = middleWidth;
		middleWidth = (int)(middleWidth + 0.5);
		_textPart.localPosition = new Vector3(0f, _textPart.localPosition.y, 0f);
	}
}
