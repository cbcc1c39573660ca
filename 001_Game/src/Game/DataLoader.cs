/*
 * Loads two packed data files into the scripting layer through a shared DataLoader instance. Each
 * file starts with a 32-bit length followed by that many bytes, which are wrapped in a ByteBuffer
 * and passed to a ScriptMain function. LoadStaticData reads data.dat on every call. Delay_LoadData
 * reads data2.dat once and then sets bInitComplate, so later calls return false.
 */
using System;
using System.IO;
using Game.Common;

namespace Game
{
    public class DataLoader : Singleton<DataLoader>
    {
        private const uint Version = 1;
        private const string ConfigFile = "config/config.ini";
		
        private const string ConfigData = "config/config.byte";

        public bool LoadStaticData()
        {
            
            string pathFile = AssetBundleManager.GetLocalPath("config/data.dat");

            // Returns false before anything is opened or sent to the script.
            if (!System.IO.File.Exists(pathFile))
            {
                return false;
            }

            float startTime = UnityEngine.Time.realtimeSinceStartup;
            UnityEngine.Debug.Log("IOTime: " + (UnityEngine.Time.realtimeSinceStartup - startTime));

            System.IO.FileStream stream = new System.IO.FileStream(pathFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
            try
            {

            // BinaryReader reads the length as little-endian. A negative value makes ReadBytes
            // throw, and a short file yields fewer bytes without an error.
            int length = reader.ReadInt32();

            byte[] bytes = reader.ReadBytes(length);
            ByteBuffer buf = new ByteBuffer(bytes);

            // The script's return value is dropped, so this method reports true whenever the file
            // exists and reads.
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "a2418", typeof(ByteBuffer), buf);

            UnityEngine.Debug.Log("StaticLoader " + (UnityEngine.Time.realtimeSinceStartup - startTime));

            }
            finally
            {
                reader.Close();
                stream.Close();
            }
		
			return true;
        }

        public bool bInitComplate = false;

        public bool Delay_LoadData()
        {
            if (bInitComplate)
                return false;

            string pathFile = AssetBundleManager.GetLocalPath("config/data2.dat");

            if (!System.IO.File.Exists(pathFile))
            {
                return false;
            }

            System.IO.FileStream stream = new System.IO.FileStream(pathFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
            bool ret;
            try
            {

            int length = reader.ReadInt32();

            byte[] bytes = reader.ReadBytes(length);
            ByteBuffer buf = new ByteBuffer(bytes);

            // Timing starts after the read here, so StaticLoader2 measures only the script call.
            float startTime = UnityEngine.Time.realtimeSinceStartup;
            ret = ScriptInstanceState.Instance.CallFunction("ScriptMain", "a6329", typeof(ByteBuffer), buf);
            UnityEngine.Debug.Log("StaticLoader2 " + (UnityEngine.Time.realtimeSinceStartup - startTime));

            }
            finally
            {
                reader.Close();
                stream.Close();
            }
            // Set even when the script call returned false, so a failed load is not retried.
            bInitComplate = true;

            return ret;
        }

    }
}
