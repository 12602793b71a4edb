// Stand-in for NGUI's panels and lists (global namespace, as in NGUI 3.x): UIPanel, UIScrollView,
// SpringPanel, UIGrid. They keep their values; clipping, dragging, springing and repositioning do
// nothing. UIGrid's children are its Transform's children.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    private float mAlpha = 1f;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    /// <summary>Clip region: x, y = centre, z, w = size.</summary>
    public Vector4 baseClipRegion { get; set; }
    public Vector2 clipOffset { get; set; }

    /// <summary>The clip region's size, or the screen's when no region is set.</summary>
    public Vector2 GetViewSize()
    {
        Vector4 region = baseClipRegion;
        if (region.z > 0f && region.w > 0f)
            return new Vector2(region.z, region.w);
        return new Vector2(Screen.width, Screen.height);
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }

    public bool restrictWithinPanel = true;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    /// <summary>Always zero: nothing is dragged here.</summary>
    public Vector3 currentMomentum { get; set; }

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
}

public class UIGrid : MonoBehaviour
{
    public void Reposition() { }

    /// <summary>The active children of this transform, in order (as NGUI's grid lists them).</summary>
    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (t.gameObject.activeSelf)
                list.Add(t);
        }
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    public void AddChild(Transform trans)
    {
        if (trans != null)
            trans.parent = transform;
    }

    /// <summary>As in NGUI: true when t was listed; it stays parented (the grid only repositions).</summary>
    public bool RemoveChild(Transform t)
    {
        return GetChildList().Remove(t);
    }
}
