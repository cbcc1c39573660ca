/*
 * Navigation mesh: vertices, polygon nodes that index into them, the borders (edges shared by two
 * polygons) that link the nodes, and the XZ bounds. Height is ignored by every test.
 */
using System.Collections.Generic;

namespace Game.NavMesh
{
    public class navMeshInfo
    {
        public navVec3[] vecs = new navVec3[0];
        public navNode[] nodes = new navNode[0];
        /// <summary>Each edge shared by two polygons, one entry per pair.</summary>
        public navBorder[] borders = new navBorder[0];
        public navVec3 min = new navVec3();
        public navVec3 max = new navVec3();

        /// <summary>
        /// True when p lies inside the polygon or on its edge, in XZ. An edge point counts for both
        /// polygons that share it.
        /// </summary>
        public bool inPoly(navVec3 p, int[] poly)
        {
            if (poly == null || poly.Length < 3)
                return false;
            if (p.x < min.x || p.x > max.x || p.z < min.z || p.z > max.z)
                return false;
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                navVec3 a = vecs[poly[i]];
                navVec3 b = vecs[poly[j]];
                if (onSegment(p, a, b))
                    return true;
                // Crossing count of a ray towards +x.
                if ((a.z > p.z) != (b.z > p.z))
                {
                    double x = a.x + (p.z - a.z) * (b.x - a.x) / (b.z - a.z);
                    if (p.x < x)
                        inside = !inside;
                }
            }
            return inside;
        }

        private static bool onSegment(navVec3 p, navVec3 a, navVec3 b)
        {
            const double eps = 1e-6;
            double cross = (b.x - a.x) * (p.z - a.z) - (b.z - a.z) * (p.x - a.x);
            if (System.Math.Abs(cross) > eps * System.Math.Max(1.0, navVec3.DistAZ(a, b)))
                return false;
            return p.x >= System.Math.Min(a.x, b.x) - eps && p.x <= System.Math.Max(a.x, b.x) + eps
                && p.z >= System.Math.Min(a.z, b.z) - eps && p.z <= System.Math.Max(a.z, b.z) + eps;
        }

        /// <summary>XZ bounds of all vertices (y spans the vertex heights).</summary>
        public void calcBound()
        {
            if (vecs.Length == 0)
            {
                min = new navVec3();
                max = new navVec3();
                return;
            }
            min = vecs[0].clone();
            max = vecs[0].clone();
            foreach (navVec3 v in vecs)
            {
                min.x = System.Math.Min(min.x, v.x); max.x = System.Math.Max(max.x, v.x);
                min.y = System.Math.Min(min.y, v.y); max.y = System.Math.Max(max.y, v.y);
                min.z = System.Math.Min(min.z, v.z); max.z = System.Math.Max(max.z, v.z);
            }
        }

        /// <summary>
        /// Links the nodes: every edge (vertex pair) found in two polygons becomes a border. Needs
        /// each node's genBorder first.
        /// </summary>
        public void genBorder()
        {
            Dictionary<string, List<int>> owners = new Dictionary<string, List<int>>();
            foreach (navNode node in nodes)
            {
                foreach (string name in node.borderByPoint)
                {
                    List<int> l;
                    if (!owners.TryGetValue(name, out l))
                    {
                        l = new List<int>();
                        owners.Add(name, l);
                    }
                    l.Add(node.nodeID);
                }
            }
            List<navBorder> list = new List<navBorder>();
            foreach (KeyValuePair<string, List<int>> kv in owners)
            {
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    for (int j = i + 1; j < kv.Value.Count; j++)
                    {
                        string[] pts = kv.Key.Split('-');
                        navBorder b = new navBorder();
                        b.borderName = kv.Key;
                        b.nodeA = kv.Value[i];
                        b.nodeB = kv.Value[j];
                        b.pointA = int.Parse(pts[0]);
                        b.pointB = int.Parse(pts[1]);
                        navVec3 pa = vecs[b.pointA];
                        navVec3 pb = vecs[b.pointB];
                        b.length = (float)navVec3.DistAZ(pa, pb);
                        b.center = new navVec3();
                        b.center.x = (pa.x + pb.x) / 2;
                        b.center.y = (pa.y + pb.y) / 2;
                        b.center.z = (pa.z + pb.z) / 2;
                        list.Add(b);
                    }
                }
            }
            borders = list.ToArray();
        }

        /// <summary>The border between two nodes, or null when they are not linked.</summary>
        public navBorder getBorder(int nodeA, int nodeB)
        {
            foreach (navBorder b in borders)
            {
                if ((b.nodeA == nodeA && b.nodeB == nodeB) || (b.nodeA == nodeB && b.nodeB == nodeA))
                    return b;
            }
            return null;
        }
    }
}
