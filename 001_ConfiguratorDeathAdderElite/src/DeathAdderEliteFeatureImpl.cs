/*
 * Routes every feature request for this mouse to two back ends: a data store that keeps settings
 * per profile, and a device layer that writes to the hardware. Most getters read from the store.
 * Most setters write to the device first and then to the store, and report success if either
 * worked. Profile changes and mode 2 push the stored active profile to the hardware through the
 * profile-to-device helper. Three subscribed events keep state in step: updated mappings go to the
 * device, calibration start and stop are stored and applied, and a DPI clutch flag blocks DPI
 * writes while it is held.
 */
using System;
using System.Linq;

using Common.Internal;
using Common.Configurator;

using Contract.DPILib;
using Contract.DPILimitsLib;
using Contract.Common;
using Contract.MappingsLib;
using Contract.UISettingsLib;
using Contract.PollingRateLib;
using Contract.DPIStagesLib;
using Contract.Feature.Mode;
using Contract.DefaultMappingsLib;
using Contract.LedBrightnessLib;
using Contract.LedPowerStateLib;
using Contract.LedPowerSettingsLib;
using Contract.SensorCalibrationLib;
using Contract.MappingStateLib;

using Common.MappingsLib;
using Common.ProfileLib;
using Common.DeviceCallbacks;
using Common.SensorCalibrationLib;
using Common.PixartSensorCalibrationDataLib;

namespace Configurator.DeathAdderElite
{
    /// <summary>
    /// Each resolver follows the Add/Delete/Get/Set shape, and a method that only returns false
    /// marks an operation this model does not offer for that feature. Resolver methods check a back
    /// end for null before using it, so a missing back end is skipped rather than dereferenced.
    /// </summary>
    public class DeathAdderEliteFeatureImpl : IConfiguratorImpl,
                                              IFeatureResolver<FeatureMode>,
                                              IFeatureResolver<UISettings>,
                                              IFeatureResolver<DPILimits>,
                                              IFeatureResolver<LedPowerState>,
                                              IFeatureResolver<DefaultMappings>,
                                              ISensorCalibrationResolver,
                                              IFeatureResolver<SensorCalibration>,
                                              IProfileResolver,
                                              IFeatureResolver<Profile>,
                                              IFeatureResolver<PollingRate>,
                                              IFeatureResolver<DPI>,
                                              IFeatureResolver<DPIStages>,
                                              IFeatureResolver<LedBrightness>,
                                              IFeatureResolver<LedPowerSettings>,
                                              IMappingsResolver,
                                              IFeatureResolver<Mappings>
    {
        /// <summary>
        /// The DeathAdderElite constructor assigns this property. The event handlers read its
        /// Devices list and DeviceInstance, so they depend on it being set.
        /// </summary>
        public  BaseConfigurator Configurator { get; set; }

        private readonly ITextLogger _logger;
        private readonly DataDeathAdderEliteFeatureImpl _dataImpl;
        private readonly DeviceDeathAdderEliteFeatureImpl _deviceImpl;
        /// <summary>
        /// The container registers the back ends as singletons, so this helper uses the same device
        /// layer and data store as this class when it replays the stored active profile onto the
        /// hardware.
        /// </summary>
        private readonly DeathAdderEliteProfileToDevice _p2d;
        private readonly IMappingsChecker _checker;

        private readonly ISensorCalibrationCallback _sensorCallback;

        private readonly IDPICallback _dpiCallback;

        /// <summary>
        /// A single flag covers all devices of this model and is written by the DPI clutch event.
        /// While it is true, Set(DPI) and Set(DPIStages) are refused.
        /// </summary>
        private bool _isDPIClutchDown;

        public DeathAdderEliteFeatureImpl(ITextLogger logger,
                                          DeviceDeathAdderEliteFeatureImpl deviceImpl,
                                          DataDeathAdderEliteFeatureImpl dataImpl,
                                          DeathAdderEliteProfileToDevice p2d,
                                          IMappingsChecker checker,
                                          IDPICallback dpiCallback,
                                          ISensorCalibrationCallback sensorCallback
                                          )
        {
            _logger       = logger;
            _deviceImpl   = deviceImpl;
            _dataImpl     = dataImpl;
            _p2d          = p2d;

            _checker = checker;
            // The package registers this class as a singleton, so each handler is attached once
            // per container.
            _checker.MappingsUpdatedEvent += _checker_MappingsUpdated;

            _sensorCallback = sensorCallback;
            _sensorCallback.CalibrationStatusChangeEvent += _sensorCallback_CalibrationStatusChangeEvent;

            _dpiCallback = dpiCallback;
            _dpiCallback.DPIClutchEvent += _dpiCallback_DPIClutchEvent;
        }

        public bool Add(ref FeatureMode item) => false;
        public bool Delete(FeatureMode item) => false; 
        public bool Get(ref FeatureMode item) => false;
        /// <summary>
        /// Mode 2 makes sure a profile exists, restores sensor calibration and pushes the active
        /// profile to the hardware. Modes 3 and 4 are forwarded to the device layer. Mode 1 is
        /// accepted with no action. Any other mode is logged as a warning and still returns true.
        /// </summary>
        public bool Set(FeatureMode item)
        {
            bool retVal = true;

            switch (item.Mode)
            {
                case 2:
                {
                    int count = 0;
                    // If the count cannot be read, the case ends at once: no default profile is
                    // created and nothing is pushed.
                    if (_dataImpl?.Count(item.Device, ref count) != true)
                        break;

                    // When the store holds zero profiles, it gets a profile that carries only the
                    // device, so the push below has an active profile to read.
                    if (count <= 0)
                    {
                        Profile profile = new Profile() { Device = item.Device };

                        // Create default profile here if no profiles exist.
                        if (_dataImpl.Add(ref profile) == true && profile != null)
                        {
                            _logger.Info("Default profile added");
                            retVal = true;
                        }
                        else
                        {
                            _logger.Error("Failed to add default profile.");
                            retVal = false;
                        }
                    }

                    // Calibration is restored before the profile push, and the push result alone
                    // decides the return value of this case.
                    InitSensorCalibration(item.Device);

                    retVal = _p2d?.SetActiveProfileToDevice(item.Device) ?? false;
                    if (retVal == false)
                        _logger.Error("Failed active profile to device.");
                }
                break;
                
                case 3: // Driver mode.
                case 4: // Firmware mode.
                {
                    // The device layer receives the whole FeatureMode item, mode number included.
                    if (_deviceImpl?.Set(item) != true)
                        _logger.Error($"Failed to set {nameof(FeatureMode)} {item} to device");
                    else
                        _logger.Debug($"Device pid : {item.Device.Product_ID} now in {((item.Mode == 3) ? "driver" : "firmware")} mode");
                }
                break;

                case 1:
                    break;

                default:
                    _logger.Warn($"Mode {item.Mode} unsupported by device.");
                    break;
            }

            return retVal;
        }

        public bool Add(ref UISettings item)    => _dataImpl != null && _dataImpl.Add(ref item);
        public bool Delete(UISettings item)     => _dataImpl != null && _dataImpl.Delete(item);
        public bool Get(ref UISettings item)    => _dataImpl != null && _dataImpl.Get(ref item);
        public bool Set(UISettings item)        => _dataImpl != null && _dataImpl.Set(item);

        public bool Add(ref DPILimits item) => false;
        public bool Delete(DPILimits item)  => false;
        /// <summary>
        /// DPI limits are read from the device, not the store, and they cannot be written.
        /// </summary>
        public bool Get(ref DPILimits item) => _deviceImpl != null && _deviceImpl.Get(ref item);
        public bool Set(DPILimits item)     => false;

        public bool Add(ref LedPowerState item) => false;
        public bool Delete(LedPowerState item)  => false;
        public bool Get(ref LedPowerState item) => false;
        /// <summary>
        /// Power state goes only to the device and is not stored, so it cannot be read back through
        /// this resolver.
        /// </summary>
        public bool Set(LedPowerState item)     => _deviceImpl != null && _deviceImpl.Set(item);

        public bool Add(ref DefaultMappings item)       => false;
        public bool Delete(DefaultMappings item)        => false;
        public bool Get(ref DefaultMappings item)       => _dataImpl != null && _dataImpl.Get(ref item);
        public bool Set(DefaultMappings item)           => false;

        /// <summary>
        /// Surface add, delete, rename and get work on the store only. The device is involved only
        /// when calibration starts or stops.
        /// </summary>
        public bool AddSurface(Device device, ref Surface surface) => _dataImpl != null && _dataImpl.AddSurface(device, ref surface);
        public bool DeleteSurface(Device device, System.Guid guid) => _dataImpl != null && _dataImpl.DeleteSurface(device, guid);
        public bool RenameSurface(Device device, Surface surface)  => _dataImpl != null && _dataImpl.RenameSurface(device, surface);
        public bool GetSurface(Device device, ref Surface surface) => _dataImpl != null && _dataImpl.GetSurface(device, ref surface);
        /// <summary>
        /// The store records the start first. Enabling calibration on the device is ORed with that
        /// result, and the device start is then ANDed in. Example: store false and enable true give
        /// true, and a failing device start then makes the result false. Without a device layer the
        /// store's result is returned.
        /// </summary>
        public bool StartCalibration(Device device, SurfaceID surface, System.Guid guid)
        {
            bool retVal = false;

            if (_dataImpl != null) retVal  = _dataImpl.StartCalibration(device, surface, guid);
            if (_deviceImpl != null)
            {
                retVal  = _deviceImpl.EnableSensorCalibration(device, true) || retVal;
                retVal  = retVal && _deviceImpl.StartCalibration(device, surface, guid);
            }

            return retVal;
        }

        public bool StopCalibration(Device device)
        {
            bool retVal = false;

            // Only the device is told to stop. The stored state becomes Off only in the Stopped
            // branch of the calibration status handler.
            if (_deviceImpl != null) retVal  = _deviceImpl.StopCalibration(device);
            return retVal;
        }

        public bool Add(ref Contract.SensorCalibrationLib.SensorCalibration item) => _dataImpl != null && _dataImpl.Add(ref item);
        public bool Delete(Contract.SensorCalibrationLib.SensorCalibration item)  => _dataImpl != null && _dataImpl.Delete(item);
        public bool Get(ref Contract.SensorCalibrationLib.SensorCalibration item) 
        {
            // The result starts as true, so with both back ends missing the call succeeds with the
            // item untouched. The store reads into the item first and the device gets the same
            // item afterwards. A device success makes the result true even if the store failed.
            bool retVal = true;

            if (_dataImpl != null)  retVal  = _dataImpl.Get(ref item);
            if (_deviceImpl != null)  retVal  = _deviceImpl.Get(ref item) || retVal;

            return retVal;
        }

        /// <summary>
        /// Both back ends are required, otherwise the result is false. For the Off state,
        /// calibration is disabled on the device before storing, and the method returns right after
        /// the store. For any other state the item is reloaded from the store, so its surface list
        /// and active surface GUID are the stored ones. The active surface is then applied to the
        /// device if it is calibrated.
        /// </summary>
        public bool Set(Contract.SensorCalibrationLib.SensorCalibration item)
        {
            bool retVal = false;

            if (_dataImpl != null && _deviceImpl != null)
            {
                Device device = item.Device;
                if (item.State == (uint)SensorCalibrationState.Off)
                    retVal = _deviceImpl.EnableSensorCalibration(device, false);
                retVal = _dataImpl.Set(item) || retVal;

                if (item.State == (uint)SensorCalibrationState.Off)
                    return retVal;

                retVal  = retVal && _dataImpl.Get(ref item);

                // FindIndex gives -1 when no surface has the active GUID, and then nothing is sent
                // to the device.
                int index = item.Surfaces.FindIndex((c) => { return c.Id.Equals(item.ActiveSurfaceGuid); });
                if (index >= 0 && item.Surfaces[index].IsCalibrated == true)
                {
                    // For a custom surface, the stored Pixart calibration entry with the active
                    // GUID is fetched, tagged with the surface ID, and sent together with the
                    // item's lift-off value.
                    if (item.Surfaces[index].SurfaceID == SurfaceID.Surface_Custom)
                    {
                        PixartCalibrationData data = null;

                        PixartCalibration total = new PixartCalibration() { Device = device };
                        retVal = total != null && _dataImpl.GetCalibrationData(ref total);

                        int index2 = total.CustomCalibrationData.FindIndex((c) => { return c.Id.Equals(item.ActiveSurfaceGuid); });
                        if (index2 >= 0)
                            data = total.CustomCalibrationData[index2];

                        // If no stored entry matches, calibration is neither enabled nor sent, and
                        // the result is that of reading the calibration data.
                        if (data != null)
                        {
                            data.SurfaceID = item.Surfaces[index].SurfaceID;
                            retVal  = _deviceImpl.EnableSensorCalibration(device, true);
                            retVal  = retVal && _deviceImpl.SetSensorCalibration(device, item.LiftOff, data);
                        }
                    }
                    else if (item.Surfaces[index].SurfaceID > 0)
                    {
                        // Any other surface with a non-zero ID is sent as the whole
                        // SensorCalibration item after calibration is enabled. A zero ID leaves
                        // the device unchanged.
                        retVal = _deviceImpl.EnableSensorCalibration(device, true);
                        retVal = retVal && _deviceImpl.Set(item);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Replays the stored calibration onto the device when mode 2 is set. It uses the same Off,
        /// custom-surface and other-surface branches as Set, but reads the item only from the
        /// store. If a back end is missing or the item cannot be read, the device is left as it is
        /// and nothing is logged.
        /// </summary>
        private void InitSensorCalibration(Device device)
        {
            if (_dataImpl != null && _deviceImpl != null)
            {
                SensorCalibration item = new SensorCalibration() { Device = device };
                if (_dataImpl.Get(ref item))
                {
                    bool retVal = false;

                    // The Off state only disables calibration, then returns without logging,
                    // whatever the device answered.
                    if (item.State == (uint)SensorCalibrationState.Off)
                        retVal = _deviceImpl.EnableSensorCalibration(device, false);
                    if (item.State == (uint)SensorCalibrationState.Off)
                        return;

                    int index = item.Surfaces.FindIndex((c) => { return c.Id.Equals(item.ActiveSurfaceGuid); });
                    if (index >= 0 && item.Surfaces[index].IsCalibrated == true)
                    {
                        if (item.Surfaces[index].SurfaceID == SurfaceID.Surface_Custom)
                        {
                            PixartCalibrationData data = null;

                            PixartCalibration total = new PixartCalibration() { Device = device };
                            retVal = total != null && _dataImpl.GetCalibrationData(ref total);

                            int index2 = total.CustomCalibrationData.FindIndex((c) => { return c.Id.Equals(item.ActiveSurfaceGuid); });
                            if (index2 >= 0)
                                data = total.CustomCalibrationData[index2];

                            if (data != null)
                            {
                                data.SurfaceID = item.Surfaces[index].SurfaceID;
                                retVal = _deviceImpl.EnableSensorCalibration(device, true);
                                retVal = retVal && _deviceImpl.SetSensorCalibration(device, item.LiftOff, data);
                            }
                        }
                        else if (item.Surfaces[index].SurfaceID > 0)
                        {
                            retVal = _deviceImpl.EnableSensorCalibration(device, true);
                            retVal = retVal && _deviceImpl.Set(item);
                        }
                    }

                    if (retVal == false)
                        _logger.Error($"InitSensorCalibration: Failed to init sensor calibration.");
                }
            }
        }

        private void _sensorCallback_CalibrationStatusChangeEvent(long handle, CalibrationStatus status, object data)
        {
            // Only the Started and Stopped statuses are handled, and only for a handle that
            // belongs to one of this configurator's devices. The device's stored calibration is
            // loaded first because both branches build on it.
            if (_dataImpl == null || _deviceImpl == null || 
                    (status != CalibrationStatus.Stopped && status != CalibrationStatus.Started) ||
                     Configurator == null)
                return;

            Device device = Configurator.Devices.FirstOrDefault((c) => { return c.Handle == handle; });
            if (device == null)
                return;

            SensorCalibration calibration = new SensorCalibration(); calibration.Device = device;
            _dataImpl.Get(ref calibration);

            if (status == CalibrationStatus.Started)
            {
                // A payload that is not Pixart data but is the integer 22 is replaced by
                // calibration data for the active surface, with that surface's ID and Param7 set
                // to 1. A Pixart payload is used as it is.
                if (!(data is PixartCalibrationData) && (int)data == 22)
                {
                    data = new PixartCalibrationData()
                    {
                        Id = calibration.ActiveSurfaceGuid,
                        SensorData = new PixartSensorData() { Param7 = 1 },
                        SurfaceID = calibration.Surfaces.Find(c => { return c.Id == calibration.ActiveSurfaceGuid; }).SurfaceID
                    };
                }

                // The store and then the device receive the same data, together with the stored
                // lift-off value.
                _dataImpl.SetSensorCalibration(device, calibration.LiftOff, data as PixartCalibrationData);
                _deviceImpl.SetSensorCalibration(device, calibration.LiftOff, data as PixartCalibrationData);
            }
            else if (status == CalibrationStatus.Stopped)
            {
                // Stopping resets the stored state to Off with standard lift-off, stores it, and
                // then disables calibration on the device.
                calibration.State = (uint) SensorCalibrationState.Off; calibration.LiftOff = (uint) LiftOffDistance.Standard;
                _dataImpl.Set(calibration);
                _deviceImpl.EnableSensorCalibration(device, false);
            }
        }

        /// <summary>
        /// Count, GetAt, Rename, Get, Duplicate and Import touch only the store. Add, Delete and
        /// Set also push the active profile to the device.
        /// </summary>
        public bool Count(Device device, ref int item) => _dataImpl != null && _dataImpl.Count(device, ref item);
        public bool GetAt(int index, ref Profile item) => _dataImpl != null && _dataImpl.GetAt(index, ref item);
        public bool Rename(Profile item) => _dataImpl != null && _dataImpl.Rename(item);

        public bool Add(ref Profile item) 
        {
            bool retVal = false;
                           
            if (_dataImpl != null)  retVal = _dataImpl.Add(ref item);
            // The push runs even if adding to the store failed. The result is true when either
            // step succeeded, for example store false and push true gives true.
            if (_p2d != null)       retVal = _p2d.SetActiveProfileToDevice(item.Device) || retVal;
            
            return retVal;
        }

        public bool Delete(Profile item) 
        {
            bool retVal = false;
            
            if (_dataImpl != null)  retVal = _dataImpl.Delete(item);
            // After the store deletes the profile, the device's stored active profile is pushed to
            // the hardware again.
            if (_p2d != null)       retVal = _p2d.SetActiveProfileToDevice(item.Device);

            return retVal;
        }

        public bool Get(ref Profile item) => _dataImpl != null && _dataImpl.Get(ref item);
        public bool Set(Profile item) 
        { 
            bool retVal = false;
           
            if (_dataImpl != null) retVal = _dataImpl.Set(item);
            // After storing, the active profile of the item's device is pushed again. The result
            // is true if either step succeeded.
            if (_p2d != null) retVal      = _p2d.SetActiveProfileToDevice(item.Device) || retVal;
            
            return retVal;
        }

        public bool Duplicate(ref Profile item) 
        { 
            bool retVal = false;
            
            // Duplicating only stores a copy, and nothing is pushed to the device.
            if (_dataImpl != null) retVal = _dataImpl.Duplicate(ref item);

            return retVal;
        }

        public bool Import(ref Profile item) => _dataImpl != null && _dataImpl.Import(ref item);


        public bool Add(ref PollingRate item) => false;

        public bool Delete(PollingRate item) => false;

        public bool Get(ref PollingRate item) => _dataImpl != null && _dataImpl.Get(ref item);

        /// <summary>
        /// The device is written first, then the store, and the result is true when either
        /// succeeds. Example: device false and store true returns true, so a true result does not
        /// prove the hardware changed.
        /// </summary>
        public bool Set(PollingRate item)
        {
            bool retVal = false;

            if (_deviceImpl != null) retVal = _deviceImpl.Set(item);
            if (_dataImpl != null)   retVal = _dataImpl.Set(item) || retVal;

            return retVal;
        }
        
        public bool Add(ref DPI item) => false;
        public bool Delete(DPI item) => false;
        public bool Get(ref DPI item) => _dataImpl != null && _dataImpl.Get(ref item);

        public bool Set(DPI item)
        {
            bool retVal = false;

            // While the sensitivity clutch is held, the write is refused before either back end is
            // touched, so neither the device nor the store changes.
            if (_isDPIClutchDown)
            {
                _logger.Error($"Ignoring set of DPI as Sensitivty clutch is active");
                return retVal;
            }

            if (_deviceImpl != null) retVal = _deviceImpl.Set(item);
            if (_dataImpl != null)   retVal = _dataImpl.Set(item) || retVal;

            return retVal;
        }

        public bool Add(ref DPIStages item) => false;
        public bool Delete(DPIStages item) => false;

        public bool Get(ref DPIStages item) => _dataImpl != null && _dataImpl.Get(ref item);

        public bool Set(DPIStages item)
        {
            bool retVal = false;

            // Uses the same clutch guard as Set(DPI), so stages stay as they are while the clutch
            // is held.
            if (_isDPIClutchDown)
            {
                _logger.Error($"Ignoring set of DPIStages as Sensitivty clutch is active");
                return retVal;
            }

            if (_deviceImpl != null) retVal = _deviceImpl.Set(item);
            if (_dataImpl != null)   retVal = _dataImpl.Set(item) || retVal;

            return retVal;
        }
        public bool Add(ref LedBrightness item) => false;
        public bool Delete(LedBrightness item) => false;

        public bool Get(ref LedBrightness item) => _dataImpl != null && _dataImpl.Get(ref item);

        /// <summary>
        /// Uses the same device-then-store order and the same either-succeeds result as
        /// Set(PollingRate).
        /// </summary>
        public bool Set(LedBrightness item)
        {
            bool retVal = false;

            if (_deviceImpl != null) retVal = _deviceImpl.Set(item);
            if (_dataImpl != null)   retVal = _dataImpl.Set(item) || retVal;

            return retVal;
        }

        public bool Add(ref LedPowerSettings item) => false;
        public bool Delete(LedPowerSettings item) => false;

        public bool Get(ref LedPowerSettings item) => _dataImpl != null && _dataImpl.Get(ref item);
        /// <summary>
        /// Power settings are written to the store only.
        /// </summary>
        public bool Set(LedPowerSettings item) => _dataImpl != null && _dataImpl.Set(item);

        public bool Add(ref Mappings item) => false;
        public bool Delete(Mappings item) => false;

        public bool Get(ref Mappings item) => _dataImpl != null && _dataImpl.Get(ref item);
        public bool Set(Mappings item)
        {
            bool retVal = false;

            // Mappings follow the device-then-store order, and either success makes the result
            // true.
            if (_deviceImpl != null) retVal = _deviceImpl.Set(item);
            if (_dataImpl != null)   retVal = _dataImpl.Set(item) || retVal;

            return retVal;
        }

        /// <summary>
        /// Mapping state goes only to the device and has no store entry, so it is not part of the
        /// profile replay.
        /// </summary>
        public bool Set(MappingState item)
        {
            bool retVal = false;
            if (_deviceImpl != null) retVal = _deviceImpl.Set(item);
            return retVal;
        }

        /// <summary>
        /// A non-zero handle that matches no connected device returns at once. Otherwise the device
        /// with that handle, or for handle 0 the first device with this model's product ID, gets
        /// the changed mappings, and only when the changed list is not empty.
        /// </summary>
        private void _checker_MappingsUpdated(long handle)
        {
            Device device = null;
            if (handle != 0)
            {
                device = Configurator.Devices.FirstOrDefault(d => d.Handle == handle);
                if (device == null)
                    return;
            }

            device = device ?? Configurator.Devices.FirstOrDefault(d => d.Product_ID == Configurator.DeviceInstance.Product_ID);
            if (device != null)
            {
                Mappings mapping = new Mappings() { Device = device };
                if (_dataImpl.MappingsChanged(ref mapping))
                {
                    if (mapping.MappingList.Count > 0)
                    {
                        // Only the device receives the changed mappings; the store is not written
                        // here.
                        if (_deviceImpl.Set(mapping) == false)
                            _logger.Error("Failed to set updated mappings to device.");
                    }
                }
            }
        }

        /// <summary>
        /// The handle must match a connected device of this configurator, but the flag it sets is
        /// shared by all of them. A key-down sets the flag and a key-up clears it, which re-allows
        /// DPI and DPIStages writes.
        /// </summary>
        private void _dpiCallback_DPIClutchEvent(long handle, uint x, uint y, bool isKeyDown)
        {
            if (_deviceImpl == null)
                return;

            Device device = Configurator.Devices.FirstOrDefault(d => d.Handle == handle);
            if (device == null)
                return;
            _isDPIClutchDown = isKeyDown;
        }
    }
}
