// Stand-in for iOS Core Location: managers keep their settings; the host delivers locations.
using System;
using System.Collections.Generic;
using Foundation;

namespace CoreLocation
{
    public struct CLLocationCoordinate2D
    {
        public CLLocationCoordinate2D(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude;
        public double Longitude;
    }

    public class CLLocation : NSObject
    {
        public CLLocation(double latitude, double longitude)
        {
            Coordinate = new CLLocationCoordinate2D(latitude, longitude);
        }

        public CLLocationCoordinate2D Coordinate { get; }
    }

    public class CLLocationsUpdatedEventArgs : EventArgs
    {
        public CLLocationsUpdatedEventArgs(CLLocation[] locations)
        {
            Locations = locations;
        }

        public CLLocation[] Locations { get; }
    }

    public class CLLocationManager : NSObject
    {
        static readonly List<CLLocationManager> updating = new List<CLLocationManager>();

        public double DesiredAccuracy { get; set; }
        public double DistanceFilter { get; set; }
        public bool PausesLocationUpdatesAutomatically { get; set; } = true;

        /// <summary>Host's part: whether when-in-use access was asked.</summary>
        public bool WhenInUseAuthorizationRequested { get; private set; }

        public event EventHandler<CLLocationsUpdatedEventArgs> LocationsUpdated;

        public void RequestWhenInUseAuthorization() => WhenInUseAuthorizationRequested = true;

        public void StartUpdatingLocation()
        {
            lock (updating)
                if (!updating.Contains(this))
                    updating.Add(this);
        }

        /// <summary>Host's part: the managers that are updating.</summary>
        public static CLLocationManager[] Updating
        {
            get
            {
                lock (updating)
                    return updating.ToArray();
            }
        }

        /// <summary>Host's part: the device reports these locations, oldest first, to every updating manager.</summary>
        public static void Deliver(params CLLocation[] locations)
        {
            // Every location goes to every updating manager, whatever its DistanceFilter or
            // DesiredAccuracy and whether or not authorization was requested, whereas Core
            // Location holds back moves smaller than the distance filter.
            foreach (var manager in Updating)
                manager.LocationsUpdated?.Invoke(manager, new CLLocationsUpdatedEventArgs(locations));
        }
    }
}
