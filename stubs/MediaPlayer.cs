// Stand-in for iOS MediaPlayer: the music library holds the songs that the host puts on the phone, and
// asks the host's answer when it prompts for access. The volume view renders nothing.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using UIKit;

namespace MediaPlayer
{
    public class MPVolumeView : UIView
    {
        public MPVolumeView(CGRect frame) : base(frame)
        {
        }
    }

    public enum MPMediaLibraryAuthorizationStatus
    {
        NotDetermined,
        Denied,
        Restricted,
        Authorized,
    }

    public class MPMediaLibrary : NSObject
    {
        /// <summary>Host's part: the songs on the phone.</summary>
        public static List<MPMediaItem> Songs { get; } = new List<MPMediaItem>();

        /// <summary>Host's part: what the user answers to the access prompt.</summary>
        public static MPMediaLibraryAuthorizationStatus PromptAnswer { get; set; } = MPMediaLibraryAuthorizationStatus.Denied;

        public static MPMediaLibraryAuthorizationStatus AuthorizationStatus { get; private set; }

        public static void RequestAuthorization(Action<MPMediaLibraryAuthorizationStatus> handler)
        {
            AuthorizationStatus = PromptAnswer;
            handler(AuthorizationStatus);
        }
    }

    public class MPMediaItem : NSObject
    {
        readonly Dictionary<string, NSObject> properties = new Dictionary<string, NSObject>();

        /// <summary>Host's part: a song on the phone; a null value is a property it lacks.</summary>
        public MPMediaItem(string title, string artist, string albumTitle, double? playbackDuration, string assetURL, byte[] bytes)
        {
            properties["title"] = title == null ? null : new NSString(title);
            properties["artist"] = artist == null ? null : new NSString(artist);
            properties["albumTitle"] = albumTitle == null ? null : new NSString(albumTitle);
            properties["playbackDuration"] = playbackDuration == null ? null : new NSNumber(playbackDuration.Value);
            properties["assetURL"] = NSUrl.FromString(assetURL);
            Bytes = bytes;
        }

        internal byte[] Bytes { get; }

        public NSObject ValueForProperty(NSString property) => properties.GetValueOrDefault(property.ToString());
    }

    public class MPMediaQuery : NSObject
    {
        /// <summary>The songs on the phone, or null where access is not granted.</summary>
        public MPMediaItem[] Items => MPMediaLibrary.AuthorizationStatus == MPMediaLibraryAuthorizationStatus.Authorized ? MPMediaLibrary.Songs.ToArray() : null;
    }
}
