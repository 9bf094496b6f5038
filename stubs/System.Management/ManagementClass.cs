// Stand-in for WMI's Win32_SerialPort class (System.Management), which the served package cannot
// give on Linux. Its instances come from STANDIN_SERIAL_PORTS="DeviceID=Caption;..." (the serial
// meter stand-in prints the value to use). Only the members YokozunaProbe calls.
using System;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Serves Win32_SerialPort instances from the environment variable. Empty entries are skipped,
    /// an entry without an equals sign serves as both DeviceID and Caption, and an unknown property
    /// name throws ManagementException.
    /// </summary>
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object GetPropertyValue(string propertyName)
        {
            if (!properties.TryGetValue(propertyName, out object value))
            {
                throw new ManagementException("Not found: " + propertyName);
            }
            return value;
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public IEnumerable<ManagementBaseObject> GetInstances()
        {
            if (path != "Win32_SerialPort")
            {
                throw new ManagementException("Invalid class: " + path);
            }
            string ports = Environment.GetEnvironmentVariable("STANDIN_SERIAL_PORTS") ?? "";
            foreach (string port in ports.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = port.Split('=', 2);
                yield return new ManagementBaseObject(new Dictionary<string, object>
                {
                    ["DeviceID"] = parts[0],
                    ["Caption"] = parts.Length > 1 ? parts[1] : parts[0],
                });
            }
        }
    }
}
