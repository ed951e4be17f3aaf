// Replacement of the speaker Wi-Fi set-up SDK: a provision request is kept until a speaker answers
// (the host's part) or StopProvision drops it. No speaker answers on its own.
using System;
using Foundation;

public class GlobalInfo : NSObject
{
    public static GlobalInfo SharedInstance { get; } = new GlobalInfo();
}

namespace SensingSmartLinkSDK
{
    public class WiimuSmartlink : NSObject
    {
        Action<string> pending;

        public static WiimuSmartlink SharedInstance { get; } = new WiimuSmartlink();

        /// <summary>Host's part: the network and password of the last request.</summary>
        public string Ssid { get; private set; }
        public string Password { get; private set; }

        /// <summary>Host's part: whether a request waits for a speaker.</summary>
        public bool IsProvisioning => pending != null;

        public void StartProvision(string ssid, string password, Action<string> callback)
        {
            Ssid = ssid;
            Password = password;
            pending = callback;
        }

        public void StopProvision(Action<string> callback)
        {
            pending = null;
        }

        /// <summary>Host's part: a speaker on the network answers the request.</summary>
        public void AnswerAsSpeaker(string answer) => pending?.Invoke(answer);
    }
}
