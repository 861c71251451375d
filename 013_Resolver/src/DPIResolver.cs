#region Using Directives

using Common.DeviceCallbacks;
using RSy3_ManagedCommon;
using Common.DeviceDetection;
using Common.Internal;
using System;
using Contract.DPILib;

#endregion

namespace Resolver
{
    public class DPIResolver : IDeviceFeatureResolver<DPI>, IDisposable
    {
        private int m_Id;

        private IDPICallback m_pIWsCb;

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Creates a temporary device instance for the native call and disposes it as soon as the
        /// call returns.
        /// </summary>
        public virtual void DeviceAdded(DeviceDetection_EventArgs args)
        {
                using (CDeviceInstM a_pDevice = new CDeviceInstM(args.Device))
                {
                    NativeMethods.Feature_AddDevice(a_pDevice.DeviceInst());
                }
                // Keeps this resolver reachable until the native call has finished.
                GC.KeepAlive(this);
        }

        public virtual void DeviceRemoved(DeviceDetection_EventArgs args)
        {
                using (CDeviceInstM a_pDevice = new CDeviceInstM(args.Device))
                {
                    NativeMethods.Feature_RemoveDevice(a_pDevice.DeviceInst());
                }
                GC.KeepAlive(this);
        }

        /// <summary>
        /// The device argument is not used; the mode switch is global, and true selects driver
        /// control.
        /// </summary>
        public virtual void DriverModeSet(global::Contract.Common.Device pDevice)
        {
                NativeMethods.Feature_SetDriverMode(true);
                GC.KeepAlive(this);
        }

        public virtual void FirmwareModeSet(global::Contract.Common.Device pDevice)
        {
                NativeMethods.Feature_SetDriverMode(false);
                GC.KeepAlive(this);
        }

        public virtual int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public virtual bool Add(ref DPI rpItem)
        {
            return false;
        }

        public virtual bool Delete(DPI pItem)
        {
            return false;
        }

        public virtual bool Set(DPI pItem)
        {
            bool     l_Failed;
            using (CDeviceInstM a_pDevice = new CDeviceInstM(pItem.Device))
            {
                // Both native calls always run, even if the first one fails. The result is true
                // only when both succeed.
                l_Failed = !NativeMethods.Sens_SetDPI(a_pDevice.DeviceInst(), pItem.X, pItem.Y);
                if (!NativeMethods.Sens_SetDPIIndependent(a_pDevice.DeviceInst(), pItem.Independent == true))
                    l_Failed = true;
                GC.KeepAlive(this);
            }
            return !l_Failed;
        }

        public event System.EventHandler<DPIEventArgs> DPIEvent;

        protected void raise_DPIEvent(object value0, DPIEventArgs value1)
        {
            // The delegate is copied first, so a handler removed between the check and the call
            // cannot cause a null reference.
            System.EventHandler<DPIEventArgs> raise_DPIEvent_copy = this.DPIEvent;
            if (raise_DPIEvent_copy != null)
                raise_DPIEvent_copy(value0, value1);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
