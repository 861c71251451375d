using System;
using Common.DeviceCallbacks;
using RSy3_ManagedCommon;
using Common.DeviceDetection;
using Contract.SensorCalibrationLib;
using Contract.Common;
using System.Runtime.InteropServices;

namespace SurfaceCalBaseM
{
    /// <summary>
    /// Abstract base that wraps the native sensor calibration calls for one device at a time. Each
    /// native call is followed by GC.KeepAlive(this), which keeps this instance reachable until
    /// that call has returned. Derived classes supply SCalCallbackFn and may override the device
    /// and mode handlers.
    /// </summary>
    public abstract class SCalBase : System.IDisposable
    {
        #region Data Members
        //------------------------------------------------------------------
        //  Data Members
        //------------------------------------------------------------------
        protected ISensorCalibrationCallback m_pIWsCb;
        

        //------------------------------------------------------------------
        //  Prototypes
        //------------------------------------------------------------------
        /// <summary> 
        /// Called for the calibration events of a device.
        /// </summary>
        /// <param name="pDevInst"></param> 
        /// <param name="CbEvt"></param> 
        /// <param name="pInfo"></param> 
        unsafe protected abstract void SCalCallbackFn(sDeviceInst* pDevInst, eFTCbEvent CbEvt, void* pInfo);

        #endregion

        private void NoOp() { }

        #region Implementation

        //------------------------------------------------------------------
        //  Implementation
        //------------------------------------------------------------------


        /// <summary>
        /// Stops the calibration if it is currently running.
        /// </summary>
        /// <param name="pDevice">The device you want to stop calibratoin on</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool StopCalibration(Device pDevice)
        {
            // The pointer from DeviceInst() is used only inside this using block, so every native
            // call and the device id read happen before the wrapper is disposed.
            using (CDeviceInstM pDevInst = new CDeviceInstM(pDevice))
            {
                // bRetVal holds the failure flag, not success. It becomes true only when
                // SCal_SequenceStop returns false, and the method returns its negation.
                var bRetVal = false;

                if (!Module1.SCal_SequenceStop((sDeviceInst*)pDevInst.DeviceInst()))
                {
                    bRetVal = true;
                }

                // The Stopped status is sent whether or not the native stop succeeded. Callers
                // that need the real outcome must check the return value.
                if (m_pIWsCb != null)
                {
                    // A null device instance is reported with device id 0 instead of being
                    // dereferenced.
                    long deviceId = pDevInst.DeviceInst() != null ? (long)pDevInst.DeviceInst()->device : 0;
                    m_pIWsCb.CalibrationStatusChange(deviceId, CalibrationStatus.Stopped, null);
                }

                GC.KeepAlive(this);
                // Negating the failure flag gives true when SCal_SequenceStop returned true, and
                // false otherwise.
                return !bRetVal;
            }

        }

        /// <summary>
        /// Enable or disable the driver sensor surface calibration feature.
        /// </summary>
        /// <param name="pDevice">The device you want to enable/disable calibration</param>
        /// <param name="bState">Enabled or disabled</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool EnableSensorCalibration(Device pDevice, [MarshalAs(UnmanagedType.U1)] bool bState)
        {
            // The wrapper built from the managed Device stays alive for the whole native call. The
            // native result is returned unchanged.
            using (CDeviceInstM pDevInst = new CDeviceInstM(pDevice))
            {
                var bRetVal = Module1.SCal_SetCalibrationEnabled((sDeviceInst*)pDevInst.DeviceInst(), bState);
                GC.KeepAlive(this);
                return bRetVal;
            }

        }

        /// <summary>
        /// Called by Require driver when the device is added to the system.
        /// </summary>
        /// <param name="args">The event/status arguments </param>
        public virtual unsafe void DeviceAdded(DeviceDetection_EventArgs args)
        {
            // The native device instance exists only for this call. Feature_AddDevice receives the
            // pointer while the wrapper is still undisposed.
            using (CDeviceInstM pDevInst = new CDeviceInstM(args.Device))
            {
                Module1.Feature_AddDevice((sDeviceInst*)pDevInst.DeviceInst());
            }

            // KeepAlive sits after the using block, so this instance stays reachable until the
            // wrapper has been disposed as well.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Called by Require driver when the device is removed from the system.
        /// </summary>
        /// <param name="args">The event/status arguments </param>
        public virtual unsafe void DeviceRemoved(DeviceDetection_EventArgs args)
        {
            // Same pattern as DeviceAdded. The pointer is valid only until the end of this block.
            using (CDeviceInstM pDevInst = new CDeviceInstM(args.Device))
            {
                Module1.Feature_RemoveDevice((sDeviceInst*)pDevInst.DeviceInst());
            }

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Called by Require driver when the device is switch to a diagnostic mode.
        /// </summary>
        /// <param name="pDevice">The pDevice. </param>
        public virtual void DriverModeSet(Device pDevice)
        {
            // The device argument is not passed on. The mode is set by one module-wide flag, with
            // true meaning the driver mode.
            Module1.Feature_SetDriverMode(true);

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Called by Require driver when the device is switch to a firmware mode(HID).
        /// </summary>
        /// <param name="pDevice">The pDevice.  </param>
        public virtual void FirmwareModeSet(Device pDevice)
        {
            // false selects the firmware mode. As in DriverModeSet, it applies to the module as a
            // whole, not to the given device.
            Module1.Feature_SetDriverMode(false);

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Gets the calibration type of the current calibration data set.
        /// </summary>
        /// <param name="pDevInst">The device you want to retrieve calibration data on.</param>
        /// <param name="rSCalType">The return value holding the calibration type</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected bool GetCalibrationType(sDeviceInst* pDevInst, eSCalType* rSCalType)
        {
            // rSCalType is written by the native call. Its contents are meaningful only when this
            // returns true.
            var bRetVal = Module1.SCal_GetCalibrationType(pDevInst, rSCalType);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Set legacy (not per surface) calibration data based on the parameters passed in.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="rAvParamData">The structure containing all of the calibration data</param>
        /// <param name="Liftoff">The threshold to use for the lift off adjustment</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetData(sDeviceInst* pDevInst, sAvParams* rAvParamData, uint Liftoff)
        {
            // Legacy overload. Of the two thresholds it passes only the lift-off one, while the
            // SetCalibrationData variants also pass a landing threshold.
            var bRetVal = Module1.SCal_SetData(pDevInst, rAvParamData, Liftoff);

            GC.KeepAlive(this);

            return bRetVal;
        }

        /// <summary>
        /// Set per surface calibration data based on preset parameters.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="SurfaceId">The surface ID corresponding to the preset chosen</param>
        /// <param name="rPresetCalData">The structure containing all of the calibration phase 1 data</param>
        /// <param name="Liftoff">The threshold to use for the lift off adjustment</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetData(sDeviceInst* pDevInst, eMouseSurfaceID SurfaceId, sSCalPh1Data* rPresetCalData, uint Liftoff)
        {
            // Preset overload. The surface id tells the driver which preset the phase 1 data
            // belongs to.
            var bRetVal = Module1.SCal_SetData(pDevInst, SurfaceId, rPresetCalData, Liftoff);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Set per surface calibration data.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="rPh1Data">The structure containing all of the calibration phase 1 data</param>
        /// <param name="Liftoff">The threshold to use for the lift off adjustment</param>
        /// <returns>True if the api is successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetData(sDeviceInst* pDevInst, sSCalPh1Data* rPh1Data, uint Liftoff)
        {
            var bRetVal = Module1.SCal_SetData(pDevInst, rPh1Data, Liftoff);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Get legacy (not per surface) calibration data do create a sequence result. The surface id associated to the data is returned as well.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="rAvParamData">The structure containing all of the calibration data</param>
        /// <param name="rSurfaceId">The surface id of the returned data</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SequenceGetResult(sDeviceInst* pDevInst, sAvParams* rAvParamData, eMouseSurfaceID* rSurfaceId)
        {
            // Both rAvParamData and rSurfaceId are filled by the native call. Read them only after
            // a true result.
            var bRetVal = Module1.SCal_SequenceGetResult(pDevInst, rAvParamData, rSurfaceId);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Get per surface calibration data to create a sequence result. The surface id associated to the data is returned as well.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="rPh1Data">The structure to hold all of the calibration data</param>
        /// <param name="rSurfaceId">The surface id of the returned data</param>
        /// <returns>True if the api is successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SequenceGetResult(sDeviceInst* pDevInst, sSCalPh1Data* rPh1Data, eMouseSurfaceID* rSurfaceId)
        {
            // Per-surface form of the legacy overload above. The caller owns the memory behind
            // both output pointers.
            var bRetVal = Module1.SCal_SequenceGetResult(pDevInst, rPh1Data, rSurfaceId);
            GC.KeepAlive(this);
            return bRetVal;
        }


        /// <summary>
        /// Helper function to retrieve the currrently loaded module pid.
        /// </summary>
        /// <returns>The module pid </returns>
        protected int GetModulePid()
        {
            // The native pid is narrowed to int. A value above int.MaxValue would come back
            // negative.
            var nRetVal = (int)Module1.Feature_GetModulePid();

            GC.KeepAlive(this);

            return nRetVal;
        }


        /// <summary>
        /// Helper function to wrap set data apis for surface calls.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="SurfaceId">The surface id to apply the calibration data to</param>
        /// <param name="Liftoff">The threshold to use for the lift off adjustment</param>
        /// <param name="Landing">The threshold to use for the landing adjustment</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool SetCalibrationData(sDeviceInst* pDevInst, eMouseSurfaceID SurfaceId, uint Liftoff, uint Landing)
        {
            var bRetVal = Module1.SCal_SetData(pDevInst, SurfaceId, Liftoff, Landing);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Helper function to wrap set data apis for legacy surface calls
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="rAvParamData">The structure containing all of the calibration data</param>
        /// <param name="Liftoff">The threshold to use for the lift off adjustment</param>
        /// <param name="Landing">The threshold to use for the landing adjustment</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool SetCalibrationData(sDeviceInst* pDevInst, sAvParams* rAvParamData, uint Liftoff, uint Landing)
        {
            var bRetVal = Module1.SCal_SetData(pDevInst, rAvParamData, Liftoff, Landing);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Helper function to wrap set data apis for updating a preset id.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="Liftoff">The threshold to use for the lift off adjustment</param>
        /// <param name="SurfaceId">The surface id set to the preset id</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool SetCalibrationData(sDeviceInst* pDevInst, uint Liftoff, eMouseSurfaceID SurfaceId)
        {
            // The parameters are reordered here, with SurfaceId forwarded before Liftoff. The C#
            // signature keeps Liftoff first only so that it differs from the (SurfaceId, Liftoff,
            // Landing) overload.
            var bRetVal = Module1.SCal_SetData(pDevInst, SurfaceId, Liftoff);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Helper function to wrap set data apis for setting hysteresis state.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="bEnabled">bEnabled. </param>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool SetHysteresisState(sDeviceInst* pDevInst, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            // bEnabled is marshalled as one byte, as on the other bool parameters in this class.
            var bRetVal = Module1.SCal_SetHysteresisState(pDevInst, bEnabled);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Helper function to wrap set data apis for setting smart tracking.
        /// </summary>
        /// <param name="pDevInst">The device you want to set the calibration data to.</param>
        /// <param name="LiftOffDistance">The threshold for the lift off distance</param>
        /// <param name="LandingDistance">The threshold for the landing distance</param>
        /// <returns>True if the api's are successful</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool SetSmartTracking(sDeviceInst* pDevInst, uint LiftOffDistance, uint LandingDistance)
        {
            // The lift-off and landing distances are forwarded unchecked. Any range rules are left
            // to the native side.
            var bRetVal = Module1.SCal_SetSmartTracking(pDevInst, LiftOffDistance, LandingDistance);
            GC.KeepAlive(this);
            return bRetVal;
        }

        /// <summary>
        /// Maps the contract surface index to the driver's surface id one to one, by name.
        /// SurfaceIndex_Uninitialize maps to eMouseSurface_Uninitialize, not to Invalid.
        /// </summary>
        protected eMouseSurfaceID ConvertToSurfaceId(SurfaceID WsSurfaceId)
        {
            switch (WsSurfaceId)
            {
                case SurfaceID.SurfaceIndex_Uninitialize: return eMouseSurfaceID.eMouseSurface_Uninitialize;
                case SurfaceID.SurfaceIndex_Touchpad: return eMouseSurfaceID.eMouseSurface_Touchpad;
                case SurfaceID.SurfaceIndex_Other: return eMouseSurfaceID.eMouseSurface_Other;
                case SurfaceID.SurfaceIndex_Current: return eMouseSurfaceID.eMouseSurface_Current;
                case SurfaceID.SurfaceIndex_AluCandyWrapper: return eMouseSurfaceID.eMouseSurface_AluCandyWrapper;
                case SurfaceID.SurfaceIndex_PaperCandyWrapper: return eMouseSurfaceID.eMouseSurface_PaperCandyWrapper;
                case SurfaceID.SurfaceIndex_StainlessSteel: return eMouseSurfaceID.eMouseSurface_StainlessSteel;
                case SurfaceID.SurfaceIndex_AluFoil: return eMouseSurfaceID.eMouseSurface_AluFoil;
                case SurfaceID.SurfaceIndex_PlasticCover: return eMouseSurfaceID.eMouseSurface_PlasticCover;
                case SurfaceID.SurfaceIndex_Touchscreen12in: return eMouseSurfaceID.eMouseSurface_Touchscreen12in;
                case SurfaceID.SurfaceIndex_PaperCup: return eMouseSurfaceID.eMouseSurface_PaperCup;
                case SurfaceID.SurfaceIndex_SoftDrinkCan: return eMouseSurfaceID.eMouseSurface_SoftDrinkCan;
                case SurfaceID.SurfaceIndex_TemperedGlass: return eMouseSurfaceID.eMouseSurface_TemperedGlass;
                case SurfaceID.SurfaceIndex_Jewelry: return eMouseSurfaceID.eMouseSurface_Jewelry;
                case SurfaceID.SurfaceIndex_Touchscreen_15_6in: return eMouseSurfaceID.eMouseSurface_Touchscreen15_6in;
                case SurfaceID.SurfaceIndex_Touchscreen_15_6in_High: return eMouseSurfaceID.eMouseSurface_Touchscreen15_6in_High;
                case SurfaceID.SurfaceIndex_ConductiveFilm: return eMouseSurfaceID.eMouseSurface_ConductiveFilm;
                case SurfaceID.SurfaceIndex_Touchscreen11in_High: return eMouseSurfaceID.eMouseSurface_Touchscreen11in_High;
                case SurfaceID.SurfaceIndex_PaperCup_High: return eMouseSurfaceID.eMouseSurface_PaperCup_High;
                case SurfaceID.SurfaceIndex_CoinParkingLot: return eMouseSurfaceID.eMouseSurface_CoinParkingLot;
                case SurfaceID.SurfaceIndex_CoinMattel: return eMouseSurfaceID.eMouseSurface_CoinMattel;
                case SurfaceID.SurfaceIndex_Other_HawkV2_0: return eMouseSurfaceID.eMouseSurface_Other_HawkV2_0;
                case SurfaceID.SurfaceIndex_HPMatelPadSD002: return eMouseSurfaceID.eMouseSurface_HPMatelPadSD002;
                case SurfaceID.SurfaceIndex_CheckdeskPad: return eMouseSurfaceID.eMouseSurface_CheckdeskPad;
                case SurfaceID.SurfaceIndex_SemiTpFast: return eMouseSurfaceID.eMouseSurface_SemiTpFast;
                case SurfaceID.SurfaceIndex_Touchpad_High: return eMouseSurfaceID.eMouseSurface_Touchpad_High;
                case SurfaceID.SurfaceIndex_FabricPad_High: return eMouseSurfaceID.eMouseSurface_FabricPad_High;
                case SurfaceID.SurfaceIndex_FabricPad: return eMouseSurfaceID.eMouseSurface_FabricPad;
                case SurfaceID.SurfaceIndex_GT6000: return eMouseSurfaceID.eMouseSurface_GT6000;
                case SurfaceID.SurfaceIndex_SSDiagCW101: return eMouseSurfaceID.eMouseSurface_SSDiagCW101;
                case SurfaceID.SurfaceIndex_CoinParkingLot_High: return eMouseSurfaceID.eMouseSurface_CoinParkingLot_High;
                case SurfaceID.SurfaceIndex_CoinMattel_High: return eMouseSurfaceID.eMouseSurface_CoinMattel_High;
                case SurfaceID.SurfaceIndex_ConductiveFilm_High: return eMouseSurfaceID.eMouseSurface_ConductiveFilm_High;
                case SurfaceID.SurfaceIndex_UnderLightCP_User: return eMouseSurfaceID.eMouseSurface_UnderLightCP_User;
                case SurfaceID.SurfaceIndex_UnderLightCP_Dept: return eMouseSurfaceID.eMouseSurface_UnderLightCP_Dept;
                case SurfaceID.SurfaceIndex_JewelryUY: return eMouseSurfaceID.eMouseSurface_JewelryUY;
                case SurfaceID.SurfaceIndex_Crossed9_LowSI: return eMouseSurfaceID.eMouseSurface_Crossed9_LowSI;
                case SurfaceID.SurfaceIndex_Crossed9: return eMouseSurfaceID.eMouseSurface_Crossed9;
                case SurfaceID.SurfaceIndex_LcdDisplaySi: return eMouseSurfaceID.eMouseSurface_LcdDisplaySi;
                case SurfaceID.SurfaceIndex_LcdDisplayHi: return eMouseSurfaceID.eMouseSurface_LcdDisplayHi;
                case SurfaceID.SurfaceIndex_CarbonFibre_HighRes: return eMouseSurfaceID.eMouseSurface_CarbonFibre_HighRes;
            }
            // Any SurfaceID without a case above, including a newly added one, falls through to
            // eMouseSurface_Invalid. New surfaces need a matching case here.
            return eMouseSurfaceID.eMouseSurface_Invalid;

        }
        /// <summary>
        /// The base has nothing to release. Derived classes override this to free their own
        /// resources, and disposing is true only when called from Dispose().
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }


        /// <summary>
        /// IDispoable interface
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs before SuppressFinalize. If the override throws, the instance
            // stays registered for finalization.
            this.Dispose(true);
            GC.SuppressFinalize(this);

            GC.KeepAlive(this);
        }
        #endregion
    }

}
