/*
 * Stand-in for the NGUI widgets the garage screens use (not the NGUI package): labels, scroll bars,
 * sprites, a grid that lays its rows out in order and a draggable panel, with NGUITools' helpers
 * for adding and removing rows.
 */
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
	public Color color = new Color(1, 1, 1);
}

public class UIScrollBar : MonoBehaviour
{
	float value;

	/// <summary>The bar's position, kept within 0..1.</summary>
	public float scrollValue
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 50f;

	/// <summary>Puts the children one under another, in their order.</summary>
	public void Reposition()
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).localPosition = new Vector3(0, -i * cellHeight, 0);
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>Scrolls the panel back to its start.</summary>
	public void ResetPosition()
	{
		transform.localPosition = Vector3.zero;
	}
}

public static class NGUITools
{
	/// <summary>A copy of prefab under parent, at the parent's origin and on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = new Vector3(1, 1, 1);
		go.layer = parent.layer;
		return go;
	}

	public static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}
}
