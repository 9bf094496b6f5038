using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// The stand-ins read process-wide settings, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Sets the light the stand-ins measure, where managed and native code both see it.</summary>
    static class Light
    {
        public const string D65 = "95.05,100,108.88";

        [DllImport("libc", EntryPoint = "setenv")]
        static extern int setenv(string name, string value, int overwrite);

        [DllImport("libc", EntryPoint = "unsetenv")]
        static extern int unsetenv(string name);

        public static void Set(string xyz)
        {
            Environment.SetEnvironmentVariable("STANDIN_XYZ", xyz);
            if (xyz == null) unsetenv("STANDIN_XYZ"); else setenv("STANDIN_XYZ", xyz, 1);
        }
    }

    /// <summary>Runs stubs/serial/meter.py as the meter named, on a new pseudo-terminal path.</summary>
    sealed class SerialStandIn : IDisposable
    {
        readonly Process process;
        public readonly string Port;
        public readonly string ReadyLine;

        public SerialStandIn(string meter, string model = null)
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "serial", "meter.py"))) dir = Path.GetDirectoryName(dir);
            Port = Path.Combine(Path.GetTempPath(), "standin-" + meter + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true };
            foreach (string arg in new[] { Path.Combine(dir, "stubs", "serial", "meter.py"), meter, Port }) start.ArgumentList.Add(arg);
            if (model != null) start.ArgumentList.Add(model);
            process = Process.Start(start);
            ReadyLine = process.StandardOutput.ReadLine();
        }

        [DllImport("libc")]
        static extern int kill(int pid, int signal);

        /// <summary>SIGTERM, so that the stand-in removes its link.</summary>
        public void Dispose()
        {
            kill(process.Id, 15);
            process.WaitForExit();
        }
    }
}
