/*
 * Path finding on a navMeshInfo: A* over the polygons (neighbours share an edge), then way points
 * pulled tight through the shared edges (funnel). radius keeps the path that far from the ends of
 * each shared edge; an edge shorter than two radii cannot be crossed.
 */
using System.Collections.Generic;

namespace Game.NavMesh
{
    public static class pathFinding
    {
        /// <summary>
        /// Node ids from startPoly to endPoly, both included, or null when endPoly cannot be
        /// reached. The cost is the XZ length through the centres of the crossed edges.
        /// </summary>
        public static int[] calcAStarPolyPath(navMeshInfo info, int startPoly, int endPoly, navVec3 vStart, navVec3 vEnd, float radius)
        {
            int count = info.nodes.Length;
            if (startPoly < 0 || startPoly >= count || endPoly < 0 || endPoly >= count)
                return null;
            if (startPoly == endPoly)
                return new int[] { startPoly };

            List<navBorder>[] links = new List<navBorder>[count];
            for (int i = 0; i < count; i++)
                links[i] = new List<navBorder>();
            foreach (navBorder b in info.borders)
            {
                if (b.length < 2f * radius)
                    continue;
                links[b.nodeA].Add(b);
                links[b.nodeB].Add(b);
            }

            double[] g = new double[count];
            double[] f = new double[count];
            int[] parent = new int[count];
            navVec3[] entry = new navVec3[count];
            bool[] closed = new bool[count];
            List<int> open = new List<int>();
            for (int i = 0; i < count; i++)
            {
                g[i] = double.MaxValue;
                parent[i] = -1;
            }
            g[startPoly] = 0;
            f[startPoly] = navVec3.DistAZ(vStart, vEnd);
            entry[startPoly] = vStart;
            open.Add(startPoly);

            while (open.Count > 0)
            {
                int best = 0;
                for (int i = 1; i < open.Count; i++)
                {
                    if (f[open[i]] < f[open[best]])
                        best = i;
                }
                int cur = open[best];
                open.RemoveAt(best);
                if (cur == endPoly)
                {
                    List<int> path = new List<int>();
                    for (int n = cur; n != -1; n = parent[n])
                        path.Add(n);
                    path.Reverse();
                    return path.ToArray();
                }
                closed[cur] = true;
                foreach (navBorder b in links[cur])
                {
                    int next = b.nodeA == cur ? b.nodeB : b.nodeA;
                    if (closed[next])
                        continue;
                    double cost = g[cur] + navVec3.DistAZ(entry[cur], b.center);
                    if (cost >= g[next])
                        continue;
                    g[next] = cost;
                    f[next] = cost + navVec3.DistAZ(b.center, vEnd);
                    parent[next] = cur;
                    entry[next] = b.center;
                    if (!open.Contains(next))
                        open.Add(next);
                }
            }
            return null;
        }

        /// <summary>
        /// Way points from vStart to vEnd through the polygons of path (as calcAStarPolyPath gives
        /// them): the corners where the path turns, then vEnd. vStart itself is not included.
        /// </summary>
        public static List<UnityEngine.Vector3> calcWayPoints(navMeshInfo info, navVec3 vStart, navVec3 vEnd, int[] path, float radius)
        {
            // Portals: the crossing segment of each shared edge as (left, right) seen walking.
            List<navVec3> lefts = new List<navVec3>();
            List<navVec3> rights = new List<navVec3>();
            lefts.Add(vStart);
            rights.Add(vStart);
            for (int i = 0; i + 1 < path.Length; i++)
            {
                navBorder b = info.getBorder(path[i], path[i + 1]);
                if (b == null)
                    continue;
                navVec3 a = info.vecs[b.pointA];
                navVec3 c = info.vecs[b.pointB];
                navVec3 from = info.nodes[path[i]].center;
                navVec3 dir = new navVec3();
                dir.x = b.center.x - from.x;
                dir.z = b.center.z - from.z;
                navVec3 toA = new navVec3();
                toA.x = a.x - from.x;
                toA.z = a.z - from.z;
                if (dir.x * toA.z - dir.z * toA.x < 0)
                {
                    navVec3 t = a;
                    a = c;
                    c = t;
                }
                // Pull both ends in by radius, so the path does not graze the corners.
                double len = navVec3.DistAZ(a, c);
                double k = len > 2 * radius ? radius / len : 0.5;
                lefts.Add(lerp(a, c, k));
                rights.Add(lerp(c, a, k));
            }
            lefts.Add(vEnd);
            rights.Add(vEnd);

            List<UnityEngine.Vector3> points = new List<UnityEngine.Vector3>();
            navVec3 apex = vStart, left = vStart, right = vStart;
            int apexIndex = 0, leftIndex = 0, rightIndex = 0;
            for (int i = 1; i < lefts.Count; i++)
            {
                navVec3 l = lefts[i];
                navVec3 r = rights[i];

                // Right edge moves in when r is not to the right of it.
                if (area(apex, right, r) >= 0)
                {
                    if (same(apex, right) || area(apex, left, r) < 0)
                    {
                        right = r;
                        rightIndex = i;
                    }
                    else
                    {
                        // r crossed the left edge: the left end is a corner.
                        apex = left;
                        apexIndex = leftIndex;
                        addPoint(points, apex);
                        left = right = apex;
                        leftIndex = rightIndex = apexIndex;
                        i = apexIndex;
                        continue;
                    }
                }

                // Left edge moves in when l is not to the left of it.
                if (area(apex, left, l) <= 0)
                {
                    if (same(apex, left) || area(apex, right, l) > 0)
                    {
                        left = l;
                        leftIndex = i;
                    }
                    else
                    {
                        apex = right;
                        apexIndex = rightIndex;
                        addPoint(points, apex);
                        left = right = apex;
                        leftIndex = rightIndex = apexIndex;
                        i = apexIndex;
                        continue;
                    }
                }
            }
            addPoint(points, vEnd);
            return points;
        }

        /// <summary>Twice the signed XZ area of (o, a, b): positive when b lies left of o→a.</summary>
        private static double area(navVec3 o, navVec3 a, navVec3 b)
        {
            return (a.x - o.x) * (b.z - o.z) - (a.z - o.z) * (b.x - o.x);
        }

        private static bool same(navVec3 a, navVec3 b)
        {
            return System.Math.Abs(a.x - b.x) < 1e-9 && System.Math.Abs(a.z - b.z) < 1e-9;
        }

        private static navVec3 lerp(navVec3 a, navVec3 b, double k)
        {
            navVec3 v = new navVec3();
            v.x = a.x + (b.x - a.x) * k;
            v.y = a.y + (b.y - a.y) * k;
            v.z = a.z + (b.z - a.z) * k;
            return v;
        }

        private static void addPoint(List<UnityEngine.Vector3> points, navVec3 p)
        {
            UnityEngine.Vector3 v = p.cloneVector3();
            if (points.Count > 0 && (points[points.Count - 1] - v).sqrMagnitude < 1e-10f)
                return;
            points.Add(v);
        }
    }
}
