// Stand-in for the NGUI plug-in (global namespace): widgets, sprites, labels, panels, the scroll view,
// the UI camera and the spring that moves a panel. Nothing is drawn; only the members the scripts use.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;

	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UISprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
	public string text = "";
	public Font trueTypeFont;
}

public class UIDrawCall
{
	public enum Clipping { None, SoftClip }
}

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping;
	public Vector2 size = new Vector2(720, 1280);

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	public Vector3[] worldCorners
	{
		get
		{
			Vector3 a = transform.TransformPoint(new Vector3(-size.x / 2, -size.y / 2));
			Vector3 b = transform.TransformPoint(new Vector3(size.x / 2, size.y / 2));
			return new[] { a, new Vector3(a.x, b.y), b, new Vector3(b.x, a.y) };
		}
	}
}

public class UIProgressBar : UIWidget
{
	public UIScrollView.OnDragNotification onDragFinished;
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public float momentumAmount = 35f;
	public Vector3 currentMomentum = Vector3.zero;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragFinished;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 totalDelta;
	}

	public static MouseOrTouch currentTouch;
	public int eventReceiverMask = -1;
}

/// <summary>Moves its panel to the target on the next frame, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		// strength is stored but never read here: this stub jumps straight to the target, whereas
		// NGUI's SpringPanel eases the panel toward it over several frames at a speed set by
		// strength.
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		transform.localPosition = target;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}

public static class NGUITools
{
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>Damps the velocity over deltaTime and returns the distance it covers meanwhile.</summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		float keep = Mathf.Exp(-strength * deltaTime);
		Vector3 offset = velocity * ((1f - keep) / strength);
		velocity = velocity * keep;
		return offset;
	}
}
