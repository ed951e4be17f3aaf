// Stand-in for iOS AVFoundation: the audio session and the player keep what they are asked (active,
// URL, playing) and play nothing; an export copies a song of the phone's music library to its file.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CoreAnimation;
using Foundation;
using MediaPlayer;

namespace AVFoundation
{
    public class AVAudioSession : NSObject
    {
        static readonly AVAudioSession shared = new AVAudioSession();

        public static AVAudioSession SharedInstance() => shared;

        /// <summary>Host's part: whether the session was last made active.</summary>
        public bool IsActive { get; private set; }

        public NSError SetActive(bool beActive)
        {
            IsActive = beActive;
            return null;
        }
    }

    public class AVAsset : NSObject
    {
        internal byte[] Bytes;
    }

    public class AVUrlAsset : AVAsset
    {
        /// <summary>Songs of the music library are found by their asset URL.</summary>
        public static AVUrlAsset Create(NSUrl url) => new AVUrlAsset
        {
            Bytes = MPMediaLibrary.Songs.FirstOrDefault(s => s.ValueForProperty(new NSString("assetURL"))?.ToString() == url?.AbsoluteString)?.Bytes,
        };
    }

    public enum AVAssetExportSessionPreset
    {
        AppleM4A,
    }

    public enum AVAssetExportSessionStatus
    {
        Unknown,
        Waiting,
        Exporting,
        Completed,
        Failed,
        Cancelled,
    }

    public class AVAssetExportSession : NSObject
    {
        readonly AVAsset asset;

        public AVAssetExportSession(AVAsset asset, AVAssetExportSessionPreset preset)
        {
            this.asset = asset;
        }

        public NSUrl OutputUrl { get; set; }
        public string OutputFileType { get; set; }
        public AVAssetExportSessionStatus Status { get; private set; }

        /// <summary>Writes the asset's bytes to OutputUrl on another thread, then calls handler.</summary>
        public void ExportAsynchronously(Action handler)
        {
            Status = AVAssetExportSessionStatus.Exporting;
            Task.Run(() =>
            {
                try
                {
                    File.WriteAllBytes(OutputUrl.Path, asset.Bytes);
                    Status = AVAssetExportSessionStatus.Completed;
                }
                catch
                {
                    Status = AVAssetExportSessionStatus.Failed;
                }
                handler();
            });
        }
    }

    public class AVPlayer : NSObject
    {
        public static AVPlayer FromUrl(NSUrl url) => new AVPlayer { Url = url };

        /// <summary>Host's part: what the player was made for.</summary>
        public NSUrl Url { get; private set; }

        public float Rate { get; private set; }

        public void Play() => Rate = 1;

        public void Pause() => Rate = 0;
    }

    public class AVPlayerLayer : CALayer
    {
        public static AVPlayerLayer FromPlayer(AVPlayer player) => new AVPlayerLayer { Player = player };

        public AVPlayer Player { get; private set; }
    }
}
