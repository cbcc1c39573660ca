/*
 * Downloads one file over HTTP into a local folder with BestHTTP. It either takes a single
 * buffered response or runs a streamed, resumable request whose fragments are appended to disk as
 * they arrive. DownLoadFile is the entry point: it first aborts the current request or refuses to
 * replace it, then measures any partial file to get a resume offset, then picks the small or
 * streamed path. The response callbacks update the shared counters mDownloadProgress,
 * DownloadLength, progress and RealNetTime, which callers poll through the singleton, and they
 * clear the request field when a request ends so the next DownLoadFile can start. An MD5 helper
 * lets callers check a finished file.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class XHttpDownload
{
    protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(Game.Platform.AutoPath));
    /// <summary>
    /// Single shared downloader; all download state lives in this one object, and it holds only one
    /// request field, so one download runs at a time.
    /// </summary>
    private static readonly XHttpDownload _instance = new XHttpDownload();
    private string URL = "";
    /// <summary>
    /// Text of the latest request state or server error; only written and logged inside this class.
    /// </summary>
    private string status = string.Empty;
    /// <summary>
    /// Set true only when the server answers 404, and cleared at the start of each DownLoadFile
    /// call.
    /// </summary>
    public bool bFileError = false;
    /// <summary>
    /// Total expected bytes, including any resumed prefix; zero means unknown, and the streamed
    /// callback reads the content-length header only while it is zero.
    /// </summary>
    private int DownloadLength = 0; 
    /// <summary>
    /// Bytes already on disk for the current file; it starts at the partial file's length on resume
    /// and grows as each fragment is written.
    /// </summary>
    private int mDownloadProgress = 0;
    /// <summary>
    /// Bytes per streamed fragment handed to BestHTTP.
    /// </summary>
    private int fragmentSize = 4096;
    public string mSaveFilePath = string.Empty;
    public string mFileName = string.Empty;
    /// <summary>
    /// Time of the latest disk write in seconds since startup, also set when a download starts, and
    /// reset to zero once a download ends.
    /// </summary>
    public float RealNetTime = 0;
    /// <summary>
    /// Fraction done from 0 to 1, e.g. 1000 of 5000 bytes gives 0.2; it is set to 1 on any finished
    /// response, whether success or server error.
    /// </summary>
    public float progress;

    public static XHttpDownload Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Hashes the whole file and turns each of the 16 digest bytes into two lowercase hex digits,
    /// so the result is always a 32-character string; any failure, such as a missing or locked
    /// file, is rethrown as a new Exception carrying the original message.
    /// </summary>
    public string _MD5Check(string fileName)
    {
        try
        {
            FileStream file = new FileStream(fileName, System.IO.FileMode.Open);

            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }

            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }
    /// <summary>
    /// Returns false without starting anything when CloseDownload refuses; otherwise it resets the
    /// error flag and counters, prepares the local file and sends the request, returning true once
    /// the request is sent, not when the file is complete.
    /// </summary>
    public bool DownLoadFile(string UrlPath, string Name, string SaveFilePath, bool bNewFile, bool bSamllFile)
    {
        if (!CloseDownload())
        {
            return false;
        }
        else
        {
            bFileError = false;
            DownloadLength = 0;
            mDownloadProgress = 0;
            progress = 0;

            {
                // Plain concatenation, so SaveFilePath must already end with a path separator.
                string localPath = SaveFilePath + Name;
                // Resuming: the partial file's length becomes the byte offset the streamed request
                // asks for, e.g. a 1000-byte file makes the next request start at byte 1000.
                if (!bNewFile)
                {
                    if (System.IO.File.Exists(localPath))
                        using (FileStream file = new FileStream(localPath, System.IO.FileMode.Open))
                        {
                            if (file != null)
                            {
                                long llen = file.Length;
                                mDownloadProgress = (int)llen;
                                file.Close();
                            }
                        }
                }
                else
                {
                    // A fresh download deletes the old file, since every later write appends.
                    if (System.IO.File.Exists(localPath))
                        System.IO.File.Delete(localPath);
                }
            }

            RealNetTime = Time.realtimeSinceStartup;
            mSaveFilePath = SaveFilePath;
            mFileName = Name;
            URL = UrlPath;

            // The guard keeps the division away from a zero length; the real fraction comes from
            // the callbacks once bytes arrive.
            if (DownloadLength > 0)
                progress = (float)(mDownloadProgress) / (float)(DownloadLength);
            else
                progress = 0;
            // Small files arrive in one buffered response handled by FastDownloaded and are sent
            // without a Range header; large files stream in fragments and resume from
            // mDownloadProgress.
            if (bSamllFile)
            {
                DownloadSmallFile();
            }
            else
                StreamLargeFileTest();
            return true;
        }
    }

    /// <summary>
    /// Request in flight, shared by both download paths; the callbacks clear it when a request
    /// ends, and CloseDownload reads it to decide whether a new download may begin.
    /// </summary>
    private HTTPRequest request;

    /// <summary>
    /// Single callback for the buffered path: a success writes the whole body at once, while
    /// errors, aborts and timeouts log, call AutoPath.Instance.Reset and drop the request.
    /// </summary>
    private void FastDownloaded(HTTPRequest req, HTTPResponse resp)
    {
        switch (req.State)
        {
            case BestHTTP.HTTPRequestStates.Finished:
                if (resp.IsSuccess)
                {
                    // A length of 1 only keeps ProcessFile's division from using zero; progress is
                    // forced to 1 just below.
                    DownloadLength = 1;
                    ProcessFile(resp.Data);

                    DownloadLength = 0;
                    mDownloadProgress = 0;
                    progress = 1.0f;
                    RealNetTime = 0;
                    request = null;
                }
                else
                {
                    status = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                           resp.StatusCode,
                                           resp.Message,
                                           resp.DataAsText);
                    UnityEngine.Debug.Log(status);
                    // Only a 404 marks the file as bad; any other error code just ends the
                    // download with progress at 1.
                    if (resp.StatusCode == 404)
                    {
                        bFileError = true;
                    }
                    DownloadLength = 0;
                    mDownloadProgress = 0;
                    progress = 1.0f;
                    RealNetTime = 0;
                    request = null;
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case BestHTTP.HTTPRequestStates.Error:
                UnityEngine.Debug.LogError("Request Finished with Error! " +
                    (req.Exception != null ?
                        (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                Game.Platform.AutoPath.Instance.Reset();
                request = null;
                break;

            // The request aborted, initiated by the user.
            case BestHTTP.HTTPRequestStates.Aborted:
                UnityEngine.Debug.LogWarning("Request Aborted!");
                Game.Platform.AutoPath.Instance.Reset();
                request = null;
                break;

            // Connecting to the server is timed out.
            case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                UnityEngine.Debug.LogError("Connection Timed Out!");
                Game.Platform.AutoPath.Instance.Reset();
                request = null;
                break;

            // The request didn't finished in the given time.
            case BestHTTP.HTTPRequestStates.TimedOut:
                UnityEngine.Debug.LogError("Processing the request Timed Out!");
                Game.Platform.AutoPath.Instance.Reset();
                request = null;
                break;
        }
    }

    private void DownloadSmallFile()
    {
        request = new HTTPRequest(new Uri(this.URL), FastDownloaded);
        request.Send();
        
    }
    /// <summary>
    /// Returns true when nothing is running or when an unfinished request was cancelled; returns
    /// false, leaving the request in place, when the held request has already reached a finished,
    /// error, aborted or timeout state.
    /// </summary>
    public bool CloseDownload()
    {
        if (request == null)
            return true;
        else if ((request != null) && ((int)request.State < 3))// Still Processing
        {
            // Callbacks are detached before Abort so the old request's Aborted branch cannot run
            // AutoPath.Instance.Reset or null the request field after a new download has stored
            // its own request there.
            request.OnProgress = null;
            request.Callback = null;
            request.Abort();
            return true;
        }
        else
        {
            if (request != null && ((int)request.State >= 3))
            {
                XDebug.Log("Close Download error");
            }
            return false;
        }
    }
    void OnGUI()
    {
    }

    /// <summary>
    /// Streamed path: BestHTTP calls this lambda repeatedly while Processing and once at the end,
    /// and each call appends whatever fragments have arrived to the local file.
    /// </summary>
    private void StreamLargeFileTest()
    {
        request = new HTTPRequest(new Uri(this.URL), (req, resp) =>
        {
            switch (req.State)
            {
                case BestHTTP.HTTPRequestStates.Processing:
                    // Content-length is read only once per download; with a Range request the
                    // header counts only the remaining bytes, so the resume offset is added, e.g.
                    // 4000 remaining plus 1000 on disk gives 5000.
                    if (DownloadLength == 0)
                    {
                        string length = resp.GetFirstHeaderValue("content-length");
                        if (!String.IsNullOrEmpty(length))
                        {
                            DownloadLength = int.Parse(length) + mDownloadProgress;
                            // The total is also handed to AutoPath.Instance.mPathSize.
                            Game.Platform.AutoPath.Instance.mPathSize = DownloadLength;
                        }
                    }

                    ProcessFragments(resp.GetStreamedFragments());
                    status = "Processing";
                    break;

                // The request finished without any problem.
                case BestHTTP.HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        // Drains fragments that arrived after the last Processing call, before the
                        // counters are reset.
                        ProcessFragments(resp.GetStreamedFragments());

                        DownloadLength = 0;
                        mDownloadProgress = 0;
                        progress = 1.0f;
                        RealNetTime = 0;

                        // The request field is cleared here only when streaming is marked
                        // finished.
                        if (resp.IsStreamingFinished)
                        {                            
                            status = "Streaming finished!";
                            request = null;                           
                        }
                        else
                            status = "Processing";  
                    }
                    else
                    {
                        status = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                               resp.StatusCode,
                                               resp.Message,
                                               resp.DataAsText);
                        UnityEngine.Debug.Log(status);
                        if (resp.StatusCode == 404)
                        {
                            bFileError = true;
                        }
                        DownloadLength = 0;
                        mDownloadProgress = 0;
                        progress = 1.0f;
                        RealNetTime = 0;
                        request = null;
                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case BestHTTP.HTTPRequestStates.Error:
                    status = "Request Finished with Error! " + (req.Exception != null ?
                    (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                    UnityEngine.Debug.Log(status);
                    Game.Platform.AutoPath.Instance.Reset();
                    request = null;
                    break;

                // The request aborted, initiated by the user.
                case BestHTTP.HTTPRequestStates.Aborted:
                    status = "Request Aborted!";
                    UnityEngine.Debug.Log(status);
                    Game.Platform.AutoPath.Instance.Reset();
                    request = null;
                    break;

                // Connecting to the server is timed out.
                case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                    status = "Connection Timed Out!";
                    UnityEngine.Debug.Log(status);
                    Game.Platform.AutoPath.Instance.Reset();
                    request = null;
                    break;

                // The request didn't finished in the given time.
                case BestHTTP.HTTPRequestStates.TimedOut:
                    status = "Processing the request Timed Out!";
                    UnityEngine.Debug.Log(status);
                    Game.Platform.AutoPath.Instance.Reset();
                    request = null;
                    break;
            }
        });
        // A positive offset asks the server for bytes from that offset onward, which matches the
        // data already on disk.
        if (mDownloadProgress > 0)
            request.SetRangeHeader(mDownloadProgress);
        else
            mDownloadProgress = 0;
        // With caching off, streaming on and fragments of fragmentSize bytes, the callback
        // receives data in chunks of up to 4096 bytes as it arrives.
        request.DisableCache = true;
        request.UseStreaming = true;
        request.StreamFragmentSize = fragmentSize;
        request.Send();
    }

    /// <summary>
    /// Writes a whole buffered body to the file, opened in Create mode so any earlier file is
    /// replaced, then updates the byte count and the fraction; null or empty data changes nothing.
    /// </summary>
    private void ProcessFile(byte[] fragments)
    {
        if (fragments != null && fragments.Length > 0)
        {
            var localPath = mSaveFilePath + mFileName;
            RealNetTime = Time.realtimeSinceStartup;
            using (FileStream fs = new FileStream(localPath, System.IO.FileMode.Create))
            {
                fs.Write(fragments, 0, fragments.Length);
                fs.Close();
            }
            mDownloadProgress += fragments.Length;
            progress = (float)(mDownloadProgress) / (float)(DownloadLength);
            // A threshold rather than an exact 1 allows for float rounding; reaching it marks the
            // transfer idle by zeroing RealNetTime.
            if (progress >= 0.999999)
            {
                RealNetTime = 0;
            }
        }
    }

    /// <summary>
    /// Writes all pending fragments in order while the file is open once, then adds their sizes to
    /// mDownloadProgress and recomputes progress against DownloadLength.
    /// </summary>
    private void ProcessFragments(List<byte[]> fragments)
    {
        if (fragments != null && fragments.Count > 0)
        {
            var localPath = mSaveFilePath + mFileName;
            RealNetTime= Time.realtimeSinceStartup;
            using (FileStream fileToSave = new FileStream(localPath, System.IO.FileMode.Append))
            {
                for (int i = 0; i < fragments.Count; ++i)
                    fileToSave.Write(fragments[i], 0, fragments[i].Length);

                fileToSave.Close();
            }
            for (int i = 0; i < fragments.Count; ++i)
                mDownloadProgress += fragments[i].Length;
            if (DownloadLength > 0)
                progress = (float)(mDownloadProgress) / (float)(DownloadLength);
            if (progress >= 0.999999)
            {
                RealNetTime = 0;
            }
        }
    }
}
