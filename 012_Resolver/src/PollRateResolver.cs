/*
 * Keeps the native feature module's device list in step with device detection and writes polling
 * rates to devices through that module. The constructor subscribes to add/remove events, registers
 * each device already connected, then takes Id from the module. Dispose unsubscribes. Only Set
 * does real work; Add, Delete and Get always return false. Each call wraps the device in a
 * CDeviceInstM that is disposed right after the native call.
 */
using System;

using Common.DeviceDetection;
using Common.Internal;

using Contract.PollingRateLib;

using RSy3_ManagedCommon;

namespace Resolver
{
    public unsafe class PollRateResolver : IDeviceFeatureResolver<PollingRate>, IDisposable
    {
        private int id;
        private IDeviceDetection detection;
        public PollRateResolver(IDeviceDetection detection, IThreadSafeList<ConnectedDevice> devices)
        {
            //Subscribe to Device Detection Events; Dispose unsubscribes
            this.detection = detection;
            // A null detection is allowed; no events are then received, and Dispose skips
            // unsubscribing.
            if (detection != null)
            {
                detection.DeviceAdded += DeviceAdded;
                detection.DeviceRemoved += DeviceRemoved;
            }

            //Check if there are any connected devices
            foreach (var it in devices.List)
            {
                // Devices connected at construction are registered here; the handlers subscribed
                // above cover later changes.
                using (var device = new CDeviceInstM(it.Device))
                    Module1.Feature_AddDevice(device.DeviceInst());
            } //for
            // Id is not chosen by the caller but comes from the module's pid.
            Id = (int)Module1.Feature_GetModulePid();
        }

        public virtual void DeviceAdded(DeviceDetection_EventArgs args)
        {
            using (var device = new CDeviceInstM(args.Device))
                Module1.Feature_AddDevice(device.DeviceInst());
        }

        public virtual void DeviceRemoved(DeviceDetection_EventArgs args)
        {
            using (var device = new CDeviceInstM(args.Device))
                Module1.Feature_RemoveDevice(device.DeviceInst());
        }

        public virtual int Id { get => id; set => id = value; }

        public virtual bool Add(ref PollingRate rpItem)
        {
            return false;
        }

        public virtual bool Delete(PollingRate pItem)
        {
            return false;
        }

        public virtual bool Set(PollingRate pItem)
        {
            byte result = 0;
            using (var device = new CDeviceInstM(pItem.Device))
            {
                // The value is narrowed to ushort before the native call, so a rate such as 1000
                // passes unchanged.
                var rate = (ushort)pItem.Value;
                // Set returns true exactly when PollRate_SetPollingRate reports success.
                result = (byte)(Module1.PollRate_SetPollingRate(device.DeviceInst(), rate) ? 1 : 0);
            }

            return result != 0;
        }

        /// <summary>
        /// The polling rate is only set on the device, never read back.
        /// </summary>
        public virtual bool Get(ref PollingRate rpItem)
        {
            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Without unsubscribing, the detection source would keep invoking these handlers after
            // disposal.
            if (disposing && detection != null)
            {
                detection.DeviceAdded -= DeviceAdded;
                detection.DeviceRemoved -= DeviceRemoved;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
} //Resolver
