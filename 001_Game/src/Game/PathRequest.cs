/*
 * Bundles a start point, an end point and a callback that takes a list of Vector3 points. The
 * constructor only stores the three values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class PathRequest
    {
        /// <summary>
        /// Stored as given, and the constructor does not check it for null.
        /// </summary>
        public System.Action<System.Collections.Generic.List<UnityEngine.Vector3>> OnPathFound;
        public UnityEngine.Vector3 EndPoint;
        public UnityEngine.Vector3 StartPoint;
        public PathRequest(UnityEngine.Vector3 start, UnityEngine.Vector3 end, System.Action<System.Collections.Generic.List<UnityEngine.Vector3>> callback)
        {
            StartPoint = start;
            EndPoint = end;
            OnPathFound = callback;
        }
    }
}
