// Stand-in for the Keysight licensing host's API (namespace Keysight.Ccl.Licensing.Api.Device),
// which the host hands to the adapter that it loads. Written from ingIOLib's calls, with only the
// members that ingIOLib and its example host use; it is not Keysight's code.
//
// Byte layouts parsed here (all little-endian), as the chassis stand-in stubs/IngIO produces them:
//   int32   4 bytes
//   string  int32 byte count, then that many UTF-8 bytes
//   block   int32 byte count, then the bytes
//   capabilities (ingChassisFx 31): string Group, int32 MaxLicenseHashLength, int32 NonceLength, string PublicKey
//   identifiers  (ingChassisFx 41): string ModelNumber, string SerialNumber, string Key,
//                                   string Group, string LongKind, block Long, block Short
using System;
using System.IO;
using System.Text;

namespace Keysight.Ccl.Licensing.Api.Device
{
    public interface IDeviceIO
    {
        event EventHandler<DeviceChangeEventArgs> DeviceChanged;
        IDeviceHandle[] GetConnectedDevices();
        DeviceCapabilities GetDeviceCapabilities(IDeviceHandle handle);
        DeviceIdentifiers ReadDeviceIdentifiers(IDeviceHandle handle, byte[] sessionNonce);
        void WriteLicenses(IDeviceHandle handle, byte[] licenses);
        byte[] ReadLicenses(IDeviceHandle handle);
    }

    public interface IDeviceHandle
    {
        IDeviceIO Adapter { get; }
        string Id { get; }
        bool IsSameDevice(IDeviceHandle other);
    }

    public enum DeviceChange
    {
        Connected,
        Disconnected
    }

    public class DeviceChangeEventArgs : EventArgs
    {
        public DeviceChangeEventArgs(IDeviceHandle device, DeviceChange change)
        {
            Device = device;
            Change = change;
        }

        public IDeviceHandle Device { get; }
        public DeviceChange Change { get; }
    }

    public class DeviceCapabilities
    {
        public DeviceCapabilities(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                Group = ReadString(reader);
                MaxLicenseHashLength = reader.ReadInt32();
                NonceLength = reader.ReadInt32();
                PublicKey = ReadString(reader);
            }
        }

        public string Group { get; }
        public int MaxLicenseHashLength { get; }
        public int NonceLength { get; }
        public string PublicKey { get; }

        internal static byte[] ReadBlock(BinaryReader reader)
        {
            return reader.ReadBytes(reader.ReadInt32());
        }

        internal static string ReadString(BinaryReader reader)
        {
            return Encoding.UTF8.GetString(ReadBlock(reader));
        }
    }

    public class AssetIdentifier
    {
        public string ModelNumber { get; internal set; }
        public string SerialNumber { get; internal set; }
        public string Key { get; internal set; }
    }

    public class HardwareIdentifier
    {
        public string Group { get; internal set; }
        public string LongKind { get; internal set; }
        public byte[] Long { get; internal set; }
        public byte[] Short { get; internal set; }
    }

    public class DeviceIdentifiers
    {
        public DeviceIdentifiers(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                AssetIdentifier = new AssetIdentifier
                {
                    ModelNumber = DeviceCapabilities.ReadString(reader),
                    SerialNumber = DeviceCapabilities.ReadString(reader),
                    Key = DeviceCapabilities.ReadString(reader)
                };
                HardwareIdentifier = new HardwareIdentifier
                {
                    Group = DeviceCapabilities.ReadString(reader),
                    LongKind = DeviceCapabilities.ReadString(reader),
                    Long = DeviceCapabilities.ReadBlock(reader),
                    Short = DeviceCapabilities.ReadBlock(reader)
                };
            }
        }

        public AssetIdentifier AssetIdentifier { get; }
        public HardwareIdentifier HardwareIdentifier { get; }

        public override string ToString()
        {
            return string.Format("{0} {1} key {2}, {3} {4} {5}", AssetIdentifier.ModelNumber, AssetIdentifier.SerialNumber,
                AssetIdentifier.Key, HardwareIdentifier.Group, HardwareIdentifier.LongKind, BitConverter.ToString(HardwareIdentifier.Long));
        }
    }

    /// <summary>
    /// Reports emulated devices coming and going: one empty file named prefix + id per emulated device,
    /// in the folder that the environment variable CCL_EMULATED_DEVICES names.
    /// </summary>
    public sealed class EmulatedEventWatcher : IDisposable
    {
        private readonly FileSystemWatcher _watcher;

        public EmulatedEventWatcher(IDeviceIO adapter, Action<string, DeviceChange> callback, string prefix)
        {
            string folder = Environment.GetEnvironmentVariable("CCL_EMULATED_DEVICES");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }

            _watcher = new FileSystemWatcher(folder, prefix + "*");
            _watcher.Created += (s, e) => callback(e.Name.Substring(prefix.Length), DeviceChange.Connected);
            _watcher.Deleted += (s, e) => callback(e.Name.Substring(prefix.Length), DeviceChange.Disconnected);
            _watcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            _watcher?.Dispose();
        }
    }
}
