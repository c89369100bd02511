/*
 * Wraps a native chassis I/O library that is loaded at run time. The constructor points all but
 * two of the delegate fields at placeholder functions, so calls can be made before the library is
 * loaded. LoadLibrary finds the module through a registry value or, optionally, the default DLL
 * search path. It then rebinds each delegate to its export, checks the library's version against
 * MinimuDLLRevision, and fills a static list of supported chassis identifiers. Search,
 * GetChassisInfo and GetModuleInfo call those delegates under a lock on the instance, turn
 * StringBuilder buffers into strings and fold native error codes into a bool. A small logger uses
 * the PID property as its mode switch, and the expected order is construct, LoadLibrary,
 * optionally SetupLogger, then Search before querying chassis.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace ingIOLib
{
    // This class is used as a layer above the direct native interop.
    // This class uses types native to C# like String and Bool, where they are used.
    // This can be wrapped within a class that has even more permissive types such as System.Int32.
    public class IngotInterface
    {
        /// <summary>
        /// Capacities used when creating the StringBuilder buffers that native calls fill.
        /// UNIQUE_ID sizes the buffer Search reuses for each chassis id and the one built from a
        /// caller's id in GetChassisInfo and GetModuleInfo.
        /// </summary>
        public enum StringSize :int
        {
            VENDOR_NAME       =  256,
            SERIAL_NUMBER     =   32,
            MODEL_NUMBER      =   32,
            FILE_NAME_SIZE    =  256,
            USB_CONNECTION_SPEED = 256,
            UNIQUE_ID         =   17,
            DEVICE_PATH       = 2048,
            REVISION          =   16
        }

        /// <summary>
        /// Version gate applied in LoadLibrary: MAJOR and MINOR must match the DLL exactly, while
        /// BUILD is only a lower bound. With these values a DLL reporting 0.1.1 or 0.1.7 is
        /// accepted, and 0.2.0 or 1.1.1 is rejected. MINOR and BUILD share the value 1, which C#
        /// allows for enum members.
        /// </summary>
        public enum MinimuDLLRevision :int
        {
            MAJOR =0,
            MINOR =1,
            BUILD =1,
        }

        // Return values of functions:
        public enum Error :int
        {
            /// <summary>
            /// Native calls return these codes as plain Int32, which is why the wrapper methods
            /// compare against (int)Error values. Zero means success and every listed failure is
            /// negative.
            /// </summary>
            NONE                            =  0,
            /// <summary>
            /// The only code that makes GetChassisInfo return false; every other code is folded
            /// into NONE there.
            /// </summary>
            CHASSIS_NOT_FOUND               = -1,
            WRITE_FAILURE                   = -2,
            READ_FAILURE                    = -3,
            BAD_DATA                        = -4,
            BAD_ADDRESS                     = -5,
            PXI_MODULE_NOT_FOUND            = -6,
            BAD_ADC                         = -7,
            STRING_LENGTH                   = -8,
            USB_PROGRAMMING                 = -9,
            FLASH_WRITE                     = -10,
            FLASH_READ                      = -11,
            /// <summary>
            /// GetModuleInfo treats this code as success, so a slot without identifier data still
            /// returns true.
            /// </summary>
            DATA_NOT_FOUND                  = -12,
            FW_PROGRAMMING                  = -13,
            TRIG_NOT_FOUND                  = -14,
            FW_FILE_NOT_FOUND               = -15,
            FW_NOT_UP_TO_DATE               = -16,
            /// <summary>
            /// GetChassisInfo reacts to this code by calling ingInitializeDataStructures and
            /// retrying once.
            /// </summary>
            DATA_STRUCTURE_NOT_INITIALIZED  = -17,
            FPGA_NOT_RUNNING                = -18,
            CHASSIS_CONFIGURATION           = -19,
            DATA_BUFFER_TOO_SMALL			= -20,

            /// <summary>
            /// The values from -1000 down are what LoadLibrary itself returns when the module
            /// cannot be located, loaded, version-matched or fully bound, before any chassis call
            /// is made.
            /// </summary>
            DLL_FUNCTION_NOT_FOUND          = -1000,
            DLL_REVISION                    = -1001,
            DLL_NOT_FOUND                   = -1002,
            DLL_REGISTRY_NOT_FOUND          = -1003
        }

        /// <summary>
        /// ADC channel selectors; the numbering starts at 1, not 0.
        /// </summary>
        public enum ADC :int
        {
            CURRENT_PXI_12          = 1,
            CURRENT_PXI_3_3         = 2,
            VOLTAGE_PXI_12          = 3,
            VOLTAGE_PXI_3_3         = 4,
            ADC_VOLTAGE_3_3         = 5,
            VOLTAGE_5               = 6,
            VOLTAGE_1_25            = 7,
            VOLTAGE_1               = 8,
            VOLTAGE_FAN             = 9,
            VOLTAGE_EXT             = 10,
            TEMP_CHASSIS            = 11,
            TEMP_BOARD              = 12,
            VOLTAGE_VCO_TUNE        = 13,
        }

        /// <summary>
        /// Values 0 through 7 select PXI_TRIG0 to PXI_TRIG7, so the value equals the line's digit;
        /// 8 through 12 continue with the remaining selections.
        /// </summary>
        public enum Trigger :int
        {
            PXI_TRIG0        =   0,
            PXI_TRIG1        =   1,
            PXI_TRIG2        =   2,
            PXI_TRIG3        =   3,
            PXI_TRIG4        =   4,
            PXI_TRIG5        =   5,
            PXI_TRIG6        =   6,
            PXI_TRIG7        =   7,

            TRIG_1           =   8,
            TRIG_2           =   9,
            TRIG_IN          =  10,
            TRIG_OUT         =  11,
            TRIG_DISABLE     =  12
        }

        public enum FWFileType :int
        {
            EZUSB  = 0,
            NIOS   = 1,
            FPGA   = 2,
            BACKUP = 3
        } 

        // The list of all supported chassis:
        static List<ChassisIdentification> s_supported_chassis = new List<ChassisIdentification>();

        /// <summary>
        /// Binds placeholders and sets the logging mode only; no native module is touched until
        /// LoadLibrary. Passing true selects console mode (PID 0) and false turns logging off (PID
        /// -1); file logging needs a later call to SetupLogger.
        /// </summary>
        public IngotInterface(bool bEnableConsoleLogging= false)
        {
            // The property setter writes PID, so the logging mode is fixed before any other member
            // can log.
            EnableConsoleLogging = bEnableConsoleLogging;

            // Initialize the import function pointers to refer to stub no-op functions and placeholder return values.
            // The proper assignment and testing for the status of the library load and function import will be conducted 
            // when the LoadLibrary() method is called.
            ingGetDLLVersion = new IngotHelpers.ingGetDLLVersionType(IngotHelpers.ingGetDLLVersionNoDLL);
            ingSearchForAttachedChassis = new IngotHelpers.ingSearchForAttachedChassisType(IngotHelpers.ingSearchForAttachedChassisNoDLL);
            ingGetChassisUniqueID = new IngotHelpers.ingGetChassisUniqueIDType(IngotHelpers.ingGetChassisUniqueIDNoDLL);
            ingGetChassisInfo = new IngotHelpers.ingGetChassisInfoType(IngotHelpers.ingGetChassisInfoNoDLL);
            ingGetNumPXIModules = new IngotHelpers.ingGetNumPXIModulesType(IngotHelpers.ingGetNumPXIModulesNoDLL);
            ingGetPXIModuleInfo = new IngotHelpers.ingGetPXIModuleInfoType(IngotHelpers.ingGetPXIModuleInfoNoDLL);
            ingWriteAddress = new IngotHelpers.ingWriteAddressType(IngotHelpers.ingWriteAddressNoDLL);
            ingReadAddress = new IngotHelpers.ingReadAddressType(IngotHelpers.ingReadAddressNoDLL);
            ingGetHardwareFWRevision = new IngotHelpers.ingGetHardwareFWRevisionType(IngotHelpers.ingGetHardwareFWRevisionNoDLL);
            ingGetFileFWRevision = new IngotHelpers.ingGetFileFWRevisionType(IngotHelpers.ingGetFileFWRevisionNoDLL);
            ingGetADCValue = new IngotHelpers.ingGetADCValueType(IngotHelpers.ingGetADCValueNoDLL);
            ingGetPowerSupplyStatus = new IngotHelpers.ingGetPowerSupplyStatusType(IngotHelpers.ingGetPowerSupplyStatusNoDLL);
            ingSetExt10MHzRefInputState = new IngotHelpers.ingSetExt10MHzRefInputStateType(IngotHelpers.ingSetExt10MHzRefInputStateNoDLL);
            ingGetExt10MHzRefInputState = new IngotHelpers.ingGetExt10MHzRefInputStateType(IngotHelpers.ingGetExt10MHzRefInputStateNoDLL);
            ingSetExt10MHzRefOutputState = new IngotHelpers.ingSetExt10MHzRefOutputStateType(IngotHelpers.ingSetExt10MHzRefOutputStateNoDLL);
            ingGetExt10MHzRefOutputState = new IngotHelpers.ingGetExt10MHzRefOutputStateType(IngotHelpers.ingGetExt10MHzRefOuputStateNoDLL);
            ingSet10MHzRefDAC = new IngotHelpers.ingSet10MHzRefDACType(IngotHelpers.ingSet10MHzRefDACNoDLL);
            ingSetExt100MHzRefOutputState = new IngotHelpers.ingSetExt100MHzRefOutputStateType(IngotHelpers.ingSetExt100MHzRefOutputStateNoDLL);
            ingGetExt100MHzRefOutputState = new IngotHelpers.ingGetExt100MHzRefOutputStateType(IngotHelpers.ingGetExt100MHzRefOuputStateNoDLL);
            ingGetChassisModelNumber = new IngotHelpers.ingGetChassisModelNumberType(IngotHelpers.ingGetChassisModelNumberNoDLL);
            ingSetChassisModelNumber = new IngotHelpers.ingSetChassisModelNumberType(IngotHelpers.ingSetChassisModelNumberNoDLL);
            ingGetChassisSerialNumber = new IngotHelpers.ingGetChassisSerialNumberType(IngotHelpers.ingGetChassisSerialNumberNoDLL);
            ingSetChassisSerialNumber = new IngotHelpers.ingSetChassisSerialNumberType(IngotHelpers.ingSetChassisSerialNumberNoDLL);
            ingGetInstrumentModelNumber = new IngotHelpers.ingGetInstrumentModelNumberType(IngotHelpers.ingGetInstrumentModelNumberNoDLL);
            ingSetInstrumentModelNumber = new IngotHelpers.ingSetInstrumentModelNumberType(IngotHelpers.ingSetInstrumentModelNumberNoDLL);
            ingGetInstrumentSerialNumber = new IngotHelpers.ingGetInstrumentSerialNumberType(IngotHelpers.ingGetInstrumentSerialNumberNoDLL);
            ingSetInstrumentSerialNumber = new IngotHelpers.ingSetInstrumentSerialNumberType(IngotHelpers.ingSetInstrumentSerialNumberNoDLL);
            ingGetModuleIdentifier = new IngotHelpers.ingGetModuleIdentifierType(IngotHelpers.ingGetModuleIdentifierNoDLL);
            ingSetModuleIdentifier = new IngotHelpers.ingSetModuleIdentifierType(IngotHelpers.ingSetModuleIdentifierNoDLL);
            ingGetModuleAndSlotCount = new IngotHelpers.ingGetModuleAndSlotCountType(IngotHelpers.ingGetModuleAndSlotCountNoDLL);
            ingSetModuleAndSlotCount = new IngotHelpers.ingSetModuleAndSlotCountType(IngotHelpers.ingSetModuleAndSlotCountNoDLL);
            ingSaveChassisIdentifiers = new IngotHelpers.ingSaveChassisIdentifiersType(IngotHelpers.ingSaveChassisIdentifiersNoDLL);
            ingReBootChassis = new IngotHelpers.ingReBootChassisType(IngotHelpers.ingReBootChassisNoDLL);
            ingUpdateFW = new IngotHelpers.ingUpdateFWType(IngotHelpers.ingUpdateFWNoDLL);
            ingForceUpdateFW = new IngotHelpers.ingForceUpdateFWType(IngotHelpers.ingForceUpdateFWNoDLL);
            ingFWUpToDate = new IngotHelpers.ingFWUpToDateType(IngotHelpers.ingFWUpToDateNoDLL);
            ingSetFWFileNames = new IngotHelpers.ingSetFWFileNamesType(IngotHelpers.ingSetFWFileNamesNoDLL);
            ingGetFWFileNames = new IngotHelpers.ingGetFWFileNamesType(IngotHelpers.ingGetFWFileNamesNoDLL);
            ingStoreLicenseData = new IngotHelpers.ingStoreLicenseDataType(IngotHelpers.ingStoreLicenseDataNoDLL);
            ingGetLicenseData = new IngotHelpers.ingGetLicenseDataType(IngotHelpers.ingGetLicenseDataNoDLL);
            ingSetTrigger = new IngotHelpers.ingSetTriggerType(IngotHelpers.ingSetTriggerNoDLL);
            ingGetInternalTriggerStatus = new IngotHelpers.ingGetInternalTriggerStatusType(IngotHelpers.ingGetInternalTriggerStatusNoDLL);
            ingGetTriggerSettings = new IngotHelpers.ingGetTriggerSettingsType(IngotHelpers.ingGetTriggerSettingsNoDLL);
            ingSetFanSpeed = new IngotHelpers.ingSetFanSpeedType(IngotHelpers.ingSetFanSpeedNoDLL);
            ingGetFanSpeed = new IngotHelpers.ingGetFanSpeedType(IngotHelpers.ingGetFanSpeedNoDLL);
            ingGetFanCount = new IngotHelpers.ingGetFanCountType(IngotHelpers.ingGetFanCountNoDLL);
            ingSetFanPositionRegister = new IngotHelpers.ingSetFanPositionRegisterType(IngotHelpers.ingSetFanPositionRegisterNoDLL);
            ingGetFanPositionRegister = new IngotHelpers.ingGetFanPositionRegisterType(IngotHelpers.ingGetFanPositionRegisterNoDLL);
            ingGetFanSpeedSettings = new IngotHelpers.ingGetFanSpeedSettingsType(IngotHelpers.ingGetFanSpeedSettingsNoDLL);
            ingGet10MHzReferenceStatus = new IngotHelpers.ingGet10MHzReferenceStatusType(IngotHelpers.ingGet10MHzReferenceStatusNoDLL);
            ingGetHardwareStatus = new IngotHelpers.ingGetHardwareStatusType(IngotHelpers.ingGetHardwareStatusNoDLL);
            ingSetChassisIdentify = new IngotHelpers.ingSetChassisIdentifyType(IngotHelpers.ingSetChassisIdentifyNoDLL);
            ingInitializeDataStructures = new IngotHelpers.ingInitializeDataStructuresType(IngotHelpers.ingInitializeDataStructuresNoDLL);
            ingChassisFx = new IngotHelpers.ingChassisFxType(IngotHelpers.ingChassisFxNoDLL);
            ingGetTempLog = new IngotHelpers.ingGetTempLogType(IngotHelpers.ingGetTempLogNoDLL);
            // ingGetNumSupportedChassis and ingGetSupportedChassisPID get no placeholder here, so
            // they stay null until LoadLibrary finds them. The null test before the
            // supported-chassis loop depends on that.
            ingResetTempLog = new IngotHelpers.ingResetTempLogType(IngotHelpers.ingResetTempLogNoDLL);

            // Starts empty rather than null so the property is a valid string before SetupLogger
            // assigns a path; LogString reads it only in file mode.
            LoggingFile = "";
        }

        /// <summary>
        /// Releases the module handle from LoadLibrary when the garbage collector finalizes the
        /// instance, so the timing is up to the collector. m_pDLL is still zero if nothing was
        /// loaded. After release, any delegate bound to an export points into unloaded code, so
        /// bound delegates must not be copied out and used beyond this object's lifetime.
        /// </summary>
        ~IngotInterface()
        {
            NativeMethods.FreeLibrary(m_pDLL);
        }

        // -----------------------------------------------------
        // Pre-Flight:  Load the C++ Native DLL and get the handle to it.
        // Return: NONE, or DLL_REGISTRY_NOT_FOUND, DLL_NOT_FOUND, DLL_REVISION or DLL_FUNCTION_NOT_FOUND on failure.
        public Error LoadLibrary(bool bLoadLocalDLLFirst = false)
        {
            // Read the path of the IngIO.DLL from the registry:
            string path = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Keysight\\RemotePxi\\USBPxi\\CurrentVersion",
                                                                    "IngotLibraryPath", "");
            // Registry.GetValue yields null when the key is absent, and the supplied empty default
            // when only the value is missing. Both cases stop here, before any load is attempted,
            // even when a local copy would have been found.
            if (string.IsNullOrEmpty(path))
                return Error.DLL_REGISTRY_NOT_FOUND;

            // Load the IngIO.DLL:
            if (bLoadLocalDLLFirst)
            {
                // A bare file name makes Windows search its standard DLL locations, starting with
                // the application's directory, instead of using the registered path.
                m_pDLL = NativeMethods.LoadLibrary(@"IngIO.dll");
            }
            // m_pDLL starts as IntPtr.Zero, so this branch runs when the local attempt was skipped
            // or failed. On a second LoadLibrary call the handle from the first call is still set,
            // so the registered path is not loaded again and the exports are simply rebound.
            if (m_pDLL.Equals(IntPtr.Zero))
            {
                m_pDLL = NativeMethods.LoadLibrary(path);
            }

            // Neither attempt produced a module, so no delegate is touched and the placeholders
            // stay in place.
            if (m_pDLL.Equals(IntPtr.Zero))
                return Error.DLL_NOT_FOUND;

            // Initialize the function pointers:
            bool bLoadOk = true;
            // bLoadOk records missing exports and bRevisionNotOk records a version mismatch. Both
            // are read only at the end, so every export is still looked up after a failure.
            bool bRevisionNotOk = false;

            // Each export is looked up by name. When one is missing, the flag is cleared but its
            // delegate keeps its constructor placeholder, so the object stays callable.
            // Marshal.GetDelegateForFunctionPointer relies on the delegate type matching the
            // native signature, and nothing here checks that.
            IntPtr pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetDLLVersion");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            {
                // The version delegate is bound first so it can be called at once, before the
                // remaining exports are resolved.
                ingGetDLLVersion = (IngotHelpers.ingGetDLLVersionType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetDLLVersionType));

                // The following segment of code verifies that the local interface to the DLL can work with the installed DLL
                uint DLLREVMAJOR, DLLREVMINOR, DLLBUILD, DLLSVNREV;
                // A non-zero return from the version call, or any part out of range, marks the
                // revision bad. For example, a DLL reporting 0.1.0 fails on BUILD (0 < 1), while
                // 0.1.4 passes all three tests.
                if ((ingGetDLLVersion(out DLLREVMAJOR, out DLLREVMINOR, out DLLBUILD, out DLLSVNREV) != 0) ||
                    (DLLREVMAJOR != (uint)MinimuDLLRevision.MAJOR) || (DLLREVMINOR != (uint)MinimuDLLRevision.MINOR) || (DLLBUILD < (uint)MinimuDLLRevision.BUILD))
                {
                    bRevisionNotOk = true;
                }
            }

            // These two exports have no placeholders. When either is missing its field stays null
            // and the supported-chassis list below is not filled.
            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetNumSupportedChassis");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetNumSupportedChassis = (IngotHelpers.ingGetNumSupportedChassisType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetNumSupportedChassisType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetSupportedChassisPID");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetSupportedChassisPID = (IngotHelpers.ingGetSupportedChassisPIDType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetSupportedChassisPIDType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSearchForAttachedChassis");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSearchForAttachedChassis = (IngotHelpers.ingSearchForAttachedChassisType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSearchForAttachedChassisType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetChassisUniqueID");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetChassisUniqueID = (IngotHelpers.ingGetChassisUniqueIDType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetChassisUniqueIDType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetChassisInfo");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetChassisInfo = (IngotHelpers.ingGetChassisInfoType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetChassisInfoType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetNumPXIModules");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetNumPXIModules = (IngotHelpers.ingGetNumPXIModulesType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetNumPXIModulesType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetPXIModuleInfo");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetPXIModuleInfo = (IngotHelpers.ingGetPXIModuleInfoType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetPXIModuleInfoType)); }


            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingWriteAddress");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingWriteAddress = (IngotHelpers.ingWriteAddressType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingWriteAddressType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingReadAddress");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingReadAddress = (IngotHelpers.ingReadAddressType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingReadAddressType)); }

            // The remaining blocks repeat the same pattern. Each touches only its own field, so
            // their order does not matter and need not follow the field declarations.
            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetHardwareFWRevision");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetHardwareFWRevision = (IngotHelpers.ingGetHardwareFWRevisionType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetHardwareFWRevisionType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetFileFWRevision");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetFileFWRevision = (IngotHelpers.ingGetFileFWRevisionType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetFileFWRevisionType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetADCValue");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetADCValue = (IngotHelpers.ingGetADCValueType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetADCValueType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetPowerSupplyStatus");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetPowerSupplyStatus = (IngotHelpers.ingGetPowerSupplyStatusType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetPowerSupplyStatusType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetExt10MHzRefInputState");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetExt10MHzRefInputState = (IngotHelpers.ingSetExt10MHzRefInputStateType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetExt10MHzRefInputStateType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetExt10MHzRefInputState");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetExt10MHzRefInputState = (IngotHelpers.ingGetExt10MHzRefInputStateType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetExt10MHzRefInputStateType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetExt10MHzRefOutputState");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetExt10MHzRefOutputState = (IngotHelpers.ingSetExt10MHzRefOutputStateType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetExt10MHzRefOutputStateType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetExt10MHzRefOutputState");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetExt10MHzRefOutputState = (IngotHelpers.ingGetExt10MHzRefOutputStateType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetExt10MHzRefOutputStateType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSet10MHzRefDAC");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSet10MHzRefDAC = (IngotHelpers.ingSet10MHzRefDACType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSet10MHzRefDACType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetExt100MHzRefOutputState");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetExt100MHzRefOutputState = (IngotHelpers.ingSetExt100MHzRefOutputStateType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetExt100MHzRefOutputStateType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetExt100MHzRefOutputState");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetExt100MHzRefOutputState = (IngotHelpers.ingGetExt100MHzRefOutputStateType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetExt100MHzRefOutputStateType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetChassisModelNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetChassisModelNumber = (IngotHelpers.ingGetChassisModelNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetChassisModelNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetChassisModelNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetChassisModelNumber = (IngotHelpers.ingSetChassisModelNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetChassisModelNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetChassisSerialNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetChassisSerialNumber = (IngotHelpers.ingGetChassisSerialNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetChassisSerialNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetChassisSerialNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetChassisSerialNumber = (IngotHelpers.ingSetChassisSerialNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetChassisSerialNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetInstrumentModelNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetInstrumentModelNumber = (IngotHelpers.ingGetInstrumentModelNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetInstrumentModelNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetInstrumentModelNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetInstrumentModelNumber = (IngotHelpers.ingSetInstrumentModelNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetInstrumentModelNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetInstrumentSerialNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetInstrumentSerialNumber = (IngotHelpers.ingGetInstrumentSerialNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetInstrumentSerialNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetInstrumentSerialNumber");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetInstrumentSerialNumber = (IngotHelpers.ingSetInstrumentSerialNumberType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetInstrumentSerialNumberType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetModuleIdentifier");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetModuleIdentifier = (IngotHelpers.ingGetModuleIdentifierType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetModuleIdentifierType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetModuleIdentifier");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetModuleIdentifier = (IngotHelpers.ingSetModuleIdentifierType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetModuleIdentifierType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetModuleAndSlotCount");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetModuleAndSlotCount = (IngotHelpers.ingGetModuleAndSlotCountType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetModuleAndSlotCountType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetModuleAndSlotCount");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetModuleAndSlotCount = (IngotHelpers.ingSetModuleAndSlotCountType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetModuleAndSlotCountType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSaveChassisIdentifiers");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSaveChassisIdentifiers = (IngotHelpers.ingSaveChassisIdentifiersType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSaveChassisIdentifiersType)); }

            // The firmware file-name exports are resolved here, separately from the update exports
            // further down; either group can be missing independently, and each missing one only
            // clears bLoadOk.
            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetFWFileNames");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetFWFileNames = (IngotHelpers.ingSetFWFileNamesType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetFWFileNamesType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetFWFileNames");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetFWFileNames = (IngotHelpers.ingGetFWFileNamesType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetFWFileNamesType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingReBootChassis");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingReBootChassis = (IngotHelpers.ingReBootChassisType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingReBootChassisType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingUpdateFW");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingUpdateFW = (IngotHelpers.ingUpdateFWType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingUpdateFWType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingForceUpdateFW");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingForceUpdateFW = (IngotHelpers.ingForceUpdateFWType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingForceUpdateFWType)); }
            
            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingFWUpToDate");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingFWUpToDate = (IngotHelpers.ingFWUpToDateType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingFWUpToDateType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingStoreLicenseData");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingStoreLicenseData = (IngotHelpers.ingStoreLicenseDataType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingStoreLicenseDataType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetLicenseData");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetLicenseData = (IngotHelpers.ingGetLicenseDataType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetLicenseDataType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetTrigger");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetTrigger = (IngotHelpers.ingSetTriggerType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetTriggerType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetTriggerSettings");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetTriggerSettings = (IngotHelpers.ingGetTriggerSettingsType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetTriggerSettingsType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetInternalTriggerStatus");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetInternalTriggerStatus = (IngotHelpers.ingGetInternalTriggerStatusType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetInternalTriggerStatusType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetFanSpeed");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetFanSpeed = (IngotHelpers.ingSetFanSpeedType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetFanSpeedType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetFanSpeed");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetFanSpeed = (IngotHelpers.ingGetFanSpeedType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetFanSpeedType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetFanCount");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetFanCount = (IngotHelpers.ingGetFanCountType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetFanCountType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetFanPositionRegister");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetFanPositionRegister = (IngotHelpers.ingSetFanPositionRegisterType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetFanPositionRegisterType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetFanPositionRegister");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetFanPositionRegister = (IngotHelpers.ingGetFanPositionRegisterType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetFanPositionRegisterType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetFanSpeedSettings");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetFanSpeedSettings = (IngotHelpers.ingGetFanSpeedSettingsType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetFanSpeedSettingsType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGet10MHzReferenceStatus");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGet10MHzReferenceStatus = (IngotHelpers.ingGet10MHzReferenceStatusType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGet10MHzReferenceStatusType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetHardwareStatus");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetHardwareStatus = (IngotHelpers.ingGetHardwareStatusType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetHardwareStatusType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingSetChassisIdentify");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingSetChassisIdentify = (IngotHelpers.ingSetChassisIdentifyType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingSetChassisIdentifyType)); }

            // GetChassisInfo calls this export to recover from DATA_STRUCTURE_NOT_INITIALIZED. If
            // it is missing, that retry runs the placeholder instead.
            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingInitializeDataStructures");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingInitializeDataStructures = (IngotHelpers.ingInitializeDataStructuresType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingInitializeDataStructuresType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingChassisFx");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingChassisFx = (IngotHelpers.ingChassisFxType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingChassisFxType)); }

            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingGetTempLog");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingGetTempLog = (IngotHelpers.ingGetTempLogType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingGetTempLogType)); }

            // Last lookup; from here on every delegate is either bound to the module or still
            // holds its constructor placeholder, except the two supported-chassis delegates, which
            // may be null.
            pFunction = NativeMethods.GetProcAddress(m_pDLL, "ingResetTempLog");
            if (pFunction.Equals(IntPtr.Zero))
            {
                bLoadOk = false;
            }
            else
            { ingResetTempLog = (IngotHelpers.ingResetTempLogType)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(IngotHelpers.ingResetTempLogType)); }

            // Create the list of supported chassis:
            if ((s_supported_chassis.Count == 0) && (ingGetNumSupportedChassis != null) && (ingGetSupportedChassisPID != null))
            {
                // The static list is filled only once per process: the Count test skips it when an
                // earlier instance already populated it. It runs even when other exports were
                // missing or the revision was rejected.
                UInt32 NumSupportedChassis = 0;
                ingGetNumSupportedChassis(out NumSupportedChassis);

                for (UInt32 ii = 0; ii < NumSupportedChassis; ii++)
                {
                    UInt32 PID = 0;
                    // PIDs are requested by zero-based index, so for a reported count of 3 the
                    // indices 0, 1 and 2 are queried in that order.
                    ingGetSupportedChassisPID(ii, out PID);
                    // Each entry pairs the fixed value 0x2A8D with the reported PID. List order
                    // follows the index, which matters because CheckChassisConfiguration treats
                    // index 1 specially.
                    s_supported_chassis.Add(new ChassisIdentification(0x2A8D, PID));
                }
            }

            // A revision mismatch is reported ahead of missing exports, so a caller seeing
            // DLL_REVISION may also have unbound functions. NONE means the module loaded, every
            // export was found and the version matched.
            if (bRevisionNotOk)
                return Error.DLL_REVISION;

            if (bLoadOk == true)
                return Error.NONE;

            return Error.DLL_FUNCTION_NOT_FOUND;
        }

        // Returns the DLL revision required by this interface.
        public void ingGetMinimumDLLVersion(out uint Major, out uint Minor, out uint Rev)
        {
            // Reports the same constants LoadLibrary enforces (0, 1 and 1). Major and Minor are
            // exact-match requirements and only Rev is a minimum.
            Major   = (uint)MinimuDLLRevision.MAJOR;
            Minor   = (uint)MinimuDLLRevision.MINOR;
            Rev     = (uint)MinimuDLLRevision.BUILD;
        }

        /// <summary>
        /// Takes a raw int so native return values can be passed without a cast. Any value not
        /// listed, including Error.NONE and unknown codes, yields "No error.".
        /// </summary>
        public static String ErrorToString(int error)
        {
            String s = "No error.";

            switch (error)
            {
                case (int)Error.CHASSIS_NOT_FOUND:
                    s = "Chassis not found.";
                    break;
                case (int)Error.WRITE_FAILURE:
                    s = "Write failure.";
                    break;
                case (int)Error.READ_FAILURE:
                    s = "Read failure.";
                    break;
                case (int)Error.BAD_DATA:
                    s = "Bad data.";
                    break;
                case (int)Error.BAD_ADDRESS:
                    s = "Bad address.";
                    break;
                case (int)Error.PXI_MODULE_NOT_FOUND:
                    s = "PXI module not found.";
                    break;
                case (int)Error.BAD_ADC:
                    s = "Bad ADC.";
                    break;
                case (int)Error.STRING_LENGTH:
                    s = "String length.";
                    break;
                case (int)Error.USB_PROGRAMMING:
                    s = "USB programming.";
                    break;
                case (int)Error.FLASH_WRITE:
                    s = "FLASH write.";
                    break;
                case (int)Error.FLASH_READ:
                    s = "FLASH read.";
                    break;
                case (int)Error.DATA_NOT_FOUND:
                    s = "Data not found.";
                    break;
                case (int)Error.FW_PROGRAMMING:
                    s = "FW programming.";
                    break;
                case (int)Error.TRIG_NOT_FOUND:
                    s = "Trigger not found.";
                    break;
                case (int)Error.FW_FILE_NOT_FOUND:
                    s = "Firmware file not found.";
                    break;
                case (int)Error.FW_NOT_UP_TO_DATE:
                    s = "Firmware is not up to date.";
                    break;
                case (int)Error.DATA_STRUCTURE_NOT_INITIALIZED:
                    s = "Flash data structures have not been initialized.";
                    break;
                case (int)Error.FPGA_NOT_RUNNING:
                    s = "FPGA code in backup mode.  Update FPGA FW.";
                    break;
                case (int)Error.CHASSIS_CONFIGURATION:
                    s = "Chassis configuration.";
                    break;
                case (int)Error.DATA_BUFFER_TOO_SMALL:
                    s = "Data buffer too small.";
                    break;
                case (int)Error.DLL_FUNCTION_NOT_FOUND:
                    s = "DLL missing functionality.";
                    break;
                case (int)Error.DLL_REVISION:
                    s = "DLL Revision not compatible with Interface.";
                    break;
                case (int)Error.DLL_NOT_FOUND:
                    s = "IngIO.dll not found.";
                    break;
                case (int)Error.DLL_REGISTRY_NOT_FOUND:
                    s = "IngIO.dll registry not found.";
                    break;
            }

            return s;
        }

        // *Required* API export functions
        public IngotHelpers.ingGetDLLVersionType ingGetDLLVersion;
        /// <summary>
        /// Unlike the other fields, these two start null because the constructor gives them no
        /// placeholder. Invoking either before a LoadLibrary that found them throws
        /// NullReferenceException.
        /// </summary>
        public IngotHelpers.ingGetNumSupportedChassisType ingGetNumSupportedChassis;
        public IngotHelpers.ingGetSupportedChassisPIDType ingGetSupportedChassisPID;
        public IngotHelpers.ingSearchForAttachedChassisType ingSearchForAttachedChassis;
        public IngotHelpers.ingGetChassisUniqueIDType ingGetChassisUniqueID;
        public IngotHelpers.ingGetChassisInfoType ingGetChassisInfo;
        public IngotHelpers.ingGetNumPXIModulesType ingGetNumPXIModules;
        public IngotHelpers.ingGetPXIModuleInfoType ingGetPXIModuleInfo;
        /// <summary>
        /// Every delegate field is public and assignable, so code can call the native functions
        /// directly. Such calls skip the instance lock that the wrapper methods hold around their
        /// native calls.
        /// </summary>
        public IngotHelpers.ingWriteAddressType ingWriteAddress;
        public IngotHelpers.ingReadAddressType ingReadAddress;
        public IngotHelpers.ingGetHardwareFWRevisionType ingGetHardwareFWRevision;
        public IngotHelpers.ingGetFileFWRevisionType ingGetFileFWRevision;
        public IngotHelpers.ingGetADCValueType ingGetADCValue;
        public IngotHelpers.ingGetPowerSupplyStatusType ingGetPowerSupplyStatus;
        public IngotHelpers.ingSetExt10MHzRefInputStateType ingSetExt10MHzRefInputState;
        public IngotHelpers.ingGetExt10MHzRefInputStateType ingGetExt10MHzRefInputState;
        public IngotHelpers.ingSetExt10MHzRefOutputStateType ingSetExt10MHzRefOutputState;
        public IngotHelpers.ingGetExt10MHzRefOutputStateType ingGetExt10MHzRefOutputState;
        public IngotHelpers.ingSet10MHzRefDACType ingSet10MHzRefDAC;
        public IngotHelpers.ingSetExt100MHzRefOutputStateType ingSetExt100MHzRefOutputState;
        public IngotHelpers.ingGetExt100MHzRefOutputStateType ingGetExt100MHzRefOutputState;
        public IngotHelpers.ingGetChassisModelNumberType ingGetChassisModelNumber;
        public IngotHelpers.ingSetChassisModelNumberType ingSetChassisModelNumber;
        public IngotHelpers.ingGetChassisSerialNumberType ingGetChassisSerialNumber;
        public IngotHelpers.ingSetChassisSerialNumberType ingSetChassisSerialNumber;
        public IngotHelpers.ingGetInstrumentModelNumberType ingGetInstrumentModelNumber;
        public IngotHelpers.ingSetInstrumentModelNumberType ingSetInstrumentModelNumber;
        public IngotHelpers.ingGetInstrumentSerialNumberType ingGetInstrumentSerialNumber;
        public IngotHelpers.ingSetInstrumentSerialNumberType ingSetInstrumentSerialNumber;
        public IngotHelpers.ingGetModuleIdentifierType ingGetModuleIdentifier;
        public IngotHelpers.ingSetModuleIdentifierType ingSetModuleIdentifier;
        public IngotHelpers.ingGetModuleAndSlotCountType ingGetModuleAndSlotCount;
        public IngotHelpers.ingSetModuleAndSlotCountType ingSetModuleAndSlotCount;
        public IngotHelpers.ingSaveChassisIdentifiersType ingSaveChassisIdentifiers;
        public IngotHelpers.ingSetFWFileNamesType ingSetFWFileNames;
        public IngotHelpers.ingGetFWFileNamesType ingGetFWFileNames;
        public IngotHelpers.ingReBootChassisType ingReBootChassis;
        public IngotHelpers.ingUpdateFWType ingUpdateFW;
        public IngotHelpers.ingForceUpdateFWType ingForceUpdateFW;
        public IngotHelpers.ingFWUpToDateType ingFWUpToDate;
        public IngotHelpers.ingStoreLicenseDataType ingStoreLicenseData;
        public IngotHelpers.ingGetLicenseDataType ingGetLicenseData;
        public IngotHelpers.ingSetTriggerType ingSetTrigger;
        public IngotHelpers.ingGetTriggerSettingsType ingGetTriggerSettings;
        public IngotHelpers.ingGetInternalTriggerStatusType ingGetInternalTriggerStatus;
        public IngotHelpers.ingSetFanSpeedType ingSetFanSpeed;
        public IngotHelpers.ingGetFanSpeedType ingGetFanSpeed;
        public IngotHelpers.ingGetFanSpeedSettingsType ingGetFanSpeedSettings;
        public IngotHelpers.ingGetFanCountType ingGetFanCount;
        public IngotHelpers.ingSetFanPositionRegisterType ingSetFanPositionRegister;
        public IngotHelpers.ingGetFanPositionRegisterType ingGetFanPositionRegister;
        public IngotHelpers.ingGet10MHzReferenceStatusType ingGet10MHzReferenceStatus;
        public IngotHelpers.ingGetHardwareStatusType ingGetHardwareStatus;
        public IngotHelpers.ingSetChassisIdentifyType ingSetChassisIdentify;
        public IngotHelpers.ingInitializeDataStructuresType ingInitializeDataStructures;
        public IngotHelpers.ingChassisFxType ingChassisFx;
        public IngotHelpers.ingGetTempLogType ingGetTempLog;
        public IngotHelpers.ingResetTempLogType ingResetTempLog;

        // Members:
        IntPtr m_pDLL = new IntPtr();
        // Logging:
        public int PID { get; private set; }
        /// <summary>
        /// Path of the per-process log file; empty until SetupLogger runs outside console mode.
        /// </summary>
        public string LoggingFile { get; private set; }
        /// <summary>
        /// Console mode is stored as PID 0 and logging off as PID -1. Setting this to false after
        /// SetupLogger overwrites the process id with -1 and silences file logging as well.
        /// </summary>
        public bool EnableConsoleLogging {
            set { PID = value ? 0 : -1; }
            get { return PID == 0; }
        }
        /// <summary>
        /// True in console mode (PID 0) and in file mode (any process id); only -1 means off.
        /// </summary>
        public bool IsLoggingActive { get { return PID != -1; } }
        /// <summary>
        /// Switches logging from off to file mode. With console logging enabled it returns without
        /// change; otherwise PID becomes the process id and the file name embeds it, so process
        /// 4312 logs to C:\TEMP\IODLLLIB4312LOG.TXT. The directory is not created here and must
        /// exist before the first file-mode LogString.
        /// </summary>
        public void SetupLogger()
        {
            if (EnableConsoleLogging)
                   return;

            // Generate the filename with the PID of this process:
            PID = Process.GetCurrentProcess().Id;
            LoggingFile = String.Format(@"C:\TEMP\IODLLLIB" + PID + "LOG.TXT");
        }
        /// <summary>
        /// Writes one timestamped line, to the console when PID is 0 and to LoggingFile for any
        /// other value except -1.
        /// </summary>
        public void LogString(string s)
        {
            if (PID == -1)
                return;

            // Locking on the instance serializes writers so lines from different threads do not
            // interleave. It is the same lock the chassis methods take, so logging waits behind a
            // running native call; the lock is re-entrant, so logging from inside Search's locked
            // region does not deadlock.
            lock (this)
            {
                // Prepend the current time:
                string s_log = String.Format("{0} {1}", DateTime.Now.ToString("yyyy/MM/dd H:mm:ss.ffff"), s);

                if (PID != 0)
                {
                    // The file is opened in append mode (created if absent) and closed after each
                    // line, so nothing stays buffered if the process ends; the cost is one open
                    // per message.
                    using (StreamWriter sw = File.AppendText(LoggingFile))
                    {
                        sw.WriteLine(s_log);
                    }
                }
                else
                {
                    Console.WriteLine(s_log);
                }
            }
        }

        // Library methods:
        private UInt32 numberOfChassis = 0; // Set to 0 for the first call to .search()
        /// <summary>
        /// Ids from the last Search, in the order the library enumerated them; read and written
        /// only under the instance lock.
        /// </summary>
        private List<string> m_chassis_slist = new List<string>();
        /// <summary>
        /// Count reported by the native search through its out parameter; reset to 0 at the start
        /// of each Search.
        /// </summary>
        public UInt32 NumberOfChassis { get { return numberOfChassis; } }

        /// <summary>
        /// Hands out a copy rather than the list itself. The caller's list is cleared and then
        /// filled under the lock, giving a snapshot that later searches do not change. A null
        /// argument throws at Clear.
        /// </summary>
        public void GetChassisList(List<string> l)
        {
            lock (this)
            {
                l.Clear();
                foreach (string s in m_chassis_slist)
                {
                    l.Add(s);
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the ids from the last Search; false for every id
        /// before the first Search.
        /// </summary>
        public bool DoesChassisExist(string chassis_id)
        {
            lock (this)
            {
                return m_chassis_slist.Contains(chassis_id);
            }
        }

        // Chassis
        public void Search()
        {
            // Logged outside the lock, so this line marks when the thread starts waiting and the
            // closing line marks when the whole search has finished.
            LogString(String.Format("ingIOLib.Search() called on thread {0}", Thread.CurrentThread.ManagedThreadId));

            lock (this)
            {
                // One buffer of UNIQUE_ID capacity serves every chassis; each
                // ingGetChassisUniqueID call overwrites it before it is read.
                StringBuilder us_chassis_id = new StringBuilder(@"", (int)StringSize.UNIQUE_ID);

                // Cleared before the native search so ids from an earlier search do not remain.
                // With zero chassis found the loop does not run and the list stays empty.
                numberOfChassis = 0;
                m_chassis_slist.Clear();
                ingSearchForAttachedChassis.Invoke(out numberOfChassis);
                for (uint ii = 0; ii < NumberOfChassis; ii++)
                {
                    // Ids are fetched by zero-based index, so a count of 3 queries 0, 1 and 2.
                    ingGetChassisUniqueID.Invoke(ii, us_chassis_id);
                    m_chassis_slist.Add(us_chassis_id.ToString());

                    // Store additional information like Model and Serial number:
                    String vendor, model, serial;
                    int vid, pid;
                    // Used here for the log line, but the call also runs
                    // ingInitializeDataStructures on a chassis that reports uninitialized data, so
                    // Search can change device state even with logging off. Its nested lock(this)
                    // re-enters the lock this thread already holds.
                    GetChassisInfo(us_chassis_id.ToString(), out vendor, out model, out serial, out vid, out pid);

                    // The check avoids building the message when logging is off. VID and PID print
                    // as four uppercase hex digits, e.g. 10 becomes 000A.
                    if (IsLoggingActive)
                        LogString(String.Format("Found chassis: Id={0} Model={1} Serial={2} VID=0x{3} PID=0x{4}",
                            us_chassis_id.ToString(), model, serial, vid.ToString("X4"), pid.ToString("X4")));
                }
            }

            LogString(String.Format("ingIOLib.Search() completed on thread {0}", Thread.CurrentThread.ManagedThreadId));
        }

        /// <summary>
        /// Returns false only for CHASSIS_NOT_FOUND. Every other result, including other failures,
        /// is mapped to NONE, so true does not guarantee the strings were filled. The out values
        /// are always assigned from the buffers, which start empty.
        /// </summary>
        public bool GetChassisInfo(string chassis_id, out string vendor, out string model, out string serial, out Int32 vid, out Int32 pid)
        {
            // The caller's id seeds its buffer, and each output buffer gets the capacity
            // StringSize gives for that field.
            StringBuilder us_chassis_id = new StringBuilder(chassis_id, (int)StringSize.UNIQUE_ID);
            StringBuilder us_serial = new StringBuilder(@"", (int)StringSize.SERIAL_NUMBER);
            StringBuilder us_vendor = new StringBuilder(@"", (int)StringSize.VENDOR_NAME);
            StringBuilder us_model = new StringBuilder(@"", (int)StringSize.MODEL_NUMBER);
            UInt32 u_vid = 0, u_pid = 0;

            Int32 error;

            lock (this)
            {
                error = ingGetChassisInfo(us_chassis_id, us_serial, us_vendor, us_model, out u_vid, out u_pid);
                // A single retry: ingInitializeDataStructures runs on this chassis, its own result
                // is not examined, and the second read's code stands. For example, -17 on the
                // first read, then 0 on the second, gives true.
                if (error == (int)Error.DATA_STRUCTURE_NOT_INITIALIZED)
                {
                    // Try to initialize the structure
                    ingInitializeDataStructures(us_chassis_id);
                    error = ingGetChassisInfo(us_chassis_id, us_serial, us_vendor, us_model, out u_vid, out u_pid);
                }
            }

            // Worked cases: READ_FAILURE (-3) becomes 0 and the method returns true;
            // CHASSIS_NOT_FOUND (-1) is kept and the method returns false.
            if (error != ((int)Error.CHASSIS_NOT_FOUND))
                error = ((int)Error.NONE);

            vendor = us_vendor.ToString();
            model = us_model.ToString();
            serial = us_serial.ToString();
            // The uint values are cast in the default unchecked context, so anything above
            // Int32.MaxValue would come out negative.
            vid = (int)u_vid;
            pid = (int)u_pid;

            return (error == (int)IngotInterface.Error.NONE);
        }

        /// <summary>
        /// Callers pass a zero-based slot_index, which becomes the one-based slot the native call
        /// takes: slot_index 0 queries slot 1. DATA_NOT_FOUND counts as success, returning true
        /// with the buffers' contents.
        /// </summary>
        public bool GetModuleInfo(string chassis_id, int slot_index, out string model, out string manufacturing_number, out string board_serial_number, out Int32 pid)
        {
            // One fixed 32-character capacity for all three strings, equal to MODEL_NUMBER and
            // SERIAL_NUMBER in StringSize.
            const int USTRINGSIZE = 32;

            StringBuilder us_chassis_id = new StringBuilder(chassis_id, (int)StringSize.UNIQUE_ID);
            StringBuilder us_model = new StringBuilder(@"", USTRINGSIZE);
            StringBuilder us_manumber = new StringBuilder(@"", USTRINGSIZE);
            StringBuilder us_boardsernum = new StringBuilder(@"", USTRINGSIZE);

            // PID has to be read as a 16-bit number from the EEPROM.
            UInt16 pid16 = 0;

            Int32 error;

            lock (this)
            {
                // The conversion is unchecked, so a negative slot_index wraps: -1 becomes
                // 4294967295, plus 1 gives slot 0.
                error = ingGetModuleIdentifier(us_chassis_id, (uint)slot_index + 1, us_model, us_manumber, us_boardsernum, out pid16);
                if (error == ((int)Error.DATA_NOT_FOUND))
                    error = ((int)Error.NONE);
            }

            model = us_model.ToString();
            manufacturing_number = us_manumber.ToString();
            board_serial_number = us_boardsernum.ToString();
            // The 16-bit value widens to int without loss, so pid is always in 0 to 65535.
            pid = pid16;

            // Any code other than 0 or DATA_NOT_FOUND gives false, which is stricter than
            // GetChassisInfo's handling.
            return (error == 0);
        }

        /// <summary>
        /// Prefixes "0x" to at least four uppercase hex digits: 42 gives "0x002A". Larger values
        /// get more digits, and negatives print as eight two's-complement digits, so -1 gives
        /// "0xFFFFFFFF".
        /// </summary>
        public static String VIDToString(Int32 x)
        {
            return "0x" + x.ToString("X4");
        }

        /// <summary>
        /// Same formatting as VIDToString.
        /// </summary>
        public static String PIDtoString(Int32 x)
        {
            return VIDToString(x);
        }

        /// <summary>
        /// Static, so it reads the process-wide list that LoadLibrary fills; before that list is
        /// filled, both outputs stay false. A null path throws on the first comparison.
        /// </summary>
        public static void CheckChassisConfiguration(string device_path_substring, out Boolean IsValid, out Boolean IsInitialized)
        {
            IsValid = false;
            IsInitialized = false;

            for (int ii = 0; ii < s_supported_chassis.Count; ii++)
            {
                // Both the entry's VID and PID must occur in the path at a position greater than
                // 0, so a match at the very start of the string does not count.
                if ((device_path_substring.IndexOf(s_supported_chassis[ii].VID) > 0) && (device_path_substring.IndexOf(s_supported_chassis[ii].PID) > 0))
                {
                    IsValid = true;
                    // The entry at index 1, the second PID the library reported, counts as valid
                    // but not initialized. A match at any other index reports both outputs true.
                    if (ii != 1)
                    {
                        IsInitialized = true;
                    }
                    // The first matching entry decides the result; later entries are not examined.
                    break;
                }
            }
        }
    }
}
