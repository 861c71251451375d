using System;
using System.Collections.Generic;
using Common.DeviceCallbacks;
using Common.DeviceDetection;
using Common.Internal;
using Common.PixartSensorCalibrationDataLib;
using Contract.Common;
using Contract.SensorCalibrationLib;
using RSy3_ManagedCommon;
using SurfaceCalBaseM;

namespace Resolver
{
    /// <summary>
    /// Device side of the Pixart sensor's surface calibration: starts a calibration, sends
    /// built-in surfaces by id and custom surfaces with their data, and reports the device's
    /// calibration events to the host.
    /// </summary>
    public class SCalResolverPixart : SCalBase, IDeviceSensorCalibrationResolver_Pixart<PixartCalibrationData>
    {
        private int m_id;

        // The surface each device is calibrating, so its result can be reported for that surface.
        private readonly Dictionary<long, PixartCalibrationData> m_calibrating = new Dictionary<long, PixartCalibrationData>();

        public unsafe SCalResolverPixart(IDeviceDetection detection, IThreadSafeList<ConnectedDevice> devices, ISensorCalibrationCallback pIWsCb)
        {
            m_pIWsCb = pIWsCb;

            if (detection != null)
            {
                detection.DeviceAdded += DeviceAdded;
                detection.DeviceRemoved += DeviceRemoved;
            }

            foreach (ConnectedDevice connectedDevice in devices.List)
                DeviceAdded(new DeviceDetection_EventArgs { Device = connectedDevice.Device });

            Id = GetModulePid();

            Module1.Feature_RegisterCallback((pDevInst, CbEvt, pInfo) => SCalCallbackFn((sDeviceInst*)pDevInst, CbEvt, (void*)pInfo));
        }

        public virtual int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public virtual unsafe bool StartCalibration(Device pDevice, SurfaceID SurfaceId, Guid guid)
        {
            using (CDeviceInstM pDevInst = new CDeviceInstM(pDevice))
            {
                m_calibrating[pDevice.Handle] = new PixartCalibrationData() { Id = guid, SurfaceID = SurfaceId };
                var bRetVal = Module1.SCal_SequenceStart(pDevInst.DeviceInst(), ConvertToSurfaceId(SurfaceId));
                GC.KeepAlive(this);
                return bRetVal;
            }
        }

        /// <summary>
        /// Sends a custom surface's measured data with the lift-off.
        /// </summary>
        public virtual unsafe bool SetSensorCalibration(Device pDevice, uint Liftoff, PixartCalibrationData data)
        {
            if (data?.SensorData == null)
                return false;

            PixartSensorData s = data.SensorData;
            sSCalPh1Data ph1Data = new sSCalPh1Data()
            {
                Param1 = s.Param1, Param2 = s.Param2, Param3 = s.Param3, Param4 = s.Param4,
                Param5 = s.Param5, Param6 = s.Param6, Param7 = s.Param7
            };

            using (CDeviceInstM pDevInst = new CDeviceInstM(pDevice))
                return SetData(pDevInst.DeviceInst(), &ph1Data, Liftoff);
        }

        /// <summary>
        /// Reads whether the device applies a calibration.
        /// </summary>
        public virtual unsafe bool Get(ref SensorCalibration rpItem)
        {
            eSCalType type;
            using (CDeviceInstM pDevInst = new CDeviceInstM(rpItem.Device))
            {
                if (!GetCalibrationType(pDevInst.DeviceInst(), &type))
                    return false;
            }

            rpItem.State = (uint)(type == eSCalType.eSCalType_None ? SensorCalibrationState.Off : SensorCalibrationState.On);
            return true;
        }

        /// <summary>
        /// Sends the active built-in surface by its id with the lift-off.
        /// </summary>
        public virtual unsafe bool Set(SensorCalibration pItem)
        {
            Surface active = pItem.Surfaces.Find(c => c.Id == pItem.ActiveSurfaceGuid);
            if (active == null)
                return false;

            using (CDeviceInstM pDevInst = new CDeviceInstM(pItem.Device))
                return SetCalibrationData(pDevInst.DeviceInst(), pItem.LiftOff, ConvertToSurfaceId(active.SurfaceID));
        }

        /// <summary>
        /// A finished measurement is reported as Started with the data the device measured for the
        /// surface being calibrated; a stop on the device is reported as Stopped.
        /// </summary>
        unsafe protected override void SCalCallbackFn(sDeviceInst* pDevInst, eFTCbEvent CbEvt, void* pInfo)
        {
            if (m_pIWsCb == null || pDevInst == null)
                return;

            if (CbEvt == eFTCbEvent.eFTSCalStarted && m_calibrating.TryGetValue(pDevInst->device, out PixartCalibrationData data))
            {
                sSCalPh1Data ph1Data;
                eMouseSurfaceID surfaceId;
                if (!SequenceGetResult(pDevInst, &ph1Data, &surfaceId))
                    return;

                data.SensorData = new PixartSensorData()
                {
                    Param1 = ph1Data.Param1, Param2 = ph1Data.Param2, Param3 = ph1Data.Param3, Param4 = ph1Data.Param4,
                    Param5 = ph1Data.Param5, Param6 = ph1Data.Param6, Param7 = ph1Data.Param7
                };
                m_calibrating.Remove(pDevInst->device);
                m_pIWsCb.CalibrationStatusChange(pDevInst->device, CalibrationStatus.Started, data);
            }
            else if (CbEvt == eFTCbEvent.eFTSCalStopped)
            {
                m_calibrating.Remove(pDevInst->device);
                m_pIWsCb.CalibrationStatusChange(pDevInst->device, CalibrationStatus.Stopped, null);
            }

            GC.KeepAlive(this);
        }
    }
}
