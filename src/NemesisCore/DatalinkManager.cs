using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace NemesisCore
{
    /// <summary>
    /// Lists the RP1210 datalink adapters that the installed drivers register in INI files of the
    /// Windows folder.
    /// </summary>
    public static class DatalinkManager
    {
        /// <summary>
        /// One device of an RP1210 implementation.
        /// </summary>
        public struct DlaInfo_t
        {
            public string vendorName;
            public int deviceId;
            public string deviceName;
            public string deviceDescription;
            /// <summary>
            /// Place of the entry in the list GetDatalinkList returns.
            /// </summary>
            public int dlaId;
        }

        /// <summary>
        /// Returns one entry a device, in the order of RP121032.INI and of each vendor INI. No
        /// RP121032.INI means no adapter is installed; an implementation whose INI is missing is
        /// passed over.
        /// </summary>
        public static List<DlaInfo_t> GetDatalinkList()
        {
            List<DlaInfo_t> dlaList = new List<DlaInfo_t>();
            // Off Windows the folder is empty, so the files are read from the current directory.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            string rp1210File = Path.Combine(folder, "RP121032.INI");
            if (File.Exists(rp1210File) == false)
            {
                return dlaList;
            }

            Dictionary<string, string> rp1210 = ReadIni(rp1210File);
            foreach (string implementation in Split(GetValue(rp1210, "RP1210Support", "APIImplementations")))
            {
                string vendorFile = Path.Combine(folder, implementation + ".INI");
                if (File.Exists(vendorFile) == false)
                {
                    continue;
                }

                Dictionary<string, string> vendor = ReadIni(vendorFile);
                string vendorName = GetValue(vendor, "VendorInformation", "Name");
                foreach (string device in Split(GetValue(vendor, "VendorInformation", "Devices")))
                {
                    string section = "DeviceInformation" + device;
                    DlaInfo_t dlaInfo = new DlaInfo_t();
                    dlaInfo.vendorName = vendorName;
                    dlaInfo.deviceId = int.Parse(GetValue(vendor, section, "DeviceID"), CultureInfo.InvariantCulture);
                    dlaInfo.deviceName = GetValue(vendor, section, "DeviceName");
                    dlaInfo.deviceDescription = GetValue(vendor, section, "DeviceDescription");
                    dlaInfo.dlaId = dlaList.Count;
                    dlaList.Add(dlaInfo);
                }
            }
            return dlaList;
        }

        private static string[] Split(string list)
        {
            return list.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        private static string GetValue(Dictionary<string, string> ini, string section, string key)
        {
            string value;
            return ini.TryGetValue(section + "\n" + key, out value) ? value : String.Empty;
        }

        /// <summary>
        /// Reads "section\nkey" to value. Names are matched without regard to case, values are
        /// trimmed and lines starting with ';' are comments.
        /// </summary>
        private static Dictionary<string, string> ReadIni(string path)
        {
            Dictionary<string, string> ini = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string section = String.Empty;
            foreach (string fileLine in File.ReadAllLines(path))
            {
                string line = fileLine.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.StartsWith(';') == false && equals > 0)
                {
                    ini[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return ini;
        }
    }
}
