/*
 * Plain data holders for asset loading, each with a reference count next to an asset, a path with
 * its request ID, a load callback or a timeout. None of them contains logic.
 */
using System;
using System.IO;
using UnityEngine;

namespace Game
{
    class AssetCallback
    {
        public int RefCount;
        public UnityEngine.Object Asset;
        public Action<UnityEngine.Object> OnLoaded;
    }

    class AssetLoadRequest
    {
        public string Path;
        public uint RequestId;
        public Action<UnityEngine.Object> Callback;
        public int RefCount;
    }

    class PendingAsset
    {
        public int RefCount;
        public float Timeout;
        public UnityEngine.Object Asset;
    }
}
