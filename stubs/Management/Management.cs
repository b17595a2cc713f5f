// Stands in for: System.Management (WMI), because Mono throws NotImplementedException on every WMI query.
// Answers the WQL the program makes, from what Linux shows:
//   Win32_USBControllerDevice: one object per USB device in /sys/bus/usb/devices (idVendor/idProduct), plus the
//     stand-in keyboard (and its two interfaces) while it is plugged in; property Dependent, written as Windows
//     writes it: \\HOST\root\cimv2:Win32_PnPEntity.DeviceID="USB\\VID_0C45&PID_652F\\..." (upper-case hex).
//   Win32_Process: one object per /proc/<pid>; ProcessId, Name (file name of /proc/<pid>/exe, else
//     /proc/<pid>/comm) and ExecutablePath (/proc/<pid>/exe, null when it can't be read).
// WQL understood: SELECT * | prop[, prop...] FROM class [WHERE prop = value] (value bare or quoted).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Nordeza;

namespace System.Management
{
    public class ManagementObject
    {
        readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                    throw new ArgumentException("Not found: property " + propertyName + " was not selected or does not exist");
                return value;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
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

    public class ManagementObjectSearcher : IDisposable
    {
        static readonly Regex Wql = new Regex(
            @"^\s*select\s+(?<select>\*|\w+(?:\s*,\s*\w+)*)\s+from\s+(?<class>\w+)" +
            @"(?:\s+where\s+(?<prop>\w+)\s*=\s*(?:'(?<value>[^']*)'|""(?<value>[^""]*)""|(?<value>[^\s'""]+)))?\s*$",
            RegexOptions.IgnoreCase);
        static readonly Regex Namespace = new Regex(@"^(?:\\\\[^\\/]+[\\/])?root[\\/]\w+$", RegexOptions.IgnoreCase);

        readonly string scope;
        readonly string query;

        public ManagementObjectSearcher(string queryString) : this(@"root\cimv2", queryString)
        {
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.scope = scope;
            this.query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (scope == null || !Namespace.IsMatch(scope))
                throw new ArgumentException("Invalid namespace: " + scope);
            Match m = query == null ? Match.Empty : Wql.Match(query);
            if (!m.Success)
                throw new ArgumentException("Invalid query: " + query);

            List<Dictionary<string, object>> rows;
            string className = m.Groups["class"].Value;
            if (className.Equals("Win32_USBControllerDevice", StringComparison.OrdinalIgnoreCase))
                rows = UsbControllerDevices();
            else if (className.Equals("Win32_Process", StringComparison.OrdinalIgnoreCase))
                rows = Processes();
            else
                throw new NotSupportedException("The WMI stand-in answers Win32_USBControllerDevice and Win32_Process only, not " + className);

            List<ManagementObject> result = new List<ManagementObject>();
            foreach (Dictionary<string, object> row in rows)
            {
                if (m.Groups["prop"].Success)
                {
                    object value;
                    if (!row.TryGetValue(m.Groups["prop"].Value, out value))
                        throw new ArgumentException("Invalid query: no property " + m.Groups["prop"].Value + " in " + className);
                    if (value == null || !string.Equals(Convert.ToString(value), m.Groups["value"].Value, StringComparison.OrdinalIgnoreCase))
                        continue;
                }
                result.Add(new ManagementObject(Select(row, m.Groups["select"].Value, className)));
            }
            return new ManagementObjectCollection(result);
        }

        public void Dispose()
        {
        }

        static Dictionary<string, object> Select(Dictionary<string, object> row, string select, string className)
        {
            if (select.Trim() == "*")
                return row;
            Dictionary<string, object> picked = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in select.Split(','))
            {
                object value;
                if (!row.TryGetValue(name.Trim(), out value))
                    throw new ArgumentException("Invalid query: no property " + name.Trim() + " in " + className);
                picked[name.Trim()] = value;
            }
            return picked;
        }

        static Dictionary<string, object> Row()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        // ---- Win32_USBControllerDevice ----

        static List<Dictionary<string, object>> UsbControllerDevices()
        {
            List<string> ids = new List<string>();
            const string sys = "/sys/bus/usb/devices";
            if (Directory.Exists(sys))
                foreach (string dir in Directory.GetDirectories(sys))
                {
                    string vid = ReadLine(Path.Combine(dir, "idVendor"));
                    string pid = ReadLine(Path.Combine(dir, "idProduct"));
                    if (vid == null || pid == null)
                        continue;                // an interface, not a device
                    string serial = ReadLine(Path.Combine(dir, "serial"));
                    string instance = serial != null && Regex.IsMatch(serial, @"^[\w.-]+$") ? serial : "5&" + Path.GetFileName(dir);
                    ids.Add(string.Format(@"USB\VID_{0}&PID_{1}\{2}", vid, pid, instance).ToUpperInvariant());
                }
            if (StandInKeyboard.PluggedIn)
            {
                string device = string.Format(@"USB\VID_{0:X4}&PID_{1:X4}", HidDevice.VendorId, HidDevice.ProductId);
                ids.Add(device + @"\5&1D3A6F2&0&4");
                ids.Add(device + @"&MI_00\6&2F1E6C3A&0&0000");
                ids.Add(device + @"&MI_01\6&2F1E6C3A&0&0001");
            }

            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (string id in ids)
            {
                Dictionary<string, object> row = Row();
                row["Dependent"] = string.Format(@"\\{0}\root\cimv2:Win32_PnPEntity.DeviceID=""{1}""",
                    Environment.MachineName.ToUpperInvariant(), id.Replace(@"\", @"\\"));
                rows.Add(row);
            }
            return rows;
        }

        // ---- Win32_Process ----

        [DllImport("libc", SetLastError = true)]
        static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

        static List<Dictionary<string, object>> Processes()
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            if (!Directory.Exists("/proc"))
                return rows;
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                uint pid;
                if (!uint.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                string exe = ReadLink(Path.Combine(dir, "exe"));
                string name = exe != null ? Path.GetFileName(exe) : ReadLine(Path.Combine(dir, "comm"));
                if (name == null)
                    continue;                    // gone meanwhile
                Dictionary<string, object> row = Row();
                row["ProcessId"] = pid;
                row["Name"] = name;
                row["ExecutablePath"] = exe;
                rows.Add(row);
            }
            return rows;
        }

        static string ReadLink(string path)
        {
            byte[] buffer = new byte[4096];
            long n;
            try { n = (long)readlink(path, buffer, new IntPtr(buffer.Length)); }
            catch (DllNotFoundException) { return null; }
            catch (EntryPointNotFoundException) { return null; }
            if (n <= 0)
                return null;
            string target = Encoding.UTF8.GetString(buffer, 0, (int)n);
            return target.EndsWith(" (deleted)") ? target.Substring(0, target.Length - 10) : target;
        }

        static string ReadLine(string path)
        {
            try
            {
                string text = File.ReadAllText(path).Trim();
                return text.Length == 0 ? null : text;
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }
    }
}
