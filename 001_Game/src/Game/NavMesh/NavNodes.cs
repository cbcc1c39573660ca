/*
 * Double-precision 3D vector with path-finding helpers that mostly work in the XZ ground plane and
 * ignore height, plus a record for a border between two navigation nodes.
 */
namespace Game.NavMesh{

	public class navVec3{
		
		public double x;
		public double y;
		public double z;

		public navVec3()
		{
			x = 0.0;
			y = 0.0;
			z = 0.0;
		}
		
		/// <summary>
		/// Float inputs are widened to double; cloneVector3 narrows the values back to float.
		/// </summary>
		public navVec3(float fx,float fy,float fz)
		{
			x = fx;
			y = fy;
			z = fz;
		}

        public navVec3(UnityEngine.Vector3 vData)
        {
            x = vData.x;
            y = vData.y;
            z = vData.z;
        }

		public UnityEngine.Vector3 cloneVector3(){
			UnityEngine.Vector3 vData;
			vData.x = (float)x;
			vData.y = (float)y;
			vData.z = (float)z;
			return vData;
		}
	
		public navVec3 clone(){
			navVec3 d = new navVec3();
			d.x = x;
			d.y = y;
			d.z = z;
			return d;
		}
	
		//返回XZ平面上的距离
		public static double DistAZ(navVec3 start,navVec3 end)
		{
			// Height is ignored. For example, (0,5,0) to (3,9,4) gives 5.
			double x = end.x-start.x;
			double z = end.z-start.z;
			double ret = System.Math.Sqrt(x*x+z*z);
			return ret;
		}
		
		/// <summary>
		/// Unit direction from start to end in XZ, with y set to 0. For example, (0,0,0) to (3,0,4)
		/// gives (0.6,0,0.8).
		/// </summary>
		public static navVec3 NormalAZ(navVec3 start,navVec3 end)
		{
			double x = end.x-start.x;
			double z = end.z-start.z;
			double dist = System.Math.Sqrt(x*x+z*z);
			x = x/dist;
			z = z/dist;
			
			navVec3 ret = new navVec3();
			ret.x = x;
			ret.y = 0;
			ret.z = z;
			return ret;
		}
	
		public static navVec3 Cross(navVec3 start,navVec3 end)
		{
			navVec3 d = new navVec3();
			
			d.x = start.y * end.z - start.z * end.y;
			d.y = start.z * end.x - start.x * end.z;
			d.z = start.x * end.y - start.y * end.x;
			return d;
		}
		
		/// <summary>
		/// Dot product of the XZ parts only.
		/// </summary>
		public static double DotAZ(navVec3 start,navVec3 end)
		{
			
			double v = start.x * end.x + start.z * end.z;
			return v;
		}

        /// <summary>
        /// Signed XZ angle in radians. Acos expects both inputs to be unit XZ vectors, such as
        /// NormalAZ returns. The sign comes from the cross product's y; for example, (1,0,0) to
        /// (0,0,1) gives −π/2.
        /// </summary>
        public static double Angle(navVec3 start, navVec3 end)
        {
            double v = start.x * end.x + start.z * end.z;
            navVec3 d = navVec3.Cross(start, end);
            double dResult = System.Math.Acos(v);
            if (d.y < 0.0)
                dResult = -dResult;

            return dResult;
        }
	
		/// <summary>
		/// Point dist along the XZ direction from start toward end. y stays at start.y because the
		/// direction's y is 0. For example, start (0,0,0), end (3,0,4) and dist 10 give (6,0,8).
		/// </summary>
		public static navVec3 Border(navVec3 start,navVec3 end,float dist)
		{
			navVec3 d = NormalAZ( start, end );
			navVec3 ret = new navVec3();
			ret.x = start.x + d.x*dist;
                         
			ret.y = start.y + d.y*dist;
			ret.z = start.z + d.z*dist;
			return ret;
		}
         
	};

    /// <summary>
    /// Border linking nodeA and nodeB through two point indices, with its length and center.
    /// </summary>
    public class navBorder
    {
        public string borderName;
        public int nodeA;
        public int nodeB;
        public int pointA;
        public int pointB;
        public float length;
        public navVec3 center;
    }
}
