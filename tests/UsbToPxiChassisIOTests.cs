/*
 * Exercises UsbToPxiChassisIO end to end, against the chassis that a TestChassis lists and the
 * driver path it writes to the registry. The tests cover loading the driver and the status when
 * the registry value or the file is missing, finding chassis and dropping one after Search,
 * reading capabilities and nonce-dependent identifiers, writing licenses and reading them back,
 * and logging.
 */
using System;
using System.IO;
using System.Linq;
using Keysight.Ccl.Licensing.Api.Device;
using Xunit;

namespace ingIOLib.Tests
{
    public class UsbToPxiChassisIOTests
    {
        /// <summary>
        /// List lines hold unique id, serial, model and PID; the two chassis differ in every field,
        /// so results can be told apart.
        /// </summary>
        const string First = "MY11110001 SN0001 M9010A 1A01";
        const string Second = "MY22220002 SN0002 M9019A 1A03";

        [Fact]
        public void LoadsTheRegisteredDriver()
        {
            using (new TestChassis(First))
            using (var io = new UsbToPxiChassisIO(false, false, false))
            {
                Assert.Equal(IngotInterface.Error.NONE, io.DLLLoadStatus);
                Assert.Equal("Status: good.", io.DLLLoadStatusMessage);
            }
        }

        [Fact]
        public void ReportsAMissingRegistryValueOrDriverFile()
        {
            using (var chassis = new TestChassis(First))
            {
                // The value is deleted before the io is built, which gives DLL_REGISTRY_NOT_FOUND.
                // The io is still made, and calls into the driver then throw DllNotFoundException.
                TestChassis.SetValue("IngotLibraryPath", null);
                using (var io = new UsbToPxiChassisIO(false, false, false))
                {
                    Assert.Equal(IngotInterface.Error.DLL_REGISTRY_NOT_FOUND, io.DLLLoadStatus);
                    Assert.StartsWith("Error: Registry key for IO DLL is missing", io.DLLLoadStatusMessage);
                    Assert.Throws<DllNotFoundException>(() => io.GetConnectedDevices());
                }

                // The value now names a file in the chassis folder, which holds only the list, so
                // the status is DLL_NOT_FOUND.
                TestChassis.SetValue("IngotLibraryPath", Path.Combine(chassis.Folder, "IngIO.dll"));
                using (var io = new UsbToPxiChassisIO(false, false, false))
                {
                    Assert.Equal(IngotInterface.Error.DLL_NOT_FOUND, io.DLLLoadStatus);
                    Assert.Throws<DllNotFoundException>(() => io.GetConnectedDevice("MY11110001"));
                }

                // With the second constructor argument true and the same registry value, the
                // driver loads.
                using (var io = new UsbToPxiChassisIO(false, true, false))
                {
                    Assert.Equal("Status: good.", io.DLLLoadStatusMessage);
                    Assert.Equal("MY11110001", io.GetConnectedDevice("MY11110001").Id);
                }
            }
        }

        [Fact]
        public void FindsTheListedChassisAndSeesOneGo()
        {
            using (var chassis = new TestChassis(First, Second))
            using (var io = new UsbToPxiChassisIO(false, false, false))
            {
                // Handles print as P600X, a dot and the unique id, in list order.
                Assert.Equal(new[] { "P600X.MY11110001", "P600X.MY22220002" }, io.GetConnectedDevices().Select(h => h.ToString()));
                Assert.Equal("MY22220002", io.GetConnectedDevice("MY22220002").Id);
                Assert.Null(io.GetConnectedDevice("MY99999999"));

                chassis.List(Second);
                io.Search();
                Assert.Equal(new[] { "P600X.MY22220002" }, io.GetConnectedDevices().Select(h => h.ToString()));
            }
        }

        [Fact]
        public void ReadsCapabilitiesAndIdentifiersOfTheChassis()
        {
            using (new TestChassis(First, Second))
            using (var io = new UsbToPxiChassisIO(false, false, false))
            {
                IDeviceHandle handle = io.GetConnectedDevice("MY22220002");

                DeviceCapabilities capabilities = io.GetDeviceCapabilities(handle);
                Assert.Equal("P600X", capabilities.Group);
                Assert.Equal(16, capabilities.NonceLength);
                Assert.NotEqual(io.GetDeviceCapabilities(io.GetConnectedDevice("MY11110001")).PublicKey, capabilities.PublicKey);

                DeviceIdentifiers identifiers = io.ReadDeviceIdentifiers(handle, new byte[] { 1, 2, 3 });
                Assert.Equal("M9019A", identifiers.AssetIdentifier.ModelNumber);
                Assert.Equal("SN0002", identifiers.AssetIdentifier.SerialNumber);
                // The long hardware identifier is the unique id as ASCII bytes.
                Assert.Equal("MY22220002", System.Text.Encoding.ASCII.GetString(identifiers.HardwareIdentifier.Long));
                // The short identifier is the PID in little-endian order: 0x1A03 from the list
                // gives 0x03 and then 0x1A.
                Assert.Equal(new byte[] { 0x03, 0x1A }, identifiers.HardwareIdentifier.Short);

                // The key depends on the nonce: changing its last byte changes the key, and a null
                // nonce is accepted and gives yet another key.
                string otherKey = io.ReadDeviceIdentifiers(handle, new byte[] { 1, 2, 4 }).AssetIdentifier.Key;
                Assert.NotEqual(identifiers.AssetIdentifier.Key, otherKey);
                Assert.NotEqual(otherKey, io.ReadDeviceIdentifiers(handle, null).AssetIdentifier.Key);
            }
        }

        [Fact]
        public void ReadsBackTheLicensesWrittenAlsoPast1024Bytes()
        {
            using (var chassis = new TestChassis(First, Second))
            using (var io = new UsbToPxiChassisIO(false, false, false))
            {
                IDeviceHandle handle = io.GetConnectedDevice("MY11110001");
                // 3000 bytes, more than 1024, each holding i mod 256, so any shifted or lost piece
                // shows in the comparison.
                var large = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();

                io.WriteLicenses(handle, large);
                Assert.Equal(large, io.ReadLicenses(handle));

                // A shorter write replaces the whole content: the read returns one byte, not the
                // tail of the 3000.
                io.WriteLicenses(handle, new byte[] { 42 });
                Assert.Equal(new byte[] { 42 }, io.ReadLicenses(handle));
                // A chassis never written to reads back as an empty array.
                Assert.Empty(io.ReadLicenses(io.GetConnectedDevice("MY22220002")));

                chassis.List(Second);
                io.Search();
                // Once Search no longer finds the chassis, writing through its old handle throws
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => io.WriteLicenses(handle, large));
            }
        }

        [Fact]
        public void LogsToTheFileThatSetupLoggerNames()
        {
            using (new TestChassis(First))
            {
                // Logging is enabled before the io is built, so the messages from the
                // constructor's load and search reach the log.
                TestChassis.SetValue("EnableLogging", "1");
                try
                {
                    using (var io = new UsbToPxiChassisIO(false, false, false))
                    {
                        string log = File.ReadAllText(io.IODLL.LoggingFile);
                        // The log file is deleted here and the registry value is reset in finally,
                        // because the build folder and the registry are shared by the tests that
                        // run after this one.
                        File.Delete(io.IODLL.LoggingFile);
                        Assert.Matches(@"\d{4}/\d\d/\d\d \d+:\d\d:\d\d\.\d{4} Status: good\.", log);
                        Assert.Contains("Found chassis: Id=MY11110001 Model=M9010A Serial=SN0001 VID=0x2A8D PID=0x1A01", log);
                    }
                }
                finally
                {
                    TestChassis.SetValue("EnableLogging", null);
                }
            }
        }
    }
}
