/*
 * Loads player head images from local files with WWW coroutines and caches them by path in a
 * singleton. Take* and LoadTextureAndroid start coroutines on GamePortal.Instance and return at
 * once. When a load completes, the coroutine stores the texture, either as the local role's head
 * or as a cache entry, and calls a named script function. GetPlayerHead serves cached entries and
 * refreshes their access time, and TimeTick drops entries unused for 30 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class PlayerHeadManager
    {
        private static readonly PlayerHeadManager instance = new PlayerHeadManager();

        /// <summary>
        /// Head of the local role; set by the upload loaders, by a player load whose Id matches the
        /// logged-in role, or by a load with no player.
        /// </summary>
        public Texture m_RoleTexture = null;
        /// <summary>
        /// Raw file bytes of the last image loaded by the upload loaders.
        /// </summary>
        public List<byte> m_Texture2Ds = new List<byte>();
        /// <summary>
        /// Keyed by the path given to the loader; each entry holds its texture and last access
        /// time.
        /// </summary>
        public Dictionary<string, SHeadData> mapPlayerTextures = new Dictionary<string, SHeadData>();

        public static PlayerHeadManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Keys are collected first because removing from a Dictionary inside its foreach would
        /// invalidate the enumerator. Example: an entry last read at 100 s is dropped at the first
        /// tick at or after 130 s.
        /// </summary>
        public void TimeTick()
        {
            List<string> expiredKeys = new List<string>();
            foreach (KeyValuePair<string, SHeadData> pair in mapPlayerTextures)
            {
                SHeadData data = pair.Value;
                if (Time.realtimeSinceStartup - data.LastAccessTime >= 30f)
                {
                    expiredKeys.Add(pair.Key);
                }
            }
            for (int i = 0; i < expiredKeys.Count; i++)
            {
                mapPlayerTextures.Remove(expiredKeys[i]);
            }
            expiredKeys.Clear();
        }

        /// <summary>
        /// The CRC only matters as nonzero; 0 always yields null.
        /// </summary>
        public Texture GetRoleHead(uint uHeadPicCrc)
        {
            if (uHeadPicCrc > 0u && m_RoleTexture != null)
                return m_RoleTexture;
            return null;
        }

        /// <summary>
        /// With a player, a cache hit assigns the head and refreshes its time, and a miss returns
        /// false without loading anything. With no player, it reports whether the role head is
        /// loaded.
        /// </summary>
        public bool GetPlayerHead(string strPath, WanderingCharacter player)
        {
            if (player != null)
            {
                if (mapPlayerTextures.ContainsKey(strPath))
                {
                    player.HeadPic = mapPlayerTextures[strPath].m_Texture;
                    mapPlayerTextures[strPath].LastAccessTime = Time.realtimeSinceStartup;
                    return true;
                }
            }
            else
            {
                if (m_RoleTexture != null)
                {
                    return true;
                }
            }
            return false;
        }

        private IEnumerator LoadPlayerTexture(string name, WanderingCharacter player, bool bRefreshUI)
        {
            string fileUrl = "file://" + name;
            WWW www = new WWW(fileUrl);
            // Resumes once the request completes.
            yield return www;

            if (player != null)
            {
                // An existing entry is kept, but the player still receives the newly loaded
                // texture.
                if (!mapPlayerTextures.ContainsKey(name))
                {
                    SHeadData data = new SHeadData();
                    data.m_Texture = www.texture;
                    data.LastAccessTime = Time.realtimeSinceStartup;
                    mapPlayerTextures.Add(name, data);
                }
                player.HeadPic = www.texture;
                if (player.Id == Game.Logic.Login.Instance.m_uRoleID)
                {
                    m_RoleTexture = www.texture;
                }
            }
            else
            {
                m_RoleTexture = www.texture;
            }

            // The script is called before Dispose, so it runs while the request is still alive.
            if (bRefreshUI)
            {
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnLoadPlayerTextureFinish");
            }
            www.Dispose();
        }

        /// <summary>
        /// Notifies the script with the room id once the file has loaded.
        /// </summary>
        private IEnumerator LoadLiveTexture(string name, uint uRoomID)
        {
            string fileUrl = "file://" + name;
            WWW www = new WWW(fileUrl);
            yield return www;

            ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnLoadLiveTextureFinish", typeof(uint), uRoomID);
            www.Dispose();
        }

        /// <summary>
        /// Returns a coroutine the caller must start; it stores the texture and a copy of its
        /// bytes, then passes the texture to the script's UploadHeadPic.
        /// </summary>
        public IEnumerator LoadTextureWin(string path)
        {
            WWW www = new WWW("file://" + path);
            yield return www;

            m_RoleTexture = www.texture;
            m_Texture2Ds = new List<byte>(www.bytes);
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UploadHeadPic", typeof(Texture2D), www.texture);
            www.Dispose();
        }

        private IEnumerator LoadTextureAndroidRoutine(string name)
        {
            // Unlike LoadTextureWin, the name is resolved against the platform's write path.
            string fileUrl = "file://" + Game.Platform.Interface.Instance.GetWritePath(name);
            Debug.Log(name);
            WWW www = new WWW(fileUrl);
            yield return www;

            m_RoleTexture = www.texture;
            m_Texture2Ds = new List<byte>(www.bytes);
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UploadHeadPic", typeof(Texture2D), www.texture);
            www.Dispose();
        }

        /// <summary>
        /// Starts the load and returns; the result arrives in a later frame.
        /// </summary>
        public void LoadTextureAndroid(string path)
        {
            GamePortal.Instance.StartCoroutine(LoadTextureAndroidRoutine(path));
        }

        public void TakePlayerImage(string path, WanderingCharacter player, bool bRefreshUI)
        {
            GamePortal.Instance.StartCoroutine(LoadPlayerTexture(path, player, bRefreshUI));
        }

        public void TakeLiveImage(string path, uint uRoomID)
        {
            GamePortal.Instance.StartCoroutine(LoadLiveTexture(path, uRoomID));
        }
    }
}
