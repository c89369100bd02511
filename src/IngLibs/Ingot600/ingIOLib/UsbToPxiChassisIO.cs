/*
 * Wraps a native chassis IO library behind IDeviceIO so callers can list chassis, read
 * capabilities and identifiers, and read or write license data. Construction runs Setup, which
 * creates IngotInterface, may turn on its logger, loads the DLL, records a status code and
 * message, and ends with a Search that fills chassis_list and the cached devices array. Each
 * device operation takes an IDeviceHandle, passes that handle's StringBuilder to a native call
 * under lock(this), copies only the bytes the call reports, and turns selected error codes into
 * exceptions through HandleError. When events are enabled, USB and emulated-device watchers call
 * the Raise methods, which queue EventInfo items. A background notifier thread drains that queue,
 * rescanning and then invoking DeviceChanged for each item.
 */
using System;
using System.Collections.Generic;
using Keysight.Ccl.Licensing.Api.Device;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics.Contracts;
using System.IO;
using System.Collections.Concurrent;
using System.Linq;

namespace ingIOLib
{
    /// <summary>
    /// Members that read chassis_list or devices, or that make native queries, serialize on
    /// lock(this), so external code that locks this instance shares the same monitor.
    /// </summary>
    public sealed class UsbToPxiChassisIO :
        IDeviceIO,
        IDisposable
    {
        /// <summary>
        /// Starting output size for the capabilities query; the native call reports the bytes it
        /// actually wrote through len, and only that prefix is kept.
        /// </summary>
        private const UInt32 CAPABILITIES_DATA_SIZE = 512;
        private const UInt32 IDENTIFIERS_DATA_SIZE = 256;
        /// <summary>
        /// Starting buffer for ReadLicenses; when the native call reports the buffer too small, the
        /// retry loop reallocates to the length it returned.
        /// </summary>
        private const UInt32 LICENSE_DATA_SIZE = 1024;
        /// <summary>
        /// Function selector passed to ingChassisFx; together with FX_GET_DEVICE_IDENTITY it
        /// chooses which query the shared native entry point runs.
        /// </summary>
        private const int FX_GET_DEVICE_CAPABILITIES = 31;
        private const int FX_GET_DEVICE_IDENTITY = 41;
        /// <summary>
        /// Integer form of the enum value, so the raw int status from ingGetLicenseData can be
        /// compared directly.
        /// </summary>
        private const int STATUS_BUFFER_TOO_SMALL = (int)IngotInterface.Error.DATA_BUFFER_TOO_SMALL;

        /// <summary>
        /// Error, success, or warning codes.
        /// </summary>
        public IngotInterface.Error DLLLoadStatus { get; private set; }

        /// <summary>
        /// String associated with the DLL load status.
        /// </summary>
        public string DLLLoadStatusMessage { get; private set; }

        /// <summary>
        /// Provides access to IVI-14 functions in ingIO.dll 
        /// </summary>
        public IngotInterface IODLL { get; private set; }

        /// <summary>
        /// Latest chassis strings from the native library, filled in Search and copied out by
        /// GetChassisList, both under lock(this).
        /// </summary>
        readonly List<string> chassis_list = new List<string>();

        StringBuilder m_tmp_vendor_sb = new StringBuilder("", (int)IngotInterface.StringSize.VENDOR_NAME);
        StringBuilder m_tmp_model_sb = new StringBuilder("", (int)IngotInterface.StringSize.MODEL_NUMBER);
        StringBuilder m_tmp_mannumber_sb = new StringBuilder("", 32);
        StringBuilder m_tmp_sn_sb = new StringBuilder("", (int)IngotInterface.StringSize.SERIAL_NUMBER);
        StringBuilder m_tmp_path_sb = new StringBuilder("", (int)IngotInterface.StringSize.DEVICE_PATH);

        #region Public

        #region ctor
        /// <summary>
        /// Uses default-path DLL loading and no console logging, and always starts the listeners
        /// and notifier thread.
        /// </summary>
        public UsbToPxiChassisIO()
        {
            Setup(false, false);
            StartListeners();
        }

        /// <summary>
        /// Without bEnableEvents no notifier thread exists, so both Raise methods return early and
        /// DeviceChanged is never raised.
        /// </summary>
        public UsbToPxiChassisIO(bool bEnableEvents, bool bLoadLocalDLLFirst, bool bEnableConsoleLogging)
        {
            Setup(bLoadLocalDLLFirst, bEnableConsoleLogging);

            if (bEnableEvents)
            {
                StartListeners();
            }
        }

        #endregion ctor

        // Event processing
        internal class EventInfo
        {
            private UsbToPxiChassisIO io;
            private DeviceChangeEventArgs args;
            private EventHandler<DeviceChangeEventArgs> handler;
            /// <summary>
            /// Taken from the handle when the event is queued; when false, the event still triggers
            /// a rescan but the handler is skipped.
            /// </summary>
            private bool m_bChassisInitialized;

            /// <summary>
            /// The handler is the DeviceChanged delegate as it stood at enqueue time, so
            /// subscriptions added or removed later do not affect this event.
            /// </summary>
            public EventInfo(UsbToPxiChassisIO io, DeviceChangeEventArgs args, EventHandler<DeviceChangeEventArgs> handler, bool chassisInitialized)
            {
                this.io = io;
                this.args = args;
                this.handler = handler;
                this.m_bChassisInitialized = chassisInitialized;
            }

            /// <summary>
            /// Runs on the notifier thread and rescans before invoking the handler, so a handler
            /// calling GetConnectedDevices sees the refreshed array.
            /// </summary>
            public void Notify()
            {
                io?.Search();

                if (m_bChassisInitialized)
                {
                    handler?.Invoke(io, args);
                }
            }
        }

        /// <summary>
        /// Shared between the threads that raise device events and the single notifier thread; one
        /// wake_thread signal can cover several queued items because the notifier drains the whole
        /// queue each time it wakes.
        /// </summary>
        private ConcurrentQueue<EventInfo> event_queue = new ConcurrentQueue<EventInfo>();
        private AutoResetEvent wake_thread = new AutoResetEvent(false);
        private Thread notifier_thread;
        /// <summary>
        /// Set by StopNotifier and checked by the notifier before each item and after each drain.
        /// </summary>
        private bool stop_notify_thread;

        /// <summary>
        /// Discovers all Ingot instances
        /// </summary>
        public void Search()
        {
            // Monitor locks are reentrant, so GetConnectedDevices can call Search while it already
            // holds this lock.
            lock (this)
            {
                IODLL.Search();
                IODLL.GetChassisList(chassis_list);

                // A new array is assigned on every search, so arrays returned earlier by
                // GetConnectedDevices keep their old handles.
                devices = new IDeviceHandle[chassis_list.Count];

                int i = 0;
                foreach (var chassis in chassis_list)
                {
                    // Each handle parses its own string: strings without "#VID" become the Id
                    // directly, and USB paths yield their third '#' segment.
                    devices[i++] = new UsbToPxiChassisHandle(this, chassis);
                }
            }
        }

        public void GetChassisList(List<string> l)
        {
            lock (this)
            {
                // The caller's list is replaced, not appended to, and it receives a snapshot that
                // later searches don't change.
                l.Clear();

                foreach(string s in chassis_list)
                {
                    l.Add(s);
                }
            }
        }

        /// <summary>
        /// Builds a handle to a chassis stored in IVI shared components
        /// </summary>
        /// <param name="other_id">USB Path name</param>
        /// <returns></returns>
        public UsbToPxiChassisHandle GetConnectedDevice(string other_id)
        {
            // Throws DllNotFoundException before any lookup when the DLL or its registry key was
            // missing at load time.
            CheckDLLStatus();

            UsbToPxiChassisHandle answer = null;

            lock (this)
            {
                foreach (var chassis in chassis_list)
                {
                    // Exact, case-sensitive match on the raw chassis string; a new handle is built
                    // rather than reusing one from devices, and null is returned when nothing
                    // matches.
                    if (chassis == other_id)
                    {
                        answer = new UsbToPxiChassisHandle(this, other_id);
                        break;
                    }
                }
            }

            IODLL.LogString(string.Format("GetConnectedDevice() called, handle={0}",
                answer == null ? "null" : answer.Id));

            return answer;
        }

        /// <summary>
        /// Raised when a new matching Ingot instance is detected or removed
        /// </summary>
        public event EventHandler<DeviceChangeEventArgs> DeviceChanged;

        /// <summary>
        /// Retrieves all Ingot instances
        /// </summary>
        /// <returns></returns>
        public IDeviceHandle[] GetConnectedDevices()
        {
            CheckDLLStatus();

            lock (this)
            {
                // Searches only when no array exists yet; otherwise the cached array is returned,
                // which device events refresh through EventInfo.Notify.
                if (devices == null)
                {
                    Search();
                }

                IODLL.LogString(string.Format("GetConnectedDevices() called, {0} handles retrieved", devices.Length));

                // The shared array itself is returned, not a copy.
                return devices;
            }
        }

        /// <summary>
        /// Gets device capabilities from the instance of Ingot matching the handle (device could also be an Emulator if requested)
        /// </summary>
        /// <param name="handle">identification of the device returned by GetConnectedDevices</param>
        /// <returns></returns>
        public DeviceCapabilities GetDeviceCapabilities(IDeviceHandle handle)
        {
            UsbToPxiChassisHandle ehandle = GetHandle(handle);

            DeviceCapabilities ans = null;
            // len is both input and output: it starts at the buffer size, and the native call
            // overwrites it with the byte count it produced.
            UInt32 len = CAPABILITIES_DATA_SIZE;
            var data = new byte[len];
            int error = 0;

            lock (this)
            {
                error = IODLL.ingChassisFx(ehandle.ToStringBuilder(), 
                    FX_GET_DEVICE_CAPABILITIES, 
                    data, 
                    out len);

                // Only the codes HandleError maps throw; any other nonzero code falls through,
                // leaving ans null so the method returns null.
                HandleError(error);

                if (error == 0)
                {
                    // Trims to the reported size; for example, if 300 of the 512 bytes are
                    // written, DeviceCapabilities receives a 300-byte array.
                    var actualData = new byte[len];

                    Array.Copy(data, actualData, len);
                    ans = new DeviceCapabilities(actualData);
                }
            }

            IODLL.LogString(string.Format("GetDeviceCapabilities() called, handle={0} data {1} error {2}", 
                ehandle == null ? "null" : ehandle.Id,
                ans == null ? "is null" : len + " bytes",
                IngotInterface.ErrorToString(error)));

            if (ans != null)
            {
                IODLL.LogString(" Device capabilities data:");
                IODLL.LogString(string.Format("  Group:                   {0}", ans.Group));
                IODLL.LogString(string.Format("  Max license hash length: {0}", ans.MaxLicenseHashLength));
                IODLL.LogString(string.Format("  Nonce length:            {0}", ans.NonceLength));
                IODLL.LogString(string.Format("  Public key:              {0}", ans.PublicKey));
            }

            return ans;
        }

        /// <summary>
        /// Example: an 8-byte nonce becomes 10 bytes, a 2-byte length of 8 in the machine byte
        /// order from BitConverter followed by the 8 nonce bytes; null becomes the two bytes FF FF.
        /// </summary>
        private byte[] Encode(byte[] sessionNonce)
        {
            byte[] tmp = null;

            // Encoded as a 16-bit length followed by the nonce bytes; a missing nonce is encoded as length -1
            if (sessionNonce == null)
            {
                tmp = BitConverter.GetBytes((short)-1);
            }
            else
            {
                short n = (short)sessionNonce.Length;
                tmp = new byte[2 + n];
                BitConverter.GetBytes(n).CopyTo(tmp, 0);
                sessionNonce.CopyTo(tmp, 2);
            }

            return tmp;
        }

        /// <summary>
        /// Gets device identification values from the instance of Ingot matching the handle (device could also be an Emulator if requested)
        /// </summary>
        /// <param name="handle">identification of the device returned by GetConnectedDevices</param>
        /// <param name="sessionNonce">random bytes to used for replay prevention</param>
        /// <returns></returns>
        public DeviceIdentifiers ReadDeviceIdentifiers(IDeviceHandle handle, byte[] sessionNonce)
        {
            UsbToPxiChassisHandle ehandle = GetHandle(handle);

            DeviceIdentifiers ans = null;

            lock (this)
            {
                // The same buffer carries the encoded nonce into the native call and the
                // identifier bytes back out.
                UInt32 len = IDENTIFIERS_DATA_SIZE;
                var data = new byte[len];
                var tmp = Encode(sessionNonce);

                // The encoded nonce sits at the start and the rest stays zero; an encoded nonce
                // longer than IDENTIFIERS_DATA_SIZE makes Array.Copy throw.
                Array.Copy(tmp, data, tmp.Length);

                int error = IODLL.ingChassisFx(ehandle.ToStringBuilder(), 
                    FX_GET_DEVICE_IDENTITY, 
                    data,
                    out len);

                HandleError(error);

                if (error == 0)
                {
                    tmp = new byte[len];
                    Array.Copy(data, tmp, len);
                    ans = new DeviceIdentifiers(tmp);
                }
                else
                {
                    len = 0;
                }

                // Unlike GetDeviceCapabilities, this summary is logged while the lock is still
                // held.
                IODLL.LogString(string.Format("ReadDeviceIdentifiers() called, handle={0} data {1} error: {2}",
                    ehandle == null ? "null" : ehandle.Id,
                    ans == null ? "is null" : len + " bytes",
                    IngotInterface.ErrorToString(error)));
            }

            if (ans != null)
            {
                IODLL.LogString(" Device identifiers data:");
                IODLL.LogString(string.Format("  Model       {0}", ans.AssetIdentifier.ModelNumber));
                IODLL.LogString(string.Format("  SN          {0}", ans.AssetIdentifier.SerialNumber));
                IODLL.LogString(string.Format("  Key         {0}", ans.AssetIdentifier.Key));
                IODLL.LogString(string.Format("  Group:      {0}", ans.HardwareIdentifier.Group));
                IODLL.LogString(string.Format("  Kind:       {0}", ans.HardwareIdentifier.LongKind));
                // BitConverter.ToString renders the bytes as hyphen-separated hex pairs.
                IODLL.LogString(string.Format("  HwID Long:  {0}", BitConverter.ToString(ans.HardwareIdentifier.Long)));
                IODLL.LogString(string.Format("  HwID Short: {0}", BitConverter.ToString(ans.HardwareIdentifier.Short)));
                IODLL.LogString(string.Format("  Nonce:      {0}", 
                    sessionNonce == null ? "NULL" : BitConverter.ToString(sessionNonce)));
                IODLL.LogString(string.Format("  ToString:   {0}", ans.ToString()));
            }

            return ans;
        }

        /// <summary>
        /// Writes a license to the instance of Ingot matching the handle (device could also be an Emulator if requested)
        /// </summary>
        /// <param name="handle">identification of the device returned by GetConnectedDevices</param>
        /// <param name="licenses">command output from generatepxilic</param>
        public void WriteLicenses(IDeviceHandle handle, byte[] licenses)
        {
            UsbToPxiChassisHandle ehandle = GetHandle(handle);
            // The native store call runs without taking lock(this).
            int status = IODLL.ingStoreLicenseData(ehandle.ToStringBuilder(), licenses, (uint)licenses.Length);

            IODLL.LogString(string.Format("WriteLicenses() called, handle={0}, {1} bytes supplied, returned {2}",
                ehandle == null ? "null" : ehandle.Id,
                licenses == null ? 0 : licenses.Length,
                IngotInterface.ErrorToString(status)));

            // Logging comes first so the returned status is recorded even when HandleError throws.
            HandleError(status);
        }

        /// <summary>
        /// Retrieves licenses from the instance of Ingot matching the handle (device could also be an Emulator if requested)
        /// </summary>
        /// <param name="handle">identification of the device returned by GetConnectedDevices</param>
        /// <returns></returns>
        public byte[] ReadLicenses(IDeviceHandle handle)
        {
            const int RETRIES = 10;

            UInt32 len = LICENSE_DATA_SIZE;
            int status = -1; // Different than zero
            var data = new byte[len];
            byte[] actual_data = null;
            UsbToPxiChassisHandle ehandle = GetHandle(handle);

            lock (this)
            {
                for (int i = 0; i < RETRIES; ++i) // Try 10 times before giving up: should only be 1 iteration
                {
                    // On success len holds the bytes written; on the too-small status the loop
                    // uses the len returned with it as the next buffer size, e.g. 1024 growing to
                    // 3000 before a second call.
                    status = IODLL.ingGetLicenseData(ehandle.ToStringBuilder(), data, out len);

                    if (status == 0) // If success
                    {
                        actual_data = new byte[len];
                        Array.Copy(data, actual_data, len);
                        break;
                    }
                    else if (status != STATUS_BUFFER_TOO_SMALL) // Not the error expected during a DLL update
                    {
                        // Any status other than success or too-small ends the loop at once and
                        // goes to HandleError.
                        break; // Exit on error
                    }

                    // If all ten attempts report too small, status keeps that value, which
                    // HandleError does not map, so null is returned.
                    data = new byte[len]; // DLL determined maximum needed buffer size: should only be one iteration
                }

                // Unmapped nonzero statuses return normally, so callers get null rather than an
                // exception.
                HandleError(status);
            }

            return actual_data;
        }

        /// <summary>
        /// Disposes the watcher and listener before stopping the notifier, and nulls each field so
        /// a repeated Dispose skips them.
        /// </summary>
        public void Dispose()
        {
            if (_watcher != null)
            {
                _watcher.Dispose();
                _watcher = null;
            }

            if (_listener != null)
            {
                _listener.Dispose();
                _listener = null;
            }

            if (notifier_thread != null)
            {
                StopNotifier();
            }
        }
        #endregion

        #region Private

        #region Device Event
        UsbEventListener _listener;
        EmulatedEventWatcher _watcher;

        /// <summary>
        /// Called by UsbEventListener with a device path; it ignores events when nobody subscribes
        /// or when the notifier was never started.
        /// </summary>
        private void RaiseUsbEvent(string path, DeviceChange change)
        {
            IODLL.LogString(string.Format("RaiseUsbEvent {0} {1} on thread {2}",
                path, Enum.GetName(typeof(DeviceChange), change), Thread.CurrentThread.ManagedThreadId));

            if (DeviceChanged == null ||
                notifier_thread == null)
            {
                return;
            }

            // The handle is built from the raw path, so Id becomes that path's third '#' segment
            // in upper case.
            var handle = new UsbToPxiChassisHandle(this, path);

            // Paths that CheckChassisConfiguration reports as invalid are dropped without an
            // event.
            if (handle.IsValid()) // Support legacy components
            {
                IODLL.LogString(string.Format("Enqueuing event {0} {1} handle [{2}] on thread {3}",
                    path, Enum.GetName(typeof(DeviceChange), change), handle, Thread.CurrentThread.ManagedThreadId));

                EnqueueEvent(change, handle);
            }
        }

        /// <summary>
        /// Called by EmulatedEventWatcher with a handle Id string, which is looked up in the cached
        /// devices array instead of being parsed.
        /// </summary>
        private void RaiseEmulatedEvent(string idstring, DeviceChange change)
        {
            IODLL.LogString(string.Format("RaiseEmulatedEvent {0} {1} on thread {2}",
                idstring, Enum.GetName(typeof(DeviceChange), change), Thread.CurrentThread.ManagedThreadId));

            if (DeviceChanged == null ||
                notifier_thread == null)
            {
                return;
            }

            // SingleOrDefault throws if more than one cached handle has the same Id.
            IDeviceHandle handle =
                GetConnectedDevices()
                .Cast<UsbToPxiChassisHandle>().SingleOrDefault(h => h.Id == idstring);

            // Ids not in the cached array are dropped without an event.
            if (handle == null)
            {
                return;
            }

            IODLL.LogString(string.Format("Enqueuing event {0} {1} handle [{2}] on thread {3}",
                idstring, Enum.GetName(typeof(DeviceChange), change), handle, Thread.CurrentThread.ManagedThreadId));

            EnqueueEvent(change, handle);
        }

        /// <summary>
        ///  Close notifier thread
        /// </summary>
        void StopNotifier()
        {
            // Does not join the thread, so Dispose can return before the notifier exits; as a
            // background thread it does not keep the process alive.
            if (notifier_thread.IsAlive)
            {
                stop_notify_thread = true;
                // Wakes the notifier from WaitOne so it can see the stop flag.
                wake_thread.Set();
                notifier_thread = null;
            }
        }

        /// <summary>
        /// Queues a device change for the notifier thread
        /// </summary>
        private void EnqueueEvent(DeviceChange change, IDeviceHandle handle)
        {
            if (handle == null)
            {
                return;
            }

            // Both Raise methods pass only UsbToPxiChassisHandle instances here.
            var chassis = (UsbToPxiChassisHandle)handle;

            event_queue.Enqueue(new EventInfo(this, new DeviceChangeEventArgs(handle, change), DeviceChanged, chassis.IsInitialized()));
            // Each enqueue signals the AutoResetEvent; signals that arrive while the notifier is
            // busy collapse into one, but the drain loop still handles every queued item.
            wake_thread.Set();
        }
        #endregion
        /// <summary>
        /// The notifier thread is assigned before the watchers are created, so events they raise
        /// pass the notifier_thread null check in the Raise methods.
        /// </summary>
        private void StartListeners()
        {
            notifier_thread = new Thread(NotifyClient) { IsBackground = true };
            // The instance is passed as the thread argument because NotifyClient is static.
            notifier_thread.Start(this);

            // Register for system USB events (hot-plug)
            _listener = new UsbEventListener(RaiseUsbEvent);

            // Start custom Chassis-Emualtion Event watcher
            _watcher = new EmulatedEventWatcher(this, RaiseEmulatedEvent, "P600X.");
        }

        /// <summary>
        /// Any non-empty EnableLogging value turns the logger on, including "0", since only its
        /// string length is tested.
        /// </summary>
        private void Setup(bool bLoadLocalDLLFirst, bool bEnableConsoleLogging)
        {
            IODLL = new IngotInterface(bEnableConsoleLogging);

            // The 64-bit registry view is requested explicitly, so a 32-bit process reads the same
            // key as a 64-bit one.
            var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            var registryKey = hklm.OpenSubKey(@"SOFTWARE\Keysight\RemotePxi\USBPxi\CurrentVersion");

            if (registryKey != null)
            {
                var root_value = registryKey.GetValue("EnableLogging");
                string enableLog = root_value == null ? "" : root_value.ToString();

                if (enableLog.Length > 0)
                    IODLL.SetupLogger();

                registryKey.Dispose();
            }

            hklm.Dispose();

            // Loading comes after logger setup so the load status message reaches the log.
            Load(bLoadLocalDLLFirst);
        }

        /// <summary>
        /// Load problems are recorded, not thrown; later only CheckDLLStatus, called by
        /// GetConnectedDevice and GetConnectedDevices, turns the two not-found codes into an
        /// exception.
        /// </summary>
        private void Load(bool bLoadLocalDLLFirst)
        {
            // Load IO DLL
            DLLLoadStatus = IODLL.LoadLibrary(bLoadLocalDLLFirst);

            switch (DLLLoadStatus)
            {
                case IngotInterface.Error.DLL_REVISION:
                    DLLLoadStatusMessage = "Warning: incompatible IO DLL version. Update chassis IVI-Driver.";
                    break;

                case IngotInterface.Error.DLL_FUNCTION_NOT_FOUND:
                    DLLLoadStatusMessage = "Warning: IO DLL is older than expected version. Update chassis IVI-Driver.";
                    break;

                case IngotInterface.Error.DLL_NOT_FOUND:
                    DLLLoadStatusMessage = "Error: IO DLL not found. Install/repair chassis IVI-Driver.";
                    break;

                case IngotInterface.Error.DLL_REGISTRY_NOT_FOUND:
                    DLLLoadStatusMessage = "Error: Registry key for IO DLL is missing. Install chassis IVI-Driver";
                    break;

                default:
                    if (DLLLoadStatus == IngotInterface.Error.NONE)
                        DLLLoadStatusMessage = "Status: good.";
                    else
                        DLLLoadStatusMessage = string.Format("Error: unknown error code {0}", (int)DLLLoadStatus);
                    break;
            }

            IODLL.LogString(DLLLoadStatusMessage);

            // Search runs at the end of every Load, so devices is filled before the constructor
            // returns unless that call throws.
            Search();
        }

        #endregion Private

        #region Helper

        /// <summary>
        /// Only the two not-found codes are fatal; revision or missing-function warnings let calls
        /// proceed.
        /// </summary>
        private void CheckDLLStatus()
        {
            if (DLLLoadStatus == IngotInterface.Error.DLL_REGISTRY_NOT_FOUND ||
                DLLLoadStatus == IngotInterface.Error.DLL_NOT_FOUND)
            {
                throw new DllNotFoundException("ingIO.dll");
            }
        }

        private UsbToPxiChassisHandle GetHandle(IDeviceHandle handle)
        {
            // The explicit cast throws InvalidCastException for another handle type, so the
            // ArgumentException below is reached only for null.
            UsbToPxiChassisHandle ans = (UsbToPxiChassisHandle)handle;

            if (ans == null)
            {
                throw new ArgumentException("Handle incorrect type.");
            }

            return ans;
        }

        /// <summary>
        /// HandleError processes some shared error codes into exceptions that can be
        /// understood by IO Libraries Suite component
        /// </summary>
        /// <param name="e"></param>
        private void HandleError(int e)
        {
            // Maps four codes to exceptions; every other value, including success, the
            // buffer-too-small status and unknown codes, returns normally for the caller to check.
            switch ((IngotInterface.Error)e)
            {
                case IngotInterface.Error.CHASSIS_NOT_FOUND:
                    IODLL.LogString("Throwing ArgumentException due to chassis not found.");
                    throw new ArgumentException("chassis not found");

                case IngotInterface.Error.DLL_FUNCTION_NOT_FOUND:
                    IODLL.LogString("Throwing MissingMethodException.");
                    throw new MissingMethodException("DLL function not found");

                case IngotInterface.Error.FLASH_READ:
                    IODLL.LogString("Throwing IOException due to flash read error.");
                    throw new IOException("flash read");

                case IngotInterface.Error.FLASH_WRITE:
                    IODLL.LogString("Throwing IOException due to flash read error.");
                    throw new IOException("flash write");

                default:
                    break;
            }
        }

        /// <summary>
        /// Handle cache built by Search and returned as-is by GetConnectedDevices.
        /// </summary>
        private IDeviceHandle[] devices;

        /// <summary>
        /// Single consumer loop: it waits for a signal, drains the queue, and exits once the stop
        /// flag is seen.
        /// </summary>
        static void NotifyClient(object obj)
        {
            Thread.CurrentThread.Name = "Notifier";

            UsbToPxiChassisIO io = obj as UsbToPxiChassisIO;

            // If the argument is not a UsbToPxiChassisIO, the loop never runs and the thread ends
            // at once.
            while (io != null)
            {
                io.wake_thread.WaitOne();

                // The stop flag is checked before each item, so items still queued after a stop
                // are not delivered.
                while (!io.stop_notify_thread && io.event_queue.Count > 0)
                {
                    EventInfo info;

                    if (io.event_queue.TryDequeue(out info))
                    {
                        info.Notify();
                    }
                }

                if (io.stop_notify_thread)
                {
                    break;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// P/Invoke declarations for kernel32's dynamic loading functions: load a module by name, look
    /// up an exported function address, and release the module.
    /// </summary>
    static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }

}
