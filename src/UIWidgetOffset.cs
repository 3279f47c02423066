/*
 * Holds an anchor side choice plus cached lookups for this object's UIWidget and UIAnchor
 * components.
 */
using UnityEngine;

public class UIWidgetOffset : MonoBehaviour {

	private const int WIDGET_OFFSET = 60;
	private const int ANCHOR_OFFSET = 80;

	public enum AnchorType {
		None,
		Left,
		Right
	}
	public AnchorType _anchorType;
	private ScreenOrientation? _lastOrientationChange;
	private UIWidget _widget;
	private UIAnchor _anchor;
	private int originalLeftAnchor = -1;
	private int originalRightAnchor = -1;

	private UIWidget widget {
		get {
			// The component is fetched once and cached; when it is absent, each access searches
			// again.
			if (_widget == null) {
				_widget = gameObject.GetComponent<UIWidget>() as UIWidget;
			}

			return _widget;
		}
	}
	
	private UIAnchor anchor {
		get {
			if (_anchor == null) {
				_anchor = gameObject.GetComponent<UIAnchor>() as UIAnchor;
			}
			
			return _anchor;
		}
	}
}
