/*
 * Unpacks downloaded patch packs (zip) over the game's data folder with SharpZipLib. AutoPath runs
 * it on a worker thread and waits for it to return, so the work is done before UnZipCoroutine
 * returns. A pack that cannot be read is logged and skipped; an entry whose path would leave the
 * target folder is skipped.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class ZipExtractor
{
    protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(ZipExtractor));

    public enum ZipTarget
    {
        // The update path (Interface.GetUpdatePath), where the game reads its updated files.
        ToCurrentDirctory,
    }

    public void UnZipCoroutine(ZipTarget target, string[] zipFiles)
    {
        string root = Path.GetFullPath(Game.Platform.Interface.Instance.GetUpdatePath(""));
        foreach (string zip in zipFiles)
        {
            try
            {
                Extract(zip, root);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("UnZip {0} failed: {1}", zip, ex.Message);
            }
        }
    }

    private static void Extract(string zip, string root)
    {
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            root += Path.DirectorySeparatorChar;
        using (ZipFile file = new ZipFile(zip))
        {
            foreach (ZipEntry entry in file)
            {
                string path = Path.GetFullPath(Path.Combine(root, entry.Name));
                if (!path.StartsWith(root, StringComparison.Ordinal))
                {
                    Logger.ErrorFormat("UnZip {0}: entry {1} is outside the target, skipped", zip, entry.Name);
                    continue;
                }
                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(path);
                    continue;
                }
                if (!entry.IsFile) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (Stream input = file.GetInputStream(entry))
                using (FileStream output = File.Create(path))
                {
                    input.CopyTo(output);
                }
            }
        }
    }
}
