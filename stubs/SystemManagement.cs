// Stand-in for WMI (System.Management), a Windows service that this machine lacks: only the
// members that PubOperate calls. "Win32_LogicalDisk" lists the mounted file systems of
// /proc/mounts: Caption is the mount point, VolumeSerialNumber the low 32 bits of the file
// system's id as `stat -f -c %i` prints it, in 8 hex digits.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementClass
    {
        public ManagementClass(string path) { }

        public ManagementObjectCollection GetInstances() => new ManagementObjectCollection();
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int statvfs(string path, ulong[] buffer);

        internal ManagementObjectCollection()
        {
            foreach (string line in File.ReadAllLines("/proc/mounts"))
            {
                // The mount point is the second field, with spaces and the like escaped in octal.
                string caption = Regex.Replace(line.Split(' ')[1], @"\\([0-7]{3})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 8)).ToString());
                // struct statvfs on 64-bit Linux: f_fsid is its ninth field. stat prints the two
                // words of the id swapped, so its low 32 bits are the high half of f_fsid.
                var buffer = new ulong[16];
                if (statvfs(caption, buffer) == 0)
                {
                    Add(new ManagementObject(caption, (buffer[8] >> 32).ToString("x8")));
                }
            }
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal ManagementObject(string caption, string serial)
        {
            properties["Caption"] = caption;
            properties["VolumeSerialNumber"] = serial;
        }

        public object this[string name] => properties[name];
    }
}
