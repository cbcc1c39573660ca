/*
 * Loads an AreaMaskVersion1 from a local file path given by AssetBundleManager. The file starts
 * with a 32-bit length, followed by that many bytes. Those bytes are wrapped in a ByteBuffer and
 * passed to OnEnter. Load returns false only when the file is missing, and read errors propagate.
 */
using System.IO;

namespace Game
{
    public class AreaMaskLoader
    {
        private AreaMaskVersion1 mMap;
        public AreaMaskVersion1 Mask
        {
            get { return mMap; }
            private set
            {
                mMap = value;
            }
        }

        public bool Load(string fileName)
        {
            string path = AssetBundleManager.GetLocalPath(fileName);

            if (!System.IO.File.Exists(path))
            {
                return false;
            }

            // The stream is closed whether reading succeeds or throws.
            FileStream fr = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(fr);
            try
            {
                int len = reader.ReadInt32();
                // At the end of the stream, BinaryReader.ReadBytes returns fewer bytes than asked
                // for instead of throwing.
                byte[] data = reader.ReadBytes(len);
                ByteBuffer dataStream = new ByteBuffer(data);

                // Mask is assigned before OnEnter runs, so if reading throws, it is left holding a
                // partly filled mask.
                Mask = new AreaMaskVersion1();
                Mask.OnEnter(dataStream);
            }
            finally
            {
                reader.Close();
                fr.Close();
            }

            return true;
        }
    }
}
