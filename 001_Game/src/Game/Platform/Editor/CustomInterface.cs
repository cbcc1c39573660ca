using System;
using System.Diagnostics;
using Game.Platform;
using Game.Platform.Editor;
using UnityEngine;

namespace Game.Platform.Editor
{
	public class CustomInterface : Interface
	{
		/// <summary>
		/// Holds a bare folder name that is placed next to the project, not a full path. Init sets
		/// it again to the same value.
		/// </summary>
		private string dataFolder = "GameWindows";

		public override string GetBundlePath(string relativePath)
		{
			return string.Format("file://{0}/../../{1}/Data/{2}", ApplicationdataPath, dataFolder, StandardlizePath(relativePath));
		}

		public override string GetDataPath()
		{
			// Returns only the folder name, unlike the desktop variant, which returns a full path.
			return dataFolder;
		}

		public override string GetAssetPath(string relativePath)
		{
			return string.Format("{0}/../../{1}/Data/{2}", ApplicationdataPath, dataFolder, StandardlizePath(relativePath));
		}

		public override string GetWritePath(string relativePath)
		{
			return string.Format("{0}/../../{1}/Data/{2}", ApplicationdataPath, dataFolder, StandardlizePath(relativePath));
		}

		public override string GetNativePath(string text)
		{
			return string.Format("{0}/../../{1}/Data/{2}", ApplicationdataPath, dataFolder, StandardlizePath(text));
		}

		public override string GetUpdatePath(string text)
		{
			return string.Format("{0}/../../{1}/Data/{2}", ApplicationdataPath, dataFolder, StandardlizePath(text));
		}

		public override string GetDevPath(string relativePath)
		{
			// Dev paths climb only one level above dataPath and do not add the data folder or
			// Data.
			return string.Format("{0}/../{1}", ApplicationdataPath, StandardlizePath(relativePath));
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
			log.Info("Init Platform Editor");
			ApplicationdataPath = Application.dataPath;
			dataFolder = "GameWindows";
		}

		public override void OpenUrl(string url)
		{
			try
			{
				// An error from starting the URL handler is logged and not rethrown.
				Process.Start(url);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Editor.OpenUrl: {0} / {1}", ex.ToString(), ex.Message);
			}
		}

		public override void Release()
		{
		}
	}
}
