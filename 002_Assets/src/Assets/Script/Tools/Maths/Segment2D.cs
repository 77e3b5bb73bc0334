/*
 * Holds a 2D segment as two points and answers geometric questions about it. A Rect constructor
 * orders its two points by x, a centre-and-length constructor builds a horizontal line, and
 * ChangeTo2P1 keeps the given order, so Min is not always the left end. IntersectSque1 clips the
 * segment against the unit square, and YAt samples its height at an x. QuadrangleAndIntersect
 * tests the area swept from an earlier segment to this one against another segment, using the
 * private Cross, OnSegment, Intersect and Inside helpers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Tools.Maths
{
    /// <summary>
    /// 2D线段：地面阻挡层（Rect的x,y为起点，width,height为终点）或生物脚底的水平碰撞线
    /// </summary>
    public class Segment2D
    {
        /// <summary>
        /// 左端点
        /// </summary>
        public Vector2 Min;
        /// <summary>
        /// 右端点
        /// </summary>
        public Vector2 Max;

        public Segment2D()
        {
        }

        /// <summary>
        /// 以pos为中心、长度为length的水平线段
        /// </summary>
        public Segment2D(Vector3 pos, float length)
        {
            ChangeToLength(pos, length);
        }

        /// <summary>
        /// 地面阻挡层：(x,y)到(width,height)
        /// </summary>
        public Segment2D(Rect r)
        {
            Vector2 a = new Vector2(r.x, r.y);
            Vector2 b = new Vector2(r.width, r.height);
            // When the x values are equal, a stays Min. For example, Rect(5,2,1,7) gives Min (1,7)
            // and Max (5,2).
            Min = a.x <= b.x ? a : b;
            Max = a.x <= b.x ? b : a;
        }

        public Vector2 Center
        {
            get { return (Min + Max) * 0.5f; }
        }

        public void ChangeToLength(Vector3 pos, float length)
        {
            // For pos.x 10 and length 4 this gives x values 8 and 12, both at pos.y. The z of pos
            // is dropped.
            Min = new Vector2(pos.x - length * 0.5f, pos.y);
            Max = new Vector2(pos.x + length * 0.5f, pos.y);
        }

        /// <summary>
        /// 改为由p1指向p2的线段(Min为起点p1, Max为终点p2)
        /// </summary>
        public void ChangeTo2P1(Vector2 p1, Vector2 p2)
        {
            Min = p1;
            Max = p2;
        }

        /// <summary>
        /// 由起点指向终点的单位方向
        /// </summary>
        public Vector2 Dir
        {
            // A zero-length segment gives Vector2.zero, because that is what Unity's normalized
            // returns for a zero vector.
            get { return (Max - Min).normalized; }
        }

        public float Length
        {
            get { return (Max - Min).magnitude; }
        }

        /// <summary>
        /// 线段与边长为1的正方形(0,0)-(1,1)(视口)四条边的交点, 按离起点由近到远排列; 不相交时为空
        /// </summary>
        public List<Vector2> IntersectSque1()
        {
            // Points on the segment are Min + d*t with t in 0..1. For each edge value 0 and 1, the
            // loop solves for the vertical edge x=edge and the horizontal edge y=edge. It skips
            // any axis the segment does not move along.
            Vector2 d = Max - Min;
            List<float> ts = new List<float>();
            for (int edge = 0; edge <= 1; ++edge)
            {
                if (Mathf.Abs(d.x) > 0.000001f)
                {
                    float t = (edge - Min.x) / d.x;
                    float y = Min.y + d.y * t;
                    // Contains compares exact floats, so a corner hit twice with the same t is
                    // kept once. For example, (-1,-1) to (2,2) meets x=0 and y=0 both at t=1/3,
                    // which yields (0,0) and then (1,1). A segment lying wholly inside the square
                    // returns an empty list.
                    if (t >= 0f && t <= 1f && y >= 0f && y <= 1f && !ts.Contains(t)) ts.Add(t);
                }
                if (Mathf.Abs(d.y) > 0.000001f)
                {
                    float t = (edge - Min.y) / d.y;
                    float x = Min.x + d.x * t;
                    if (t >= 0f && t <= 1f && x >= 0f && x <= 1f && !ts.Contains(t)) ts.Add(t);
                }
            }
            // Sorting by t orders the hits from Min toward Max.
            ts.Sort();
            List<Vector2> ret = new List<Vector2>();
            for (int i = 0; i < ts.Count; ++i)
            {
                ret.Add(Min + d * ts[i]);
            }
            return ret;
        }

        public void CopyTo(ref Segment2D s)
        {
            // A null target is replaced through ref by a new instance.
            if (null == s)
            {
                s = new Segment2D();
            }
            s.Min = Min;
            s.Max = Max;
        }

        public bool SameTo(Segment2D s)
        {
            // Unity's Vector2 == treats vectors within a tiny distance of each other as equal.
            return null != s && Min == s.Min && Max == s.Max;
        }

        /// <summary>
        /// 线段上横坐标x处的纵坐标（x限制在线段范围内）
        /// </summary>
        public float YAt(float x)
        {
            // If Max is not right of Min by at least 0.00001, the higher endpoint's y is returned.
            // This covers a vertical segment or one reversed by ChangeTo2P1.
            if (Max.x - Min.x < 0.00001f)
            {
                return Mathf.Max(Min.y, Max.y);
            }
            // Clamp01 makes an x beyond either end give that end's y. For example, on
            // (0,0)-(10,5), x=4 gives t=0.4 and y=2.
            float t = Mathf.Clamp01((x - Min.x) / (Max.x - Min.x));
            return Min.y + (Max.y - Min.y) * t;
        }

        /// <summary>
        /// 由pre移动到本线段所扫过的四边形与segment相交时，hitPoint为segment上本线段中心横坐标处的点
        /// </summary>
        public bool QuadrangleAndIntersect(Segment2D pre, Segment2D segment, ref Vector2 hitPoint)
        {
            // The vertex order pre.Min, pre.Max, Max, Min walks the quad's boundary, so each
            // neighbouring pair forms an edge. A hit is either endpoint of segment lying inside
            // the quad or any edge crossing it, and the loop stops at the first crossing.
            Vector2[] quad = { pre.Min, pre.Max, Max, Min };
            bool hit = Inside(quad, segment.Min) || Inside(quad, segment.Max);
            for (int i = 0; !hit && i < 4; ++i)
            {
                hit = Intersect(quad[i], quad[(i + 1) % 4], segment.Min, segment.Max);
            }
            if (hit)
            {
                // hitPoint takes this segment's centre x, clamped onto segment by YAt. When there
                // is no hit, hitPoint is left untouched.
                float x = Center.x;
                hitPoint = new Vector2(x, segment.YAt(x));
            }
            return hit;
        }

        static float Cross(Vector2 o, Vector2 a, Vector2 b)
        {
            float c = (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
            // Values near zero are snapped to exactly 0, so the collinear tests can compare with
            // 0.
            return Mathf.Abs(c) < 0.000001f ? 0f : c;
        }

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            // This is a bounding-box test, so it only means "on the segment" once p is already
            // known to be collinear.
            return Mathf.Min(a.x, b.x) <= p.x && p.x <= Mathf.Max(a.x, b.x)
                && Mathf.Min(a.y, b.y) <= p.y && p.y <= Mathf.Max(a.y, b.y);
        }

        static bool Intersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            // A proper crossing means each segment's endpoints lie strictly on opposite sides of
            // the other's line.
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                return true;
            }
            // This covers touching ends and collinear overlap.
            return (d1 == 0 && OnSegment(c, d, a)) || (d2 == 0 && OnSegment(c, d, b))
                || (d3 == 0 && OnSegment(a, b, c)) || (d4 == 0 && OnSegment(a, b, d));
        }

        static bool Inside(Vector2[] quad, Vector2 p)
        {
            bool pos = false, neg = false;
            for (int i = 0; i < quad.Length; ++i)
            {
                float c = Cross(quad[i], quad[(i + 1) % quad.Length], p);
                pos |= c > 0;
                neg |= c < 0;
            }
            // Returns true when every nonzero cross product has the same sign. Points on an edge
            // give 0 and don't count. If all products are 0, the result is false.
            return pos != neg;
        }
    }
}
