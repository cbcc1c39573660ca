/*
 * Loads one avatar part through AssetBundleManager and keeps a single instance of it. Add starts a
 * cached load after detaching any pending callback, so only the latest request reaches
 * OnAssetLoaded. That callback replaces the old instance with an inactive, kinematic, gravity-free
 * copy that survives scene loads. Remove and Release detach the callback and destroy the instance.
 */
using UnityEngine;
using System;
using log4net;

namespace Game
{
    // 角色部件
    internal class AvatarElement
    {
        static ILog Log = LogManager.GetLogger(typeof(AvatarElement));
        /// <summary>
        /// Id returned by AddTaskCached, needed to detach the callback from a pending load.
        /// </summary>
        uint taskId = 0;
        GameObject instance = null;

        private string assetName = "null";

        public bool IsLoading { get; private set; }

        public GameObject Object
        {
            get
            {
                return instance;
            }
        }

        public short Type { get; private set; }
        public AvatarElement(short type)
        {
            Type = type;
            IsLoading = false;
        }

        /// <summary>
        /// Calling Add again while loading cancels delivery of the earlier asset; the previous
        /// instance stays until the new asset arrives.
        /// </summary>
        public void Add(string name)
        {
            if (IsLoading)
            {
                AssetBundleManager.Instance.RemoveTaskCallback(taskId, OnAssetLoaded);
            }
            assetName = name;
            IsLoading = true;
            taskId = AssetBundleManager.Instance.AddTaskCached(assetName, OnAssetLoaded);
        }
        
        public void Init()
        {
        }

        private void OnAssetLoaded(UnityEngine.Object asset)
        {
            IsLoading = false;
            // On failure the existing instance, if any, is kept.
            if (null == asset)
            {
                Log.ErrorFormat("Load Avatar Component {0} failed!", assetName);
            }
            else
            {
                if (null != instance)
                {
                    UnityEngine.Object.Destroy(instance);
                    instance = null;
                }

                instance = UnityEngine.Object.Instantiate(asset) as GameObject;
                if (null != instance)
                {
                    // The instance survives scene changes, so it only goes away through Remove,
                    // Release or the next successful load.
                    UnityEngine.Object.DontDestroyOnLoad(instance.transform.gameObject);
                    // rigidbody is the legacy shortcut to the object's Rigidbody. One is added
                    // when missing and made kinematic without gravity so physics never moves the
                    // part. The name is set only inside this branch.
                    Rigidbody rigidbody = instance.gameObject.rigidbody;
                    if (null == rigidbody)
                    {
                        rigidbody = instance.AddComponent<Rigidbody>();
                    }
                    if (null != rigidbody)
                    {
                        instance.name = "element" + asset.name  ;
                        rigidbody.isKinematic = true;
                        rigidbody.useGravity = false;
                    }
                    instance.SetActive(false);
                }
            }
        }

        public void Release()
        {
            // Unlike Remove, detaches the callback even when no load is pending.
            AssetBundleManager.Instance.RemoveTaskCallback(taskId, OnAssetLoaded);
            IsLoading = false;
            if (null != instance)
            {
                UnityEngine.Object.Destroy(instance);
                instance = null;
            }
        }

        public void Remove()
        {
            if (IsLoading)
            {
                AssetBundleManager.Instance.RemoveTaskCallback(taskId, OnAssetLoaded);
                IsLoading = false;
            }

            if (null != instance)
            {
                UnityEngine.Object.Destroy(instance);
                instance = null;
            }
        }

        public void Update()
        { }
    }
}
