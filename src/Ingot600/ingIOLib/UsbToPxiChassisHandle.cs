using System;
using Keysight.Ccl.Licensing.Api.Device;
using System.Diagnostics.Contracts;
using System.Text;

namespace ingIOLib
{
    /// <summary>
    /// Identifies a chassis by its upper-cased Id. Two handles for one chassis compare equal only
    /// through IsSameDevice, since Equals is not overridden.
    /// </summary>
    public class UsbToPxiChassisHandle :
        IDeviceHandle
    {
        bool m_bIsInitialized, m_bIsValid;

        public UsbToPxiChassisHandle(IDeviceIO adapter, string PnPData)
        {
            Contract.Requires(adapter != null);
            Contract.Ensures(Adapter != null);
            Contract.Ensures(Id != null);

            Adapter = adapter;

            Id = "";
           
            m_bIsValid = false;
            m_bIsInitialized = false;

            // Support legacy configuration
            if (PnPData != null &&
                PnPData.IndexOf("#VID", StringComparison.OrdinalIgnoreCase) == -1)
            {
                Id = PnPData.ToUpper();
                m_bIsValid = true;
                m_bIsInitialized = true;
            }
            // pnpPathName: \\?\usb#vid_0957&pid_17a0#my987654#{a5dcbf10-6530-11d2-901f-00c04fb951ed}
            else if (PnPData != null)
            {
                string[] items = PnPData.Split('#');

                // Expect: "\\?\usb", "vid_0957&pid_17a0", "my987654", "{a5dcbf10-6530-11d2-901f-00c04fb951ed}"
                if (items.Length >= 3)
                {
                    Id = items[2].ToUpper();
                    IngotInterface.CheckChassisConfiguration(items[1].ToUpper(), out m_bIsValid, out m_bIsInitialized);
                }
            }

            // Built once from Id. This same instance is passed to every DLL call made for this
            // handle.
            chassis_sb = new StringBuilder(Id, (int)IngotInterface.StringSize.UNIQUE_ID);
        }

        public bool IsValid() { return m_bIsValid; }

        public bool IsInitialized() { return m_bIsInitialized; }

        #region IDeviceHandle Members

        public IDeviceIO Adapter { get; }

        public string Id { get; }

        #endregion

        /// <summary>
        /// Provides a canonical description for this handle
        /// </summary>
        /// <returns>
        /// a string of the form P600X.{Id}
        /// </returns>
        public override string ToString()
        {
            return string.Format("P600X.{0}", Id);
        }

        /// <summary>
        /// Determines whether another handle is for the same device as this instnce.
        /// </summary>
        /// <param name="other">The other handle to compare</param>
        /// <returns>
        /// True if the two handle are for the same device instance.
        /// </returns>
        public bool IsSameDevice(IDeviceHandle other)
        {
            var target = other as UsbToPxiChassisHandle;
            return target != null ? target.Id == Id : false;
        }

        StringBuilder chassis_sb;

        public StringBuilder ToStringBuilder()
        {
            return chassis_sb;
        }
    }
}
