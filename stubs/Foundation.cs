// Stand-in for iOS Foundation: the members that src/ calls, written from those callers. It keeps what the
// project sets and gives it back; files and folders are the real ones of this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; }
    }

    public class NSObject : IDisposable
    {
        /// <summary>
        /// An unknown key gives null here, whereas Foundation's key-value coding throws an
        /// exception for a key the object does not define.
        /// </summary>
        public virtual NSObject ValueForKey(NSString key) => null;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is NSString other && other.value == value;

        public override int GetHashCode() => value == null ? 0 : value.GetHashCode();

        public static explicit operator string(NSString str) => str?.value;
    }

    public class NSNumber : NSObject
    {
        readonly double value;

        public NSNumber(double value)
        {
            this.value = value;
        }

        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }

    public class NSError : NSObject
    {
    }

    public class NSData : NSObject
    {
        readonly byte[] bytes;

        NSData(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public static NSData FromArray(byte[] buffer) => new NSData((byte[])buffer.Clone());

        /// <summary>Null when the file cannot be read.</summary>
        public static NSData FromFile(string path)
        {
            try
            {
                return new NSData(File.ReadAllBytes(path));
            }
            catch
            {
                return null;
            }
        }

        public nuint Length => (nuint)bytes.Length;

        public byte[] ToArray() => (byte[])bytes.Clone();

        /// <summary>
        /// auxiliaryFile is ignored and the bytes go straight into the file, whereas Foundation
        /// writes a temporary file first and moves it into place when it is true. The NSError
        /// carries no details.
        /// </summary>
        public bool Save(string file, bool auxiliaryFile, out NSError error)
        {
            try
            {
                File.WriteAllBytes(file, bytes);
                error = null;
                return true;
            }
            catch
            {
                error = new NSError();
                return false;
            }
        }
    }

    public class NSAttributedString : NSObject
    {
        public NSAttributedString(string str, UIKit.UIStringAttributes attributes)
        {
            Value = str;
            Attributes = attributes;
        }

        public string Value { get; }

        /// <summary>Host's part: the attributes the text is drawn with.</summary>
        public UIKit.UIStringAttributes Attributes { get; }
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string urlString)
        {
            AbsoluteString = urlString;
        }

        /// <summary>A file URL for a path.</summary>
        public NSUrl(string path, bool isDir)
        {
            // isDir is ignored, so a folder's URL gets no trailing slash, whereas Foundation ends
            // a directory URL with one.
            AbsoluteString = new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri;
            Path = path;
        }

        /// <summary>
        /// Any non-null string gives a URL here, whereas Foundation returns null for a malformed
        /// one.
        /// </summary>
        public static NSUrl FromString(string s) => s == null ? null : new NSUrl(s);

        public string AbsoluteString { get; }

        public string Path { get; }

        public override string ToString() => AbsoluteString;
    }

    public class NSUrlRequest : NSObject
    {
        public static NSUrlRequest FromUrl(NSUrl url) => new NSUrlRequest { Url = url };

        public NSUrl Url { get; private set; }
    }

    public class NSSet : NSObject
    {
        readonly NSObject[] objects;

        public NSSet(params NSObject[] objs)
        {
            objects = objs;
        }

        public NSObject AnyObject => objects.FirstOrDefault();
    }

    public class NSArray : NSObject
    {
        readonly NSObject[] items;

        NSArray(NSObject[] items)
        {
            this.items = items;
        }

        public static NSArray FromStrings(params string[] items) => new NSArray(items.Select(s => (NSObject)new NSString(s)).ToArray());

        public static NSArray FromNSObjects(params NSObject[] items) => new NSArray(items);

        public static NSArray FromObjects(params object[] items) => new NSArray(items.Select(o => o as NSObject ?? new NSString(o?.ToString())).ToArray());

        public nuint Count => (nuint)items.Length;

        public T GetItem<T>(nuint index) where T : NSObject => items[(int)index] as T;
    }

    public class NSDictionary : NSObject
    {
        readonly List<KeyValuePair<NSObject, NSObject>> entries = new List<KeyValuePair<NSObject, NSObject>>();

        public NSDictionary()
        {
        }

        public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key) => FromObjectsAndKeys(new[] { obj }, new[] { key });

        public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys)
        {
            var dictionary = new NSDictionary();
            for (int i = 0; i < keys.Length; i++)
                dictionary.entries.Add(new KeyValuePair<NSObject, NSObject>(keys[i], objects[i]));
            return dictionary;
        }

        public NSObject[] Keys => entries.Select(e => e.Key).ToArray();

        public override NSObject ValueForKey(NSString key) => entries.FirstOrDefault(e => Equals(e.Key, key)).Value;
    }

    public class NSDate : NSObject
    {
        internal readonly DateTime Value;

        NSDate(DateTime value)
        {
            Value = value.ToUniversalTime();
        }

        public static NSDate Now => new NSDate(DateTime.UtcNow);

        public static explicit operator NSDate(DateTime dt) => new NSDate(dt);
    }

    [Flags]
    public enum NSCalendarUnit : ulong
    {
        Year = 4,
        Month = 8,
        Day = 16,
        Hour = 32,
        Minute = 64,
        Second = 128,
    }

    public class NSDateComponents : NSObject
    {
        public nint Year { get; set; }
        public nint Month { get; set; }
        public nint Day { get; set; }
        public nint Hour { get; set; }
        public nint Minute { get; set; }
        public nint Second { get; set; }
    }

    /// <summary>The Gregorian calendar in this machine's local time zone.</summary>
    public class NSCalendar : NSObject
    {
        public static NSCalendar CurrentCalendar { get; } = new NSCalendar();

        public NSDateComponents Components(NSCalendarUnit unitFlags, NSDate fromDate)
        {
            var local = fromDate.Value.ToLocalTime();
            // Units that were not asked for stay 0, whereas Foundation marks them as undefined.
            var components = new NSDateComponents();
            if (unitFlags.HasFlag(NSCalendarUnit.Year)) components.Year = local.Year;
            if (unitFlags.HasFlag(NSCalendarUnit.Month)) components.Month = local.Month;
            if (unitFlags.HasFlag(NSCalendarUnit.Day)) components.Day = local.Day;
            if (unitFlags.HasFlag(NSCalendarUnit.Hour)) components.Hour = local.Hour;
            if (unitFlags.HasFlag(NSCalendarUnit.Minute)) components.Minute = local.Minute;
            if (unitFlags.HasFlag(NSCalendarUnit.Second)) components.Second = local.Second;
            return components;
        }
    }

    /// <summary>Kept for the life of the process.</summary>
    public class NSUserDefaults : NSObject
    {
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

        public string StringForKey(string defaultName)
        {
            lock (strings)
                return strings.TryGetValue(defaultName, out var value) ? value : null;
        }

        public void SetString(string value, string defaultName)
        {
            lock (strings)
                strings[defaultName] = value;
        }
    }

    /// <summary>The app bundle is the app's output folder.</summary>
    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new NSBundle();

        public string BundlePath => AppContext.BaseDirectory;

        public string PathForResource(string name, string ofType)
        {
            var path = System.IO.Path.Combine(BundlePath, ofType == null ? name : name + "." + ofType);
            return File.Exists(path) ? path : null;
        }
    }

    public enum NSSearchPathDirectory
    {
        DocumentDirectory = 9,
        CachesDirectory = 13,
    }

    public enum NSSearchPathDomain
    {
        User = 1,
    }

    /// <summary>The app's sandbox is a folder under this machine's temp folder.</summary>
    public static class NSSearchPath
    {
        public static string[] GetDirectories(NSSearchPathDirectory directory, NSSearchPathDomain domainMask, bool expandTilde = true)
        {
            var relative = directory == NSSearchPathDirectory.DocumentDirectory ? "Documents" : System.IO.Path.Combine("Library", "Caches");
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ios-sandbox", relative);
            Directory.CreateDirectory(path);
            return new[] { path };
        }
    }

    public class NSFileManager : NSObject
    {
        public static NSFileManager DefaultManager { get; } = new NSFileManager();

        public bool FileExists(string path) => File.Exists(path) || Directory.Exists(path);
    }

    public class NSOperationQueue : NSObject
    {
        public static NSOperationQueue MainQueue { get; } = new NSOperationQueue();

        /// <summary>
        /// The operation runs at once on the caller's thread before this returns, whereas the real
        /// main queue runs it later on the main thread.
        /// </summary>
        public void AddOperation(Action operation) => operation();
    }
}
