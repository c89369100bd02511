// The example licensing host. It plays the part of the Keysight licensing host, which creates the
// adapter and uses it through IDeviceIO: it lists each connected chassis with its capabilities,
// identifiers and licenses, and, given a chassis id and a file, writes the file as that chassis' licenses.
// Usage: example.exe [<chassis id> <license file>]
using System;
using System.IO;
using System.Security.Cryptography;
using ingIOLib;
using Keysight.Ccl.Licensing.Api.Device;

namespace Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Events off: the constructors with events start UsbEventListener's message-only window, which Mono's
            // Windows Forms cannot make (NullReferenceException in XplatUIX11.CreateWindow), and that ends the process.
            using (var io = new UsbToPxiChassisIO(false, false, true))
            {
                Console.WriteLine("Driver load status: {0} ({1})", io.DLLLoadStatus, io.DLLLoadStatusMessage);

                foreach (IDeviceHandle handle in io.GetConnectedDevices())
                {
                    Console.WriteLine("Chassis {0}", handle);
                    DeviceCapabilities capabilities = io.GetDeviceCapabilities(handle);
                    Console.WriteLine("  capabilities: group {0}, max license hash length {1}, nonce length {2}, public key {3}",
                        capabilities.Group, capabilities.MaxLicenseHashLength, capabilities.NonceLength, capabilities.PublicKey);

                    var nonce = new byte[capabilities.NonceLength];
                    using (var random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(nonce);
                    }
                    Console.WriteLine("  identifiers:  {0}", io.ReadDeviceIdentifiers(handle, nonce));
                    PrintLicenses(io.ReadLicenses(handle));
                }

                if (args.Length == 2)
                {
                    UsbToPxiChassisHandle chassis = io.GetConnectedDevice(args[0]);
                    if (chassis == null)
                    {
                        Console.WriteLine("Chassis {0} is not connected.", args[0]);
                        return 1;
                    }

                    io.WriteLicenses(chassis, File.ReadAllBytes(args[1]));
                    Console.WriteLine("Wrote {0} as the licenses of {1}; read back:", args[1], chassis);
                    PrintLicenses(io.ReadLicenses(chassis));
                }
            }

            return 0;
        }

        static void PrintLicenses(byte[] licenses)
        {
            Console.WriteLine("  licenses:     {0} bytes {1}", licenses.Length, BitConverter.ToString(licenses));
        }
    }
}
