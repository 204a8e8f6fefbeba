// Stand-in for NGUI's widgets and layout components (NGUI is not available here).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour {
	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

	public float alpha {
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// NGUI rebuilds the widget's geometry; nothing is drawn here.
	public void MarkAsChanged() { }
}

public class UILabel : UIWidget {
	public string text { get; set; } = "";
}

public class UISprite : UIWidget {
	public string spriteName { get; set; }
}

public class UIPanel : MonoBehaviour {
	public Vector4 clipRange { get; set; }
}

public class UIRoot : MonoBehaviour {
	public int manualHeight;
}

public class UIInput : MonoBehaviour {
	public string text { get; set; } = "";
}

// NGUI adds and enables a spring only while it scrolls a panel; none scrolls here, so it stays off.
public class SpringPanel : MonoBehaviour {
	public SpringPanel() { enabled = false; }
}

// A one-column list: when repositionNow is set, the active children are laid out top to bottom,
// cellHeight apart, at x 0, keeping their z.
public class UIGrid : MonoBehaviour {
	public float cellHeight;
	public bool repositionNow;

	void Update() {
		if (!repositionNow) return;
		repositionNow = false;
		int row = 0;
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (!child.gameObject.active) continue;
			child.localPosition = new Vector3(0f, 0f - cellHeight * row, child.localPosition.z);
			row++;
		}
	}
}
