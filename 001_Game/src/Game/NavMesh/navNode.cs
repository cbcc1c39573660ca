/*
 * One polygon of the navigation mesh: its id (position in the mesh), its vertex indices, the names
 * of its edges and its centre.
 */
using System.Collections.Generic;

namespace Game.NavMesh
{
    public class navNode
    {
        public int nodeID;
        public int[] poly = new int[0];
        /// <summary>Edge names "low-high" (vertex indices), one per polygon edge.</summary>
        public string[] borderByPoint = new string[0];
        public navVec3 center = new navVec3();

        public static string borderName(int a, int b)
        {
            return a < b ? a + "-" + b : b + "-" + a;
        }

        public void genBorder()
        {
            List<string> list = new List<string>();
            for (int i = 0; i < poly.Length; i++)
            {
                int a = poly[i];
                int b = poly[(i + 1) % poly.Length];
                if (a != b)
                    list.Add(borderName(a, b));
            }
            borderByPoint = list.ToArray();
        }

        /// <summary>Average of the polygon's vertices.</summary>
        public void genCenter(navMeshInfo info)
        {
            center = new navVec3();
            if (poly.Length == 0)
                return;
            foreach (int i in poly)
            {
                center.x += info.vecs[i].x;
                center.y += info.vecs[i].y;
                center.z += info.vecs[i].z;
            }
            center.x /= poly.Length;
            center.y /= poly.Length;
            center.z /= poly.Length;
        }

        /// <summary>Ids of the nodes that share an edge with this one.</summary>
        public int[] getLinked(navMeshInfo info)
        {
            List<int> list = new List<int>();
            foreach (navBorder b in info.borders)
            {
                int other = b.nodeA == nodeID ? b.nodeB : (b.nodeB == nodeID ? b.nodeA : -1);
                if (other >= 0 && !list.Contains(other))
                    list.Add(other);
            }
            return list.ToArray();
        }
    }
}
