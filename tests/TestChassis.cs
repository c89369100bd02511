using System;
using System.IO;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ingIOLib.Tests
{
    /// <summary>
    /// What one test's adapter finds: a Mono registry in the build where IngotLibraryPath names the IngIO stand-in,
    /// and a chassis list of its own for the stand-in (lines: unique id, serial, model, PID).
    /// </summary>
    sealed class TestChassis : IDisposable
    {
        public const string KeyName = @"SOFTWARE\Keysight\RemotePxi\USBPxi\CurrentVersion";
        static readonly string Build = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// This is set before the first registry access, so that Mono keeps Registry.LocalMachine
        /// in the build folder.
        /// </summary>
        static TestChassis()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Build, "registry"));
        }

        public TestChassis(params string[] lines)
        {
            // Each instance gets a folder of its own, so one test's chassis list never reaches the
            // next. Dispose removes it.
            Folder = Path.Combine(Build, "chassis", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            ListPath = Path.Combine(Folder, "chassis.txt");
            List(lines);
            // The environment and the registry are process-wide, which is why this assembly turns
            // off parallel tests.
            Environment.SetEnvironmentVariable("INGIO_CHASSIS_LIST", ListPath);
            // This is rewritten for every test, since a test may have deleted or changed the
            // value.
            SetValue("IngotLibraryPath", Path.Combine(Build, "IngIO.dll"));
        }

        public string Folder { get; }
        public string ListPath { get; }

        public void List(params string[] lines)
        {
            File.WriteAllLines(ListPath, lines);
        }

        /// <summary>Sets a value under the driver's registry key; null deletes it.</summary>
        public static void SetValue(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyName))
            {
                if (value == null)
                    key.DeleteValue(name, false);
                else
                    key.SetValue(name, value);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
