using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BezierCurve 
{
    public enum TangentMode
    {
        Smooth,
        Break,
        Flat
    };

    public enum LineMode
    {
        Straight,
        Bezier
    };

    [Serializable]
    public class BezierPoint
    {
        public Vector2 p;
        public Vector2 lt; // 이전 tangent thick position
        public Vector2 rt; // 다음 tangent thick position
        public TangentMode tangentMode;
        public LineMode lineMode;

        public BezierPoint(float time, float value)
        {
            p = new Vector2(time, value);
            // Default tangents point 5 units left and right, then get scaled by tangentScale.
            lt = -Vector2.right * 5f;
            rt = Vector2.right * 5f;
            tangentMode = TangentMode.Smooth;
            lineMode = LineMode.Bezier;
        }
    };

    [SerializeField]
    public List<BezierPoint> lstBezierPoint = new List<BezierPoint>();
    public float tangentScale = 5f;

    public int length { get { return lstBezierPoint.Count; } }

    public BezierPoint GetPoint(int idx)
    {
        if (idx < 0 || idx >= length) { Debug.LogError("Overflow index: " + idx); return null; }

        return lstBezierPoint[idx];
    }

    /// <summary>
    /// Evaluates the segment from keyIdx to keyIdx+1 at time 0..1 in the transform's space; the
    /// last point has no segment.
    /// </summary>
    public Vector2 GetBezierPosition(Transform trs, int keyIdx, float time)
    {
        if (keyIdx >= lstBezierPoint.Count - 1)
        {
            Debug.LogError("Overflow index: " + keyIdx + ", count: " + lstBezierPoint.Count);
            return Vector3.zero;
        }

        BezierPoint bp = lstBezierPoint[keyIdx];
        BezierPoint bpnext = lstBezierPoint[keyIdx + 1];

        Vector2 s = trs.TransformPoint(bp.p);
        Vector2 e = trs.TransformPoint(bpnext.p);
        Vector2 st, et;
        switch (bp.lineMode)
        {
            case LineMode.Straight:
                // Straight mode interpolates linearly; the segment's mode comes from its starting
                // point.
                return s + (e - s) * time;

            case LineMode.Bezier:
                //실제 트랜스폼에서의 포지션에 기반한 베지어 커브 지점을 return
                st = trs.TransformPoint(bp.p + bp.rt * tangentScale);
                et = trs.TransformPoint(bpnext.p + bpnext.lt * tangentScale);

                return CubeBezier(s, st, e, et, time);
        }

        return Vector2.zero;
    }

    // Bezier는 베지어 곡선 상의 현재 지점 계산하는 함수
    // s는 첫번째 위치, e는 두번쨰 위치, st은 첫번쨰 tangent thick 위치, et는 두번쨰 tangent thick 위치, t는 시간
    private Vector2 CubeBezier(Vector2 s, Vector2 st, Vector2 e, Vector2 et, float t)
    {
        // Standard cubic Bernstein form; t=0 gives s and t=1 gives e.
        float r = 1f - t;
        float tt = r * t;

        // 수학의 bezier 공식 확인
        return r * r * r * s + 3f * r * tt * st + 3f * tt * t * et + t * t * t * e;
    }
}
