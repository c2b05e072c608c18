// Stand-in for Windows Management Instrumentation (System.Management), which Mono does not
// implement. Compiled into Webapp.exe, it answers the one query the program makes,
// "SELECT * FROM Win32_OperatingSystem", with one object describing this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// Answers only the Win32_OperatingSystem query, matched case-insensitively and ignoring outer
    /// spaces, with one object built from this machine. Unlike System.Management, any other query
    /// makes Get throw NotSupportedException.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (!query.Trim().Equals("SELECT * FROM Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Only Win32_OperatingSystem can be queried here: " + query);
            }
            return new ManagementObjectCollection(new[] { ManagementObject.OperatingSystem() });
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly ManagementObject[] objects;

        internal ManagementObjectCollection(ManagementObject[] objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                {
                    // A missing property throws ArgumentException here, whereas System.Management
                    // throws ManagementException.
                    throw new ArgumentException("Not found: " + propertyName);
                }
                return value;
            }
        }

        /// <summary>
        /// Win32_OperatingSystem's properties that the program reads, taken from this machine.
        /// </summary>
        internal static ManagementObject OperatingSystem()
        {
            var os = new ManagementObject();
            string caption = OsRelease("PRETTY_NAME") ?? Environment.OSVersion.VersionString;
            string rootDevice = RootDevice();
            os.properties["Caption"] = caption;
            os.properties["OSArchitecture"] = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
            os.properties["Name"] = caption + "|" + rootDevice;
            // OSLanguage is stored as a boxed int and FreePhysicalMemory as a string of kilobytes,
            // where WMI gives UInt32 and UInt64, so a cast written for the real types fails here.
            os.properties["OSLanguage"] = CultureInfo.InstalledUICulture.LCID;
            os.properties["BootDevice"] = rootDevice;
            os.properties["SystemDevice"] = rootDevice;
            os.properties["FreePhysicalMemory"] = MemInfo("MemFree");
            os.properties["WindowsDirectory"] = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            os.properties["CodeSet"] = Encoding.Default.CodePage.ToString(CultureInfo.InvariantCulture);
            return os;
        }

        private static string OsRelease(string key)
        {
            if (!File.Exists("/etc/os-release"))
            {
                return null;
            }
            return File.ReadAllLines("/etc/os-release")
                .Where(line => line.StartsWith(key + "="))
                .Select(line => line.Substring(key.Length + 1).Trim('"'))
                .FirstOrDefault();
        }

        /// <summary>
        /// The device mounted at the root of the file system.
        /// </summary>
        private static string RootDevice()
        {
            if (!File.Exists("/proc/mounts"))
            {
                return "";
            }
            return File.ReadAllLines("/proc/mounts")
                .Select(line => line.Split(' '))
                .Where(fields => fields.Length > 1 && fields[1] == "/")
                .Select(fields => fields[0])
                .LastOrDefault() ?? "";
        }

        /// <summary>
        /// A /proc/meminfo value in kilobytes, the unit WMI uses.
        /// </summary>
        private static string MemInfo(string key)
        {
            if (!File.Exists("/proc/meminfo"))
            {
                return "";
            }
            return File.ReadAllLines("/proc/meminfo")
                .Where(line => line.StartsWith(key + ":"))
                .Select(line => line.Substring(key.Length + 1).Trim().Split(' ')[0])
                .FirstOrDefault() ?? "";
        }
    }
}
