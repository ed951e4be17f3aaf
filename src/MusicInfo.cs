/*
 * Builds a list of the device's media-library tracks and copies each track's audio into the caches
 * folder. The first use of MusicInfo runs the static constructor, which starts a background task.
 * That task checks or requests media-library permission, then reads every item. Each track's
 * fields are read by property key and cleaned, and its asset URL gives an id that names the cached
 * copy. Tracks with an id are added to the shared MusicInfoList on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Foundation;
using AVFoundation;
using MediaPlayer;
using UIKit;
using System.IO;
using Newtonsoft.Json;

namespace Shared
{
    /// <summary>
    /// One track or entry. Every field is a string, and numbers such as Duration are kept as text.
    /// </summary>
    [System.Serializable]
    public class MusicInfo
    {
        public string Title;
        public string Artist;
        public string Album;
        public string AlbumId;
        public string Data;
        public string Size;
        public string Duration;
        public string ID;
        public string URL;
        public string filename;
        public string dlnalistName;
        public string Image;
        public string Cntype;
        public string Cnkey;
        public string SourceType;
        public string SourceName;

        /// <summary>
        /// Defaults to true, and tracks built by the library scan keep that value.
        /// </summary>
        public bool IsDirectory = true;

        /// <summary>
        /// One list shared by every caller for the life of the process.
        /// </summary>
        static readonly List<MusicInfo> musicInfoList;

        public object Tag;

        /// <summary>
        /// Filled after authorization by a background task that adds each track on the main thread,
        /// so it can be empty or still growing when read.
        /// </summary>
        public static List<MusicInfo> MusicInfoList
        {
            get
            {
                return musicInfoList;
            }
        }

        static MusicInfo()
        {
            musicInfoList = new List<MusicInfo>();
            // The scan runs on a pool thread, so the static constructor returns at once with an
            // empty list.
            Task.Run(() => { chekcAuthOfMusic(); });
        }

        /// <summary>
        /// When permission has not been decided, the scan runs only in the callback and only if
        /// access is granted. When access is already authorized it runs at once, and denied or
        /// restricted access adds nothing.
        /// </summary>
        static void chekcAuthOfMusic()
        {
            MPMediaLibraryAuthorizationStatus status = MPMediaLibrary.AuthorizationStatus;
            if (status == MPMediaLibraryAuthorizationStatus.NotDetermined)
            {
                MPMediaLibrary.RequestAuthorization((MPMediaLibraryAuthorizationStatus stu) =>
                {
                    if (stu == MPMediaLibraryAuthorizationStatus.Authorized)
                    {
                        getNativeSongs();
                    }
                });
                return;
            }

            if (status == MPMediaLibraryAuthorizationStatus.Authorized)
            {
                getNativeSongs();
            }
        }

        static void getNativeSongs()
        {
            // A query with no filters, so it covers all items in the library.
            MPMediaQuery mQuery = new MPMediaQuery();

            MPMediaItem[] array = mQuery.Items;
            if (array == null)
            {
                return;
            }
            foreach (var item in array)
            {
                MusicInfo musicInfo = new MusicInfo();
                musicInfo.SourceType = "Local";
                musicInfo.AlbumId = "0";
                {
                    // Each field is read as text by its property key, then a leading '<' and
                    // trailing '>' are stripped and every '&' is removed. A missing value falls
                    // back to the text given next.
                    musicInfo.Title = item.ValueForProperty(new NSString("title"))?.ToString().TrimStart('<').TrimEnd('>').Replace("&", "");
                    if (musicInfo.Title == null)
                    {
                        musicInfo.Title = "Unkown";
                    }
                }

                {
                    musicInfo.Artist = item.ValueForProperty(new NSString("artist"))?.ToString().TrimStart('<').TrimEnd('>').Replace("&", "");
                    if (musicInfo.Artist == null)
                    {
                        musicInfo.Artist = "Unkown";
                    }
                }

                // A missing asset URL becomes "", so getFileUrl returns "" and the track is not
                // added.
                string assetURL = item.ValueForProperty(new NSString("assetURL"))?.ToString().TrimStart('<').TrimEnd('>').Replace("&", ""); ;
                if (assetURL == null)
                {
                    assetURL = "";
                }



                {
                    musicInfo.Album = item.ValueForProperty(new NSString("albumTitle"))?.ToString().TrimStart('<').TrimEnd('>').Replace("&", "");
                    if (musicInfo.Album == null)
                    {
                        musicInfo.Album = "Unkown";
                    }
                    musicInfo.Album = musicInfo.Album.Replace("&", "&amp;");
                }
                {
                    musicInfo.Duration = item.ValueForProperty(new NSString("playbackDuration"))?.ToString().TrimStart('<').TrimEnd('>').Replace("&", ""); ;
                    if (musicInfo.Duration == null)
                    {
                        musicInfo.Duration = "0";
                    }
                    else
                    {
                        // The duration is given in seconds and stored in milliseconds, e.g.
                        // "245.3" gives "245300". Parsing uses the invariant culture so '.' is the
                        // decimal mark on every locale.
                        musicInfo.Duration = ((int)(float.Parse(musicInfo.Duration, CultureInfo.InvariantCulture) * 1000)).ToString();
                    }
                }
                musicInfo.ID = getFileUrl(assetURL);
                if (!string.IsNullOrEmpty(musicInfo.ID))
                {
                    // The list is changed only on the main thread. Each closure captures the
                    // instance made in its own loop pass.
                    Application.RunOnMainThread(() => MusicInfoList.Add(musicInfo));
                }

            }

            var gl = GlobalInfo.SharedInstance;

        }




        /// <summary>
        /// 获取缓存目录路径
        /// </summary>
        /// <returns></returns>
        static string getTempPath()
        {
            // The first user caches directory, or "" when none is found, which would make the copy
            // path start at the root.
            var dirs = NSSearchPath.GetDirectories(NSSearchPathDirectory.CachesDirectory, NSSearchPathDomain.User, true);

            if (dirs == null || dirs.Length == 0)
            {
                return "";
            }
            return dirs[0];
        }

        /// <summary>
        /// 获取音乐文件URL
        /// </summary>
        /// <param name="theURL"></param>
        /// <returns></returns>
        static string getFileUrl(string theURL)
        {
            // Empty input gives "", which the caller treats as "skip this track".
            if (string.IsNullOrEmpty(theURL))
            {
                return "";
            }
            int cnIndex = theURL.IndexOf("ipod-library:");
            string url = theURL.Substring(cnIndex);
            var id1 = theURL.IndexOf("?id=");
            string id = theURL.Substring(id1 + 4);
            var path = getTempPath() + "/" + id;

            // A track is exported only when no copy exists yet, so later scans reuse earlier
            // copies.
            if (!NSFileManager.DefaultManager.FileExists(path))
            {
                AVUrlAsset asset = AVUrlAsset.Create(NSUrl.FromString(url));
                AVAssetExportSession exportSession = new AVAssetExportSession(asset, AVAssetExportSessionPreset.AppleM4A);
                exportSession.OutputUrl = new NSUrl(path, false);
                exportSession.OutputFileType = "com.apple.m4a-audio";
                // The export runs asynchronously, so the id is returned before the file exists.
                // The completion only logs the outcome.
                exportSession.ExportAsynchronously(() =>
                {
                    if (exportSession.Status == AVAssetExportSessionStatus.Completed)
                    {
                        Console.WriteLine("音乐文件复制完成");
                    }
                    else
                    {
                        Console.WriteLine("音乐文件复制失败");
                    }
                });
            }
            
            // The id is the track's ID and also the name of its cached file.
            return id;
        }
    }
}
