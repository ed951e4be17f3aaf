/*
 * Runs Wi-Fi provisioning through WiimuSmartlink for the network the device is joined to, with a
 * 30-second time-out. Start records the start time and the caller's action, and a background loop
 * started by the static constructor checks the time once per second. The action receives either
 * the SDK's result or "TimeOut", and Interlocked swaps ensure it is called at most once. Stop
 * resets the time so the loop stays idle.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using SensingSmartLinkSDK;
using SystemConfiguration;


namespace Shared
{
    public static class WiimuUPnP
    {
        /// <summary>
        /// The SSID of the first interface that reports current network info, or null when there is
        /// none.
        /// </summary>
        public static string SSID
        {
            get
            {
                SystemConfiguration.CaptiveNetwork.TryGetSupportedInterfaces(out string[] array);
                if (array == null)
                {
                    return null;
                }

                foreach (var arr in array)
                {
                    CaptiveNetwork.TryCopyCurrentNetworkInfo(arr, out NSDictionary networkInfo);
                    if (networkInfo != null)
                    {
                        var ssid = networkInfo.ValueForKey(CaptiveNetwork.NetworkInfoKeySSID);
                        return ssid.ToString();
                    }
                }
                return null;
            }
        }

        static Action<string> currentAction;
static DateTime dateTime;
        public static void Start(string password, Action<string> action)
        {
            // With no joined network, Start returns without starting anything and without calling
            // the action.
            if (SSID == null)
            {
                return;
            }
            // Any earlier run is stopped before the new time and action are stored.
            Stop();
            dateTime = System.DateTime.Now;
            currentAction = action;
            WiimuSmartlink.SharedInstance.StartProvision(SSID, password, obj =>
           {
               // The answer and the time-out each take the action out first, so only one of them
               // reaches it.
               if (action != null && Interlocked.CompareExchange(ref currentAction, null, action) == action)
               {
                   action(obj);
               Stop();
               }
           });
        }
        static WiimuUPnP()
        {
            // MaxValue means idle: now minus MaxValue is negative, so it never reaches 30 seconds.
            dateTime = System.DateTime.MaxValue;

            Task.Run(async () =>
            {
                do
                {
                    // The check runs about once per second, so a time-out fires 30 to 31 seconds
                    // after Start. The action then runs on this background thread.
                    Thread.Sleep(1000);
                    var sec = (System.DateTime.Now - dateTime).TotalSeconds;

                    if (sec >= 30)
                    {
                        Stop();
                        var action = Interlocked.Exchange(ref currentAction, null);
                        if (action != null)
                        {
                            action("TimeOut");
                        }
                    }
                }
                while (true);
            });

        }
        public static void Stop()
        {
            // Provisioning is stopped with an empty callback, and the pending action is left in
            // place.
            dateTime = System.DateTime.MaxValue;

            WiimuSmartlink.SharedInstance.StopProvision((obj) =>
            {

            });
        }
    }
}
