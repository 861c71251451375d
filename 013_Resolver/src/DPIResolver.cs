/*
 * Keeps the native feature module in step with device presence and with driver or firmware mode,
 * and writes DPI settings to a device. The constructor subscribes to detection and mode events,
 * then replays DeviceAdded for every device already in the list, so the module also learns about
 * devices that connected earlier. Mode events switch the module as a whole. Set writes the X and Y
 * DPI and the independent flag. Get, Add and Delete return false.
 */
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
    public unsafe class DPIResolver : IDeviceFeatureResolver<DPI>, IDisposable
    {
        private int m_Id;

        private IDPICallback m_pIWsCb;

        public DPIResolver(IDeviceDetection detection, IThreadSafeList<ConnectedDevice> devices,
                           Common.Feature.ModeLib.IFeatureModeEvents featureMode, IDPICallback pIWsCb)
        {
            m_pIWsCb = pIWsCb;

            // Detection and mode events are optional; without them the resolver only learns the
            // devices in the list at construction.
            if (detection != null)
            {
                detection.DeviceAdded += DeviceAdded;
                detection.DeviceRemoved += DeviceRemoved;
            }

            if (featureMode != null)
            {
                featureMode.DriverModeSet += DriverModeSet;
                featureMode.FirmwareModeSet += FirmwareModeSet;
            }

            // devices has no null check, so it must be supplied.
            foreach (ConnectedDevice connectedDevice in devices.List)
                DeviceAdded(new DeviceDetection_EventArgs { Device = connectedDevice.Device });

            Id = (int)Module1.Feature_GetModulePid();
        }

        private void InitializeComponent()
        {
        }

        public virtual void DeviceAdded(DeviceDetection_EventArgs args)
        {
                using (CDeviceInstM a_pDevice = new CDeviceInstM(args.Device))
                {
                    Module1.Feature_AddDevice(a_pDevice.DeviceInst());
                }
                // KeepAlive keeps the resolver from being collected before the native call above
                // has finished.
                GC.KeepAlive(this);
        }

        public virtual void DeviceRemoved(DeviceDetection_EventArgs args)
        {
                using (CDeviceInstM a_pDevice = new CDeviceInstM(args.Device))
                {
                    Module1.Feature_RemoveDevice(a_pDevice.DeviceInst());
                }
                GC.KeepAlive(this);
        }

        /// <summary>
        /// pDevice is ignored: the mode is set for the module, not for this device.
        /// </summary>
        public virtual void DriverModeSet(global::Contract.Common.Device pDevice)
        {
                Module1.Feature_SetDriverMode(true);
                GC.KeepAlive(this);
        }

        public virtual void FirmwareModeSet(global::Contract.Common.Device pDevice)
        {
                Module1.Feature_SetDriverMode(false);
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
                // Both native calls run even if the first fails, so the independent flag is still
                // written. The result is true only when both succeed. For example, if SetDPI fails
                // and SetDPIIndependent succeeds, Set returns false.
                l_Failed = !Module1.Sens_SetDPI(a_pDevice.DeviceInst(), pItem.X, pItem.Y);
                // Any value other than true is sent as false.
                if (!Module1.Sens_SetDPIIndependent(a_pDevice.DeviceInst(), pItem.Independent == true))
                    l_Failed = true;
                GC.KeepAlive(this);
            }
            return !l_Failed;
        }

        /// <summary>
        /// The DPI is only set on the device, never read back.
        /// </summary>
        public virtual bool Get(ref DPI rpItem)
        {
            return false;
        }

        public event System.EventHandler<DPIEventArgs> DPIEvent;

        protected void raise_DPIEvent(object value0, DPIEventArgs value1)
        {
            // The handler is copied first, so removing it after the null check cannot cause a null
            // call.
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
