/*
 * Declares stdcall function-pointer delegate types for a native chassis I/O library, each paired
 * with a static fallback method whose parameter list matches it exactly. Because the signatures
 * match, a fallback can be wrapped in a delegate of its paired type, so a caller can hold one
 * delegate per entry point whether it targets a native export or the fallback. Every fallback does
 * no I/O: it gives each out parameter a fixed default, leaves StringBuilder and byte array
 * arguments untouched, and returns -1000. The class holds no fields or state, so its members can
 * be called in any order.
 */
using System;
using System.Text;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace ingIOLib
{
    /// <summary>
    /// Stateless container for delegate and fallback pairs; the fallbacks are static, so no
    /// instance is ever needed to bind them.
    /// </summary>
    public class IngotHelpers
    {
        //////////////////////////////////////////////////////////////////
        /// OLD CALLS ///
        ////////////////

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetDLLVersionType(out UInt32 Major, out UInt32 Minor, out UInt32 Build, out UInt32 Rev);
        public static int ingGetDLLVersionNoDLL(out UInt32 Major, out UInt32 Minor, out UInt32 Build, out UInt32 Rev)
        {
            // C# requires every out parameter to be assigned before return, so each fallback
            // zeroes its outputs even though the status already reports failure.
            Major = 0;
            Minor = 0;
            Build = 0;
            Rev = 0;
            // -1000 is the single status code shared by all fallbacks, so a caller can test one
            // value to tell "no library bound" apart from any code the native side returns.
            return (-1000); // No DLL
        }

        /// <summary>
        /// StdCall must match the convention of the native export; a mismatch unbalances the stack
        /// on 32-bit x86 when the pointer is invoked.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetNumSupportedChassisType(out UInt32 numChassis);
        /// <summary>
        /// Fallback count is 0, so a loop from 0 to numChassis runs no iterations when nothing is
        /// bound.
        /// </summary>
        public static int ingGetNumSupportedChassisNoDLL(out UInt32 numChassis)
        {
            numChassis = 0;
            return (-1000); // No DLL
        }

        /// <summary>
        /// The index selects one entry from the list whose size ingGetNumSupportedChassisType
        /// reports.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetSupportedChassisPIDType(UInt32 index, out UInt32 PID);
        /// <summary>
        /// PID comes back as 0 for any index, including indexes past the reported count.
        /// </summary>
        public static int ingGetSupportedChassisPIDNoDLL(UInt32 index, out UInt32 PID)
        {
            PID = 0;
            return (-1000); // No DLL
        }

        /// <summary>
        /// Reports through numChassis how many chassis a search found; the per-chassis calls that
        /// follow take an index or unique ID from that search.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSearchForAttachedChassisType(out UInt32 numChassis);
        /// <summary>
        /// Count 0 means callers iterating attached chassis do nothing with the fallback bound.
        /// </summary>
        public static int ingSearchForAttachedChassisNoDLL(out UInt32 numChassis)
        {
            numChassis = 0;
            return (-1000); // No DLL
        }

        /// <summary>
        /// The StringBuilder is marshalled as a writable character buffer, so the caller must give
        /// it enough Capacity before the call for the native side to fill it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetChassisUniqueIDType(UInt32 chassisIndex, StringBuilder ChassisUnqieID);
        /// <summary>
        /// No out parameter exists here, so the fallback only returns the status; the caller's
        /// StringBuilder keeps whatever text it held before.
        /// </summary>
        public static int ingGetChassisUniqueIDNoDLL(UInt32 chassisIndex, StringBuilder ChassisUnqieID)
        {
            return (-1000); // No DLL
        }

        /// <summary>
        /// CharSet.Ansi marshals each StringBuilder as a narrow 8-bit buffer; the four text outputs
        /// each need their own pre-sized buffer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate int ingGetChassisInfoType(StringBuilder ChassisID, StringBuilder SerialNumber, StringBuilder Vendor, StringBuilder Model, out UInt32 Vid, out UInt32 Pid);
        /// <summary>
        /// Only the two numeric outputs are set to 0; the four text buffers are returned exactly as
        /// passed in.
        /// </summary>
        public static int ingGetChassisInfoNoDLL(StringBuilder ChassisID, StringBuilder SerialNumber, StringBuilder Vendor, StringBuilder Model, out UInt32 Vid, out UInt32 Pid)
        {
            Vid = 0;
            Pid = 0;
            return (-1000); // No DLL
        }
        
        /// <summary>
        /// Most calls below take the chassis unique ID as a StringBuilder rather than a string, so
        /// the same buffer filled by ingGetChassisUniqueIDType can be passed straight back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetNumPXIModulesType(StringBuilder chassisUniqueID, out UInt32 NumPXIModules);
        /// <summary>
        /// Module count 0 means any later per-module index loop is empty.
        /// </summary>
        public static int ingGetNumPXIModulesNoDLL(StringBuilder chassisUniqueID, out UInt32 NumPXIModules)
        {
            NumPXIModules = 0;
            return (-1000); // No DLL
        }

        /// <summary>
        /// Ansi marshalling applies to all five text buffers; Vid, Pid and slot are the numeric
        /// outputs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate int ingGetPXIModuleInfoType(StringBuilder chassisUniqueID, UInt32 PXIIndex, StringBuilder Vendor, StringBuilder Model,
                                                    StringBuilder ChassisSN, StringBuilder DevicePath, out UInt32 Vid, out UInt32 Pid, StringBuilder USBConnectionType, out UInt32 slot);
        /// <summary>
        /// Fallback for ingGetPXIModuleInfoType; text buffers are left unchanged.
        /// </summary>
        public static int ingGetPXIModuleInfoNoDLL(StringBuilder chassisUniqueID, UInt32 PXIIndex, StringBuilder Vendor, StringBuilder Model,
                                                    StringBuilder ChassisSN, StringBuilder DevicePath, out UInt32 Vid, out UInt32 Pid, StringBuilder USBConnectionType, out UInt32 slot)
        {
            Vid = 0;
            Pid = 0;
            // slot gets 99999 rather than 0, so the fallback's slot value differs from every other
            // numeric output here, which are all zero.
            slot = 99999;
            return (-1000); // No DLL	 
        }

        /// <summary>
        /// Write takes address and data by value; the only result is the status code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingWriteAddressType(StringBuilder chassisUniqueID, UInt32 address, UInt32 data);
        /// <summary>
        /// Nothing is written; the -1000 return is the only sign the write did not happen.
        /// </summary>
        public static int ingWriteAddressNoDLL(StringBuilder chassisUniqueID, UInt32 address, UInt32 data)
        {
            return (-1000); // No DLL
        }

        /// <summary>
        /// Read returns its value through data, with status in the return value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingReadAddressType(StringBuilder chassisUniqueID, UInt32 address, out UInt32 data);
        /// <summary>
        /// data is 0 with the fallback, so a caller that ignores the status reads 0 from every
        /// address.
        /// </summary>
        public static int ingReadAddressNoDLL(StringBuilder chassisUniqueID, UInt32 address, out UInt32 data)
        {
            data = 0;
            return (-1000); // No DLL
        }

        /// <summary>
        /// FWFileType is a caller-chosen selector passed through unchanged; revision is a
        /// caller-sized buffer for the text result.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetHardwareFWRevisionType(StringBuilder chassisUniuqeID, UInt32 FWFileType, StringBuilder revision);
        /// <summary>
        /// revision is left untouched, so it holds any text the caller put there.
        /// </summary>
        public static int ingGetHardwareFWRevisionNoDLL(StringBuilder chassisUniuqeID, UInt32 FWFileType, StringBuilder revision)
        {
            return (-1000); // No DLL
        }

        /// <summary>
        /// Same shape as ingGetHardwareFWRevisionType, which allows both revision strings to be
        /// fetched into matching buffers and compared.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetFileFWRevisionType(StringBuilder chassisUniuqeID, UInt32 FWFileType, StringBuilder revision);
        /// <summary>
        /// Fallback returns only the status; revision is not written.
        /// </summary>
        public static int ingGetFileFWRevisionNoDLL(StringBuilder chassisUniuqeID, UInt32 FWFileType, StringBuilder revision)
        {
            return (-1000); // No DLL
        }


        /// <summary>
        /// Selects a reading by slot and ADC index and returns it as a double.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetADCValueType(StringBuilder chassisUniqueID, UInt32 PXISlot, UInt32 ADCIndex, out double Value);
        /// <summary>
        /// Value is 0 for every slot and index with the fallback bound.
        /// </summary>
        public static int ingGetADCValueNoDLL(StringBuilder chassisUniqueID, UInt32 PXISlot, UInt32 ADCIndex, out double Value)
        {
            Value = 0;
            return (-1000); // No DLL
        }

        /// <summary>
        /// Status is returned as a raw unsigned integer for the given slot.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetPowerSupplyStatusType(StringBuilder chassisUniqueID, UInt32 PXISlot, out UInt32 Status);
        /// <summary>
        /// Status 0 is produced for all slots regardless of input.
        /// </summary>
        public static int ingGetPowerSupplyStatusNoDLL(StringBuilder chassisUniqueID, UInt32 PXISlot, out UInt32 Status)
        {
            Status = 0;
            return (-1000); // No DLL
        }

        /// <summary>
        /// Setter with a Boolean by value; pairs with ingGetExt10MHzRefInputStateType for
        /// read-back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetExt10MHzRefInputStateType(StringBuilder chassisUniqueID, Boolean RefEnable);
        /// <summary>
        /// The requested state is discarded and nothing changes.
        /// </summary>
        public static int ingSetExt10MHzRefInputStateNoDLL(StringBuilder chassisUniqueID, Boolean RefEnable)
        {
            return (-1000); // No DLL
        }

        /// <summary>
        /// Boolean out parameter; marshalling converts the native value to a managed bool.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetExt10MHzRefInputStateType(StringBuilder chassisUniqueID, out Boolean RefEnable);
        /// <summary>
        /// RefEnable reads as false, so a set followed by a get through fallbacks never round-trips
        /// a true value.
        /// </summary>
        public static int ingGetExt10MHzRefInputStateNoDLL(StringBuilder chassisUniqueID, out Boolean RefEnable)
        {
            RefEnable = false;
            return (-1000); // No DLL
        }

        /// <summary>
        /// Output-side counterpart of the input setter above, same parameter shape.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetExt10MHzRefOutputStateType(StringBuilder chassisUniqueID, Boolean RefEnable);
        /// <summary>
        /// Fallback ignores RefEnable and returns -1000.
        /// </summary>
        public static int ingSetExt10MHzRefOutputStateNoDLL(StringBuilder chassisUniqueID, Boolean RefEnable)
        {
            return (-1000); // No DLL
        }

        /// <summary>
        /// Getter for the output state, paired with ingGetExt10MHzRefOuputStateNoDLL below.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetExt10MHzRefOutputStateType(StringBuilder chassisUniqueID, out Boolean RefEnable);
        /// <summary>
        /// Fallback for ingGetExt10MHzRefOutputStateType; its signature matches even though its
        /// name differs slightly from the delegate's.
        /// </summary>
        public static int ingGetExt10MHzRefOuputStateNoDLL(StringBuilder chassisUniqueID, out Boolean RefEnable)
        {
            RefEnable = false;
            return (-1000); // No DLL
        }

        /// <summary>
        /// Takes a DAC value and a flag passed as SaveSetting; both are passed by value and only
        /// the status is returned.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSet10MHzRefDACType(StringBuilder chassisUniqueID, UInt32 DAC, Boolean SaveSetting);
        /// <summary>
        /// Neither the DAC value nor SaveSetting has any effect here.
        /// </summary>
        public static int ingSet10MHzRefDACNoDLL(StringBuilder chassisUniqueID, UInt32 DAC, Boolean SaveSetting)
        {
            return (-1000); // No DLL
        }

        /// <summary>
        /// Setter for the 100MHz output state, same shape as the 10MHz setters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetExt100MHzRefOutputStateType(StringBuilder chassisUniqueID, Boolean RefEnable);
        /// <summary>
        /// Returns -1000 without acting on RefEnable.
        /// </summary>
        public static int ingSetExt100MHzRefOutputStateNoDLL(StringBuilder chassisUniqueID, Boolean RefEnable)
        {
            return (-1000); // No DLL
        }

        /// <summary>
        /// Read-back for the 100MHz output state through a Boolean out parameter.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetExt100MHzRefOutputStateType(StringBuilder chassisUniqueID, out Boolean RefEnable);
        /// <summary>
        /// Reports false, matching the other reference-state fallbacks.
        /// </summary>
        public static int ingGetExt100MHzRefOuputStateNoDLL(StringBuilder chassisUniqueID, out Boolean RefEnable)
        {
            RefEnable = false;
            return (-1000); // No DLL
        }


        //////////////////////////////////////////////////////////////////
        /// NEW CALLS ///
        /////////////////

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetChassisModelNumberType(StringBuilder chassisUniqueID, StringBuilder ModelNumber);
        /// <summary>
        /// Fallback for the model-number getter; ModelNumber is a caller-sized buffer left
        /// unchanged.
        /// </summary>
        public static int ingGetChassisModelNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder ModelNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetChassisModelNumberType(StringBuilder chassisUniqueID, StringBuilder ModelNumber);
        /// <summary>
        /// Setter fallback; the text in ModelNumber is read by nothing here.
        /// </summary>
        public static int ingSetChassisModelNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder ModelNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetChassisSerialNumberType(StringBuilder chassisUniqueID, StringBuilder SerialNumber);
        /// <summary>
        /// SerialNumber buffer is left as passed in; only -1000 comes back.
        /// </summary>
        public static int ingGetChassisSerialNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder SerialNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetChassisSerialNumberType(StringBuilder chassisUniqueID, StringBuilder SerialNumber);
        /// <summary>
        /// Setter fallback for the chassis serial number; no value is stored.
        /// </summary>
        public static int ingSetChassisSerialNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder SerialNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetInstrumentModelNumberType(StringBuilder chassisUniqueID, StringBuilder ModelNumber);
        /// <summary>
        /// Instrument-level model getter fallback, same behaviour as the chassis one: buffer
        /// untouched.
        /// </summary>
        public static int ingGetInstrumentModelNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder ModelNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetInstrumentModelNumberType(StringBuilder chassisUniqueID, StringBuilder ModelNumber);
        /// <summary>
        /// Instrument model setter fallback; ignores its text argument.
        /// </summary>
        public static int ingSetInstrumentModelNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder ModelNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetInstrumentSerialNumberType(StringBuilder chassisUniqueID, StringBuilder SerialNumber);
        /// <summary>
        /// Instrument serial getter fallback; buffer keeps its prior contents.
        /// </summary>
        public static int ingGetInstrumentSerialNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder SerialNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetInstrumentSerialNumberType(StringBuilder chassisUniqueID, StringBuilder SerialNumber);
        /// <summary>
        /// Instrument serial setter fallback; returns status only.
        /// </summary>
        public static int ingSetInstrumentSerialNumberNoDLL(StringBuilder chassisUniqueID, StringBuilder SerialNumber)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetModuleIdentifierType(StringBuilder chassisUniqueID, UInt32 slot, StringBuilder ModelNumber,
                                                        StringBuilder ManNumber, StringBuilder BoardSerialNumber, out UInt16 PID);
        /// <summary>
        /// Three text buffers plus a 16-bit PID for one slot; PID is UInt16 here while other PID
        /// outputs in this class are UInt32.
        /// </summary>
        public static int ingGetModuleIdentifierNoDLL(StringBuilder chassisUniqueID, UInt32 slot, StringBuilder ModelNumber,
                                                        StringBuilder ManNumber, StringBuilder BoardSerialNumber, out UInt16 PID)
        {
            // Only PID needs assigning, because the StringBuilder arguments are not out
            // parameters.
            PID = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetModuleIdentifierType(StringBuilder chassisUniqueID, UInt32 slot, StringBuilder ModelNumber,
                                                        StringBuilder ManuFactureNumber, StringBuilder BoardSerialNumber, UInt16 PID);
        /// <summary>
        /// Setter counterpart taking the same three texts and a UInt16 PID by value.
        /// </summary>
        public static int ingSetModuleIdentifierNoDLL(StringBuilder chassisUniqueID, UInt32 slot, StringBuilder ModelNumber,
                                                        StringBuilder ManuFactureNumber, StringBuilder BoardSerialNumber, UInt16 PID)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetModuleAndSlotCountType(StringBuilder chassisUniqueID, out UInt16 ModuleCount, out UInt16 SlotCount);
        /// <summary>
        /// Both counts are UInt16, so each ranges 0 to 65535.
        /// </summary>
        public static int ingGetModuleAndSlotCountNoDLL(StringBuilder chassisUniqueID, out UInt16 ModuleCount, out UInt16 SlotCount)
        {
            // Both counts are zeroed to satisfy the out-parameter rule.
            ModuleCount = 0;
            SlotCount = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetModuleAndSlotCountType(StringBuilder chassisUniqueID, UInt16 ModuleCount, UInt16 SlotCount);
        /// <summary>
        /// Setter fallback; the two counts are ignored.
        /// </summary>
        public static int ingSetModuleAndSlotCountNoDLL(StringBuilder chassisUniqueID, UInt16 ModuleCount, UInt16 SlotCount)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSaveChassisIdentifiersType(StringBuilder chassisUniqueID);
        /// <summary>
        /// Takes only the chassis ID; fallback saves nothing.
        /// </summary>
        public static int ingSaveChassisIdentifiersNoDLL(StringBuilder chassisUniqueID)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetFWFileNamesType(StringBuilder chassisUniqueID, StringBuilder FPGAName, StringBuilder NIOSName, StringBuilder BackupName);
        /// <summary>
        /// Setter taking three separate name buffers; none is read by the fallback.
        /// </summary>
        public static int ingSetFWFileNamesNoDLL(StringBuilder chassisUniqueID, StringBuilder FPGAName, StringBuilder NIOSName, StringBuilder BackupName)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetFWFileNamesType(StringBuilder chassisUniqueID, StringBuilder FPGAName, StringBuilder NIOSName, StringBuilder BackupName);
        /// <summary>
        /// Getter with the same shape; the three buffers are not out parameters, so they return
        /// unchanged.
        /// </summary>
        public static int ingGetFWFileNamesNoDLL(StringBuilder chassisUniqueID, StringBuilder FPGAName, StringBuilder NIOSName, StringBuilder BackupName)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingReBootChassisType(StringBuilder chassisUniqueID);
        /// <summary>
        /// Single-argument command; the fallback performs no action.
        /// </summary>
        public static int ingReBootChassisNoDLL(StringBuilder chassisUniqueID)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingUpdateFWType(StringBuilder chassisUniqueID);
        /// <summary>
        /// Single-argument command; status is the only result.
        /// </summary>
        public static int ingUpdateFWNoDLL(StringBuilder chassisUniqueID)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingForceUpdateFWType(StringBuilder chassisUniqueID);
        /// <summary>
        /// Same signature as ingUpdateFWType; fallback likewise returns -1000 only.
        /// </summary>
        public static int ingForceUpdateFWNoDLL(StringBuilder chassisUniqueID)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingFWUpToDateType(StringBuilder chassisUniqueID, out bool FWUpToDate);
        /// <summary>
        /// Reports through a bool out parameter.
        /// </summary>
        public static int ingFWUpToDateNoDLL(StringBuilder chassisUniqueID, out bool FWUpToDate)
        {
            // false here, so a caller that checks the flag without the status would see firmware
            // as out of date.
            FWUpToDate = false;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingStoreLicenseDataType(StringBuilder chassisUniqueID, byte[] LicenseData, UInt32 Length);
        /// <summary>
        /// Length is passed by value and should describe how many bytes of LicenseData are valid.
        /// </summary>
        public static int ingStoreLicenseDataNoDLL(StringBuilder chassisUniqueID, byte[] LicenseData, UInt32 Length)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetLicenseDataType(StringBuilder chassisUniqueID, byte[] LicenseData, out UInt32 Length);
        /// <summary>
        /// Caller supplies the LicenseData array; Length comes back through an out parameter.
        /// </summary>
        public static int ingGetLicenseDataNoDLL(StringBuilder chassisUniqueID, byte[] LicenseData, out UInt32 Length)
        {
            // Length 0 means no bytes should be read from LicenseData after a fallback call.
            Length = 0;
            return (-1000); // No DLL
        }

       /// <summary>
       /// Routes between an external and an internal trigger index with a direction value and an
       /// invert flag, all by value.
       /// </summary>
       [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetTriggerType(StringBuilder chassisUniqueID, UInt32 externalTrigIndex, UInt32 trigDirection, UInt32 internalTrigIndex, bool invert);
        /// <summary>
        /// None of the routing arguments is applied.
        /// </summary>
        public static int ingSetTriggerNoDLL(StringBuilder chassisUniqueID, UInt32 externalTrigIndex, UInt32 trigDirection, UInt32 internalTrigIndex, bool invert)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetTriggerSettingsType(StringBuilder chassisUniqueID, UInt32 externalTrigIndex, out UInt32 trigDirection, out UInt32 internalTrigIndex, out bool invert);
        /// <summary>
        /// Read-back for one external trigger index, returning the three settings passed to
        /// ingSetTriggerType.
        /// </summary>
        public static int ingGetTriggerSettingsNoDLL(StringBuilder chassisUniqueID, UInt32 externalTrigIndex, out UInt32 trigDirection, out UInt32 internalTrigIndex, out bool invert)
        {
            // trigDirection defaults to 0xC rather than 0, so callers should rely on the -1000
            // status, not a zero value, to detect the fallback.
            trigDirection = 0xC;
            internalTrigIndex = 0;
            invert = false;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetInternalTriggerStatusType(StringBuilder chassisUniqueID, out UInt32 InternalTriggerStatus);
        /// <summary>
        /// Status 0 is the only output, given for every chassis ID.
        /// </summary>
        public static int ingGetInternalTriggerStatusNoDLL(StringBuilder chassisUniqueID, out UInt32 InternalTriggerStatus)
        {
            InternalTriggerStatus = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetFanSpeedType(StringBuilder chassisUniqueID, bool autoControl, double speed);
        /// <summary>
        /// autoControl and speed are passed by value; the fallback applies neither.
        /// </summary>
        public static int ingSetFanSpeedNoDLL(StringBuilder chassisUniqueID, bool autoControl, double speed)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetFanSpeedType(StringBuilder chassisUniqueID, UInt32 fanIndex, out double fanSpeed);
        /// <summary>
        /// Fan speed is read per fan index; fallback gives 0.0 for every index.
        /// </summary>
        public static int ingGetFanSpeedNoDLL(StringBuilder chassisUniqueID, UInt32 fanIndex, out double fanSpeed)
        {
            fanSpeed = 0.0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetFanCountType(StringBuilder chassisUniqueID, out UInt32 fanCount);
        /// <summary>
        /// fanCount 0 makes any per-fan loop using ingGetFanSpeedType empty.
        /// </summary>
        public static int ingGetFanCountNoDLL(StringBuilder chassisUniqueID, out UInt32 fanCount)
        {
            fanCount = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetFanPositionRegisterType(StringBuilder chassisUniqueID, UInt32 fanPostionRegister);
        /// <summary>
        /// Register value passed by value; fallback leaves it unused.
        /// </summary>
        public static int ingSetFanPositionRegisterNoDLL(StringBuilder chassisUniqueID, UInt32 fanPostionRegister)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetFanPositionRegisterType(StringBuilder pChassisUniqueID, out UInt32 FanPositionRegister);
        /// <summary>
        /// Register reads as 0 with the fallback.
        /// </summary>
        public static int ingGetFanPositionRegisterNoDLL(StringBuilder pChassisUniqueID, out UInt32 FanPositionRegister)
        {
            FanPositionRegister = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetFanSpeedSettingsType(StringBuilder chassisUniqueID, out bool autoControl, out double speed);
        /// <summary>
        /// Returns the settings given to ingSetFanSpeedType as two outputs.
        /// </summary>
        public static int ingGetFanSpeedSettingsNoDLL(StringBuilder chassisUniqueID, out bool autoControl, out double speed)
        {
            // autoControl defaults to true while speed is 0, unlike the Boolean fallbacks above
            // that report false.
            autoControl = true;
            speed = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGet10MHzReferenceStatusType(StringBuilder chassisUniqueID, out UInt32 status);
        /// <summary>
        /// Raw status word, zeroed by the fallback.
        /// </summary>
        public static int ingGet10MHzReferenceStatusNoDLL(StringBuilder chassisUniqueID, out UInt32 status)
        {
            status = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetHardwareStatusType(StringBuilder chassisUniqueID, out UInt64 status);
        /// <summary>
        /// Status is UInt64, so it is 64 bits wide, unlike the 32-bit status outputs above; the
        /// fallback gives 0.
        /// </summary>
        public static int ingGetHardwareStatusNoDLL(StringBuilder chassisUniqueID, out UInt64 status)
        {
            status = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingSetChassisIdentifyType(StringBuilder chassisUniqueID, bool turnOn);
        /// <summary>
        /// Boolean on/off argument by value; fallback ignores it.
        /// </summary>
        public static int ingSetChassisIdentifyNoDLL(StringBuilder chassisUniqueID, bool turnOn)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingInitializeDataStructuresType(StringBuilder chassisUniqueID);
        /// <summary>
        /// Chassis-ID-only call; nothing is initialized by the fallback.
        /// </summary>
        public static int ingInitializeDataStructuresNoDLL(StringBuilder chassisUniqueID)
        {
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingChassisFxType(StringBuilder chassisUniqueID, int operation, byte[] data, out UInt32 count);
        /// <summary>
        /// operation is an int selector and data a caller array; count returns through an out
        /// parameter.
        /// </summary>
        public static int ingChassisFxNoDLL(StringBuilder chassisUniqueID, int operation, byte[] data, out UInt32 count)
        {
            // count 0 means no bytes of data should be treated as filled.
            count = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingGetTempLogType(StringBuilder chassisUniqueID,out double MaxBdTemp, out double MinBdTemp, out double MaxChassisTemp, out double MinChassisTemp);
        /// <summary>
        /// Four temperature outputs, all set to 0, so minimum and maximum read equal after a
        /// fallback call.
        /// </summary>
        public static int ingGetTempLogNoDLL(StringBuilder chassisUniqueID, out double MaxBdTemp, out double MinBdTemp, out double MaxChassisTemp, out double MinChassisTemp)
        {
            MaxBdTemp = 0;
            MinBdTemp = 0;
            MaxChassisTemp = 0;
            MinChassisTemp = 0;
            return (-1000); // No DLL
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ingResetTempLogType(StringBuilder chassisUniqueID);
        /// <summary>
        /// Fallback for ingResetTempLogType; no log is reset, only -1000 returns.
        /// </summary>
        public static int ingResetTempLogNoDLL(StringBuilder chassisUniqueID)
        {
            return (-1000); // No DLL
        }

    }
}
