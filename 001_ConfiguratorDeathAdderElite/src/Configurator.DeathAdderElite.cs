/*
 * Sends feature requests for one mouse to per-product device resolvers that are chosen once, when
 * the object is built. For each feature, the constructor picks the resolver whose Id matches the
 * device's Product_ID and falls back to one whose Id is the default value; if neither exists, it
 * logs an error and leaves the field null. Each supported operation checks its resolver field and
 * forwards the call, logging and returning false on failure or when the resolver is missing.
 * Unsupported operations return false without touching any resolver. Setting mappings also
 * registers the mapping list with the callback manager before the mappings are sent to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DeviceCallbacks;
using Common.Internal;
using Common.MappingsLib;
using Common.PixartSensorCalibrationDataLib;
using Common.SensorCalibrationLib;
using Configurator.DeathAdderElite;
using Contract.Common;
using Contract.DPILib;
using Contract.DPILimitsLib;
using Contract.DPIStagesLib;
using Contract.Feature.Mode;
using Contract.LedBrightnessLib;
using Contract.LedPowerStateLib;
using Contract.MappingsLib;
using Contract.MappingStateLib;
using Contract.PollingRateLib;
using Contract.SensorCalibrationLib;

namespace Configurator.DeathAdderElite
{
    /// <summary>
    /// One object answers many resolver interfaces, and C# picks the overload from the item type,
    /// so adding a feature means adding an interface, a field, a constructor lookup and an overload
    /// for each of its operations.
    /// </summary>
    public class DeviceDeathAdderEliteFeatureImpl :
        IFeatureResolver<FeatureMode>,
        IFeatureResolver<DPILimits>,
        IFeatureResolver<LedPowerState>,
        ISensorCalibrationResolver,
        IFeatureResolver<SensorCalibration>,
        IFeatureResolver<PollingRate>,
        IFeatureResolver<DPI>,
        IFeatureResolver<DPIStages>,
        IFeatureResolver<LedBrightness>,
        IMappingsResolver,
        IFeatureResolver<Mappings>
    {
        /// <summary>
        /// The same logger as the constructor's logger parameter; every failure path writes to it
        /// before returning false.
        /// </summary>
        private readonly ITextLogger _logger;
        /// <summary>
        /// Only Set(Mappings) uses this; if it is null, that method fails even when a mappings
        /// resolver exists.
        /// </summary>
        private readonly IMappingCallbackManager _cbManager;
        /// <summary>
        /// This and the other resolver fields may be null after construction, and every forwarding
        /// method checks its field before use.
        /// </summary>
        private readonly IDeviceFeatureResolver<FeatureMode> _featureModeResolver;
        private readonly IDeviceFeatureResolver<DPILimits> _dpiLimitsResolver;
        private readonly IDeviceFeatureResolver<LedPowerState> _ledPowerStateResolver;
        /// <summary>
        /// This single Pixart-typed resolver serves both the calibration start, stop, enable and
        /// raw-data calls and the Get and Set of SensorCalibration items.
        /// </summary>
        private readonly IDeviceSensorCalibrationResolver_Pixart<PixartCalibrationData>
            _sensorCalibrationResolver;
        private readonly IDeviceFeatureResolver<PollingRate> _pollingRateResolver;
        private readonly IDeviceFeatureResolver<DPI> _dpiResolver;
        private readonly IDeviceFeatureResolver<DPIStages> _dpiStagesResolver;
        private readonly IDeviceFeatureResolver<LedBrightness> _ledBrightnessResolver;
        /// <summary>
        /// Serves both Set(Mappings) and Set(MappingState); the surface methods never reach it.
        /// </summary>
        private readonly IDeviceMappingsResolver _mappingResolver;

        /// <summary>
        /// The device is read only for Product_ID and is not stored. Each resolver sequence may be
        /// enumerated twice, once for the product match and once for the fallback.
        /// </summary>
        public DeviceDeathAdderEliteFeatureImpl(ITextLogger logger,
            DeathAdderEliteDeviceInstance device,
            IMappingCallbackManager cbManager,
            IEnumerable<IDeviceFeatureResolver<FeatureMode>> featureModeResolvers,
            IEnumerable<IDeviceFeatureResolver<DPILimits>> dpiLimitsResolvers,
            IEnumerable<IDeviceFeatureResolver<LedPowerState>> ledPowerStatesResolvers,
            IEnumerable<IDeviceSensorCalibrationResolver_Pixart<PixartCalibrationData>>
                sensorCalibrationResolvers,
            IEnumerable<IDeviceFeatureResolver<PollingRate>> pollingRateResolvers,
            IEnumerable<IDeviceFeatureResolver<DPI>> dpiResolvers,
            IEnumerable<IDeviceFeatureResolver<DPIStages>> dpiStagesResolvers,
            IEnumerable<IDeviceFeatureResolver<LedBrightness>> ledBrightnessResolvers,
            IEnumerable<IDeviceMappingsResolver> mappingResolvers)
        {
            _logger = logger;
            _cbManager = cbManager;
            // FirstOrDefault keeps the first match, so if two resolvers share an Id, the later one
            // is ignored. For example, given resolvers with Ids 5 and the default and a device
            // Product_ID of 7, the first lookup finds nothing and the default one is used. If
            // Product_ID itself equals the default, both lookups return the same resolver.
            _featureModeResolver = featureModeResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                                featureModeResolvers
                                    .FirstOrDefault(resolver => resolver.Id == default);

            _dpiLimitsResolver = dpiLimitsResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ?? dpiLimitsResolvers
                .FirstOrDefault(resolver => resolver.Id == default);

            _ledPowerStateResolver = ledPowerStatesResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                                     ledPowerStatesResolvers
                                         .FirstOrDefault(resolver => resolver.Id == default);

            _sensorCalibrationResolver = sensorCalibrationResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                                         sensorCalibrationResolvers
                                             .FirstOrDefault(resolver => resolver.Id == default);

            _pollingRateResolver = pollingRateResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ?? pollingRateResolvers
                .FirstOrDefault(resolver => resolver.Id == default);

            _dpiResolver = dpiResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ?? dpiResolvers
                .FirstOrDefault(resolver => resolver.Id == default);

            _dpiStagesResolver = dpiStagesResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ?? dpiStagesResolvers
                .FirstOrDefault(resolver => resolver.Id == default);

            _ledBrightnessResolver = ledBrightnessResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                                     ledBrightnessResolvers
                                         .FirstOrDefault(resolver => resolver.Id == default);

            _mappingResolver = mappingResolvers
                .FirstOrDefault(resolver => resolver.Id == device.Product_ID) ?? mappingResolvers
                .FirstOrDefault(resolver => resolver.Id == default);

            // A missing resolver is only logged, not thrown, so construction always finishes and
            // the matching calls fail later with their own "is null" error.
            if (_featureModeResolver == null)
                logger.Error("Device feature mode resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_dpiLimitsResolver == null)
                logger.Error("Device dpi limits resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_ledPowerStateResolver == null)
                logger.Error("Device led power state resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_sensorCalibrationResolver == null)
                logger.Error("Device sensor calibration resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_pollingRateResolver == null)
                logger.Error("Device pollingRate resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_dpiResolver == null)
                logger.Error("Device dpi resolver resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_dpiStagesResolver == null)
                logger.Error("Device dpi stages resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_ledBrightnessResolver == null)
                logger.Error("Device led brightness resolver unavailable for device {0}.",
                    device.Product_ID);

            if (_mappingResolver == null)
                logger.Error("Device mappings resolver unavailable for device {0}.",
                    device.Product_ID);
        }

        // What the device does not do: settings are stored elsewhere and only set on the device,
        // the limits are only read from it, and surfaces live in storage alone.
        public bool Add(ref FeatureMode item) => false;
        public bool Delete(FeatureMode item) => false;
        public bool Get(ref FeatureMode item) => false;

        /// <summary>
        /// DPILimits can be read through Get but not written, the reverse of FeatureMode and
        /// LedPowerState.
        /// </summary>
        public bool Add(ref DPILimits item) => false;
        public bool Delete(DPILimits item) => false;
        public bool Set(DPILimits item) => false;

        public bool Add(ref LedPowerState item) => false;
        public bool Delete(LedPowerState item) => false;
        public bool Get(ref LedPowerState item) => false;

        /// <summary>
        /// All four surface calls ignore their arguments and report failure.
        /// </summary>
        public bool AddSurface(Device device, ref Surface surface) => false;
        public bool DeleteSurface(Device device, Guid guid) => false;
        public bool RenameSurface(Device device, Surface surface) => false;
        public bool GetSurface(Device device, ref Surface surface) => false;

        /// <summary>
        /// Add and Delete are refused here, while Get and Set are forwarded further down.
        /// </summary>
        public bool Add(ref SensorCalibration item) => false;
        public bool Delete(SensorCalibration item) => false;

        public bool Add(ref PollingRate item) => false;
        public bool Delete(PollingRate item) => false;
        public bool Get(ref PollingRate item) => false;

        public bool Add(ref DPI item) => false;
        public bool Delete(DPI item) => false;
        public bool Get(ref DPI item) => false;

        public bool Add(ref DPIStages item) => false;
        public bool Delete(DPIStages item) => false;
        public bool Get(ref DPIStages item) => false;

        public bool Add(ref LedBrightness item) => false;
        public bool Delete(LedBrightness item) => false;
        public bool Get(ref LedBrightness item) => false;

        public bool Add(ref Mappings item) => false;
        public bool Delete(Mappings item) => false;
        public bool Get(ref Mappings item) => false;

        /// <summary>
        /// The brace-less nested if means a null item skips the resolver and falls through to
        /// return true, so null counts as success and nothing is sent. Only a non-null item that
        /// the resolver rejects returns false. The same shape is repeated in the later Set
        /// overloads for PollingRate, DPI, DPIStages, LedBrightness, Mappings and MappingState, and
        /// in Get for DPILimits.
        /// </summary>
        public bool Set(FeatureMode item)
        {
            if (_featureModeResolver != null)
            {
                if (item != null)
                    if (!_featureModeResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using device _featureModeResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _featureModeResolver is null");

            return false;
        }

        /// <summary>
        /// The item goes by reference, so whatever the resolver writes into it reaches the caller.
        /// The error message formats the item after the call, so it shows the resolver's output,
        /// not the input. A null item returns true unfilled.
        /// </summary>
        public bool Get(ref DPILimits item)
        {
            if (_dpiLimitsResolver != null)
            {
                if (item != null)
                    if (!_dpiLimitsResolver.Get(ref item))
                    {
                        _logger.Error($"Failed to get using device _dpiLimitsResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _dpiLimitsResolver is null");

            return false;
        }

        /// <summary>
        /// Follows the same null-item rule as Set(FeatureMode): null returns true and is never
        /// sent.
        /// </summary>
        public bool Set(LedPowerState item)
        {
            if (_ledPowerStateResolver != null)
            {
                if (item != null)
                    if (!_ledPowerStateResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using device _ledPowerState: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _ledPowerState is null");

            return false;
        }

        /// <summary>
        /// Arguments are not checked here; device, surface and guid go to the resolver unchanged,
        /// and its bool result becomes the return value.
        /// </summary>
        public bool StartCalibration(Device device, SurfaceID surface, Guid guid)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.StartCalibration(device, surface, guid))
                {
                    _logger.Error("Failed to start using device _sensorCalibrationResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("device _sensorCalibrationResolver is null");

            return false;
        }

        /// <summary>
        /// Pass-through like StartCalibration; only the device is needed to stop.
        /// </summary>
        public bool StopCalibration(Device device)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.StopCalibration(device))
                {
                    _logger.Error("Failed to stop using device _sensorCalibrationResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("device _sensorCalibrationResolver is null");

            return false;
        }

        /// <summary>
        /// bState is forwarded unchanged, so one method handles both enabling and disabling, and
        /// its error message covers both.
        /// </summary>
        public bool EnableSensorCalibration(Device device, bool bState)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.EnableSensorCalibration(device, bState))
                {
                    _logger.Error(
                        "Failed to enable/disable sensor calibration using device _sensorCalibrationResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");

            return false;
        }

        /// <summary>
        /// liftOff and data go to the resolver as given; no range or null check happens at this
        /// level.
        /// </summary>
        public bool SetSensorCalibration(Device device, uint liftOff, PixartCalibrationData data)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.SetSensorCalibration(device, liftOff, data))
                {
                    _logger.Error(
                        "Failed to set sensor calibration using device _sensorCalibrationResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");

            return false;
        }

        /// <summary>
        /// Unlike the other getters, there is no item null check, so a null reference is still
        /// passed to the resolver and the result depends on it alone.
        /// </summary>
        public bool Get(ref SensorCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.Get(ref item))
                {
                    _logger.Error("Failed to get sensor calibration using device _sensorCalibrationResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");

            return false;
        }

        /// <summary>
        /// Same as Get above: the item goes to the resolver even when null, with no short-cut to
        /// true.
        /// </summary>
        public bool Set(SensorCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.Set(item))
                {
                    _logger.Error("Failed to set sensor calibration using device _sensorCalibrationResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");

            return false;
        }

        /// <summary>
        /// Null item returns true without contacting the resolver; otherwise the resolver's result
        /// decides.
        /// </summary>
        public bool Set(PollingRate item)
        {
            if (_pollingRateResolver != null)
            {
                if (item != null)
                    if (!_pollingRateResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using device _pollingRateResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _pollingRateResolver is null");

            return false;
        }

        /// <summary>
        /// Same forwarding and null-item rule as the other Set overloads.
        /// </summary>
        public bool Set(DPI item)
        {
            if (_dpiResolver != null)
            {
                if (item != null)
                    if (!_dpiResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using device _dpiResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _dpiResolver is null");

            return false;
        }

        /// <summary>
        /// The whole DPIStages object goes to the resolver in one call; no per-stage checks happen
        /// here.
        /// </summary>
        public bool Set(DPIStages item)
        {
            if (_dpiStagesResolver != null)
            {
                if (item != null)
                    if (!_dpiStagesResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using device _dpiStagesResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _dpiStagesResolver is null");

            return false;
        }

        /// <summary>
        /// Null item is treated as success; a non-null item fails only if the resolver rejects it.
        /// </summary>
        public bool Set(LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                if (item != null)
                    if (!_ledBrightnessResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using device _ledBrightnessResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _ledBrightnessResolver is null");

            return false;
        }

        /// <summary>
        /// Both the resolver and the callback manager must be present, or the call logs and returns
        /// false. Registration runs before the device Set, so the mapping list is already
        /// registered even if the resolver then rejects the item.
        /// </summary>
        public bool Set(Mappings item)
        {
            // When only _cbManager is null, the error below still names _mappingResolver.
            if (_mappingResolver != null && _cbManager != null)
            {
                if (item != null)
                    _cbManager.Register(item.MappingList);

                if (item != null)
                    if (!_mappingResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using device _mappingResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("device _mappingResolver is null");

            return false;
        }

        /// <summary>
        /// Unlike Set(Mappings), this neither needs nor uses the callback manager, so it works even
        /// when _cbManager is null.
        /// </summary>
        public bool Set(MappingState item)
        {
            if (_mappingResolver != null)
            {
                if (item != null)
                    if (!_mappingResolver.Set(item))
                    {
                        _logger.Error($"Failed to set using data _mappingResolver: {item}");

                        return false;
                    }

                return true;
            }

            _logger.Error("data _mappingResolver is null");

            return false;
        }
    }
}
