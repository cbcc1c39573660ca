using System;
using System.Diagnostics;
using Game.Platform;
using Game.Platform.Win;
using UnityEngine;

namespace Game.Platform.Win
{
	public class CustomInterface : Interface
	{
		public override string GetBundlePath(string relativePath)
		{
			return string.Format("file://{0}/../Data/{1}", ApplicationdataPath, StandardlizePath(relativePath));
		}

		public override string GetAssetPath(string relativePath)
		{
			return string.Format("{0}/../Data/{1}", ApplicationdataPath, StandardlizePath(relativePath));
		}

		public override string GetWritePath(string relativePath)
		{
			return string.Format("{0}/../Data/{1}", ApplicationdataPath, StandardlizePath(relativePath));
		}

		public override string GetNativePath(string text)
		{
			return string.Format("{0}/../Data/{1}", ApplicationdataPath, StandardlizePath(text));
		}

		public override string GetUpdatePath(string text)
		{
			return string.Format("{0}/../Data/{1}", ApplicationdataPath, StandardlizePath(text));
		}

		public override string GetDevPath(string relativePath)
		{
			return string.Format("{0}/../../ProjectX/{1}", ApplicationdataPath, StandardlizePath(relativePath));
		}

		public override string GetPlatformCode()
		{
			return "win";
		}

		public override void TakePhoto()
		{
		}

		public override void Init()
		{
			log.Info("Init Platform Windows / Mac OSX");
			ApplicationdataPath = Application.dataPath;
		}

		public override string GetDataPath()
		{
			// Returns the full stored data path, where the editor variant returns only a folder
			// name.
			return ApplicationdataPath;
		}

		public override void OpenUrl(string url)
		{
			try
			{
				// Any exception from launching the URL is caught and logged, so callers never see
				// it.
				Process.Start(url);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Win.OpenUrl: {0} / {1}", ex.ToString(), ex.Message);
			}
		}

		public override void Release()
		{
		}
	}
}
