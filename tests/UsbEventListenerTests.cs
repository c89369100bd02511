/*
 * Feeds UsbEventListener hand-built WM_DEVICECHANGE messages through its static ProcessUsbMessage,
 * so no window or real device is involved, and records each path and change that the callback
 * receives. The first test checks that an arrival and a removal are reported in order, and that
 * UsbToPxiChassisHandle parses the same path in either letter case. The second checks that
 * messages differing in code, change, device type or class are dropped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Keysight.Ccl.Licensing.Api.Device;
using Xunit;

namespace ingIOLib.Tests
{
    public class UsbEventListenerTests
    {
        const int WmDeviceChange = 0x0219;
        static readonly Guid UsbDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with an empty list.
        /// </summary>
        readonly List<Tuple<string, DeviceChange>> heard = new List<Tuple<string, DeviceChange>>();

        /// <summary>Sends WM_DEVICECHANGE with a DEV_BROADCAST_DEVICEINTERFACE built as Windows lays it out.</summary>
        void Send(UsbEventListener listener, int msg, int change, int deviceType, Guid classGuid, string path)
        {
            byte[] name = System.Text.Encoding.Unicode.GetBytes(path + "\0");
            // The size is 28 header bytes (size, device type, reserved, class GUID) plus the
            // UTF-16 name with its terminator; a 10-character path gives 28 + 22 = 50 bytes.
            IntPtr broadcast = Marshal.AllocHGlobal(28 + name.Length);
            try
            {
                // The first field holds the size of the whole structure, header included.
                Marshal.WriteInt32(broadcast, 0, 28 + name.Length);
                Marshal.WriteInt32(broadcast, 4, deviceType);
                Marshal.WriteInt32(broadcast, 8, 0);
                Marshal.Copy(classGuid.ToByteArray(), 0, broadcast + 12, 16);
                Marshal.Copy(name, 0, broadcast + 28, name.Length);
                // The change code goes in as wParam and the structure pointer as lParam. The block
                // is freed right after this call, so the listener has to read it during the call.
                UsbEventListener.ProcessUsbMessage(Message.Create(IntPtr.Zero, msg, new IntPtr(change), broadcast), listener);
            }
            finally
            {
                Marshal.FreeHGlobal(broadcast);
            }
        }

        [Fact]
        public void ReportsAUsbChassisArrivalAndItsConfiguration()
        {
            using (new TestChassis("MY11110001 SN0001 M9010A 1A01"))
            using (new UsbToPxiChassisIO(false, false, false)) // loads the supported chassis PIDs
            using (var listener = new UsbEventListener((path, change) => heard.Add(Tuple.Create(path, change)), new IntPtr(1)))
            {
                string path = @"\\?\USB#VID_2A8D&PID_1A01#my33330003#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";
                // The same path is sent with 0x8000 and then 0x8004; the assertion below expects
                // Connected and then Disconnected.
                Send(listener, WmDeviceChange, 0x8000, 5, UsbDevice, path);
                Send(listener, WmDeviceChange, 0x8004, 5, UsbDevice, path);

                Assert.Equal(new[] { Tuple.Create(path, DeviceChange.Connected), Tuple.Create(path, DeviceChange.Disconnected) }, heard);
                var handle = new UsbToPxiChassisHandle(null, path);
                // The id is the path segment after the PID, upper-cased: my33330003 becomes
                // MY33330003.
                Assert.Equal("MY33330003", handle.Id);
                Assert.True(handle.IsValid() && handle.IsInitialized());

                // PID 1A02 is accepted as valid, but such a chassis reports that it is not
                // initialised.
                var second = new UsbToPxiChassisHandle(null, @"\\?\USB#VID_2A8D&PID_1A02#MY4#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
                Assert.True(second.IsValid());
                Assert.False(second.IsInitialized());
                // VID 0957 is rejected even though the PID is one that is accepted.
                Assert.False(new UsbToPxiChassisHandle(null, @"\\?\USB#VID_0957&PID_1A01#MY5#{x}").IsValid());

                // Windows may report the path in lower case
                var lower = new UsbToPxiChassisHandle(null, path.ToLower());
                Assert.Equal("MY33330003", lower.Id);
                Assert.True(lower.IsValid() && lower.IsInitialized());
                // Lower-case parsing still rejects an unknown VID and PID.
                Assert.False(new UsbToPxiChassisHandle(null, @"\\?\usb#vid_0957&pid_17a0#my987654#{x}").IsValid());
            }
        }

        [Fact]
        public void IgnoresOtherMessagesDevicesAndClasses()
        {
            using (var listener = new UsbEventListener((path, change) => heard.Add(Tuple.Create(path, change)), new IntPtr(1)))
            {
                string path = @"\\?\USB#VID_2A8D&PID_1A01#MY1#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";
                // Each of these four sends changes one field of an otherwise valid arrival: the
                // message code, change 0x0007, device type 2, or a random class GUID.
                Send(listener, 0x0001, 0x8000, 5, UsbDevice, path);
                Send(listener, WmDeviceChange, 0x0007, 5, UsbDevice, path);
                Send(listener, WmDeviceChange, 0x8000, 2, UsbDevice, path);
                Send(listener, WmDeviceChange, 0x8000, 5, Guid.NewGuid(), path);

                Assert.Empty(heard);
            }
        }
    }
}
