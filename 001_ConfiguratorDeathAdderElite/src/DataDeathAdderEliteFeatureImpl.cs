/*
 * Routes settings requests for one mouse model to a storage backend chosen per feature. The
 * constructor picks, for each feature, the injected backend whose Id matches the device's
 * Product_ID, falls back to the one with Id 0, and logs any feature left without one. Most methods
 * then check their backend, forward the call and log a failure. The profile operations fan out to
 * the per-profile features, so creating, importing, renaming or duplicating a profile also touches
 * polling rate, DPI, DPI stages, LED and mappings records. Reading mappings checks them against
 * the device defaults and writes back a repaired list when the checker reports a mismatch.
 */
using Common.Internal;
using Common.ProfileLib;
using Common.SensorCalibrationLib;
using Common.MappingsLib;
using Common.PixartSensorCalibrationDataLib;
using Contract.DefaultMappingsLib;
using Contract.DPIStagesLib;
using Contract.Common;
using Contract.DPILib;
using Contract.MappingsLib;
using Contract.LedBrightnessLib;
using Contract.LedPowerSettingsLib;
using Contract.SensorCalibrationLib;
using Contract.PollingRateLib;
using Contract.UISettingsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Configurator.DeathAdderElite
{
    /// <summary>
    /// Implements one resolver interface per feature by forwarding to a backend held in a field.
    /// The sensor-calibration backend serves both ISensorCalibrationResolver and
    /// IFeatureResolver&lt;SensorCalibration&gt;. The profile and mappings interfaces add
    /// operations beyond Add, Delete, Get and Set. Each backend field is assigned once in the
    /// constructor and may stay null, which is why the methods test their backend before use and
    /// report false instead of calling it.
    /// </summary>
    public class DataDeathAdderEliteFeatureImpl : IFeatureResolver<DefaultMappings>, IFeatureResolver<UISettings>,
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
        /// Receives the error messages written when a backend is missing or reports failure;
        /// callers learn of a failure only through the bool result, with the detail left in this
        /// log.
        /// </summary>
        private readonly ITextLogger _logger;
        /// <summary>
        /// Compares stored mappings with the device defaults. Used only by Get(ref Mappings) and
        /// MappingsChanged, which both return false without reading anything when it is null.
        /// </summary>
        private readonly IMappingsChecker _checker;
        /// <summary>
        /// Backend for default mappings. Besides its own Add, Delete, Get and Set wrappers, it
        /// supplies the reference list that stored mappings are validated against when they are
        /// read.
        /// </summary>
        private readonly IDataFeatureResolver<DefaultMappings> _defaultMappingsResolver;
        /// <summary>
        /// Calibration backend typed to PixartCalibrationData and PixartCalibration. The surface
        /// operations, the calibration-data calls and the generic SensorCalibration Add, Delete,
        /// Get and Set all go through this one field.
        /// </summary>
        private readonly IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration> _sensorCalibrationResolver;
        private readonly IDataFeatureResolver<UISettings> _uiSettingsResolver;
        /// <summary>
        /// Profile backend. The profile operations call it first and, where it succeeds, update the
        /// per-feature records through this class's own overloads.
        /// </summary>
        private readonly IDataProfileResolver _profileResolver;
        /// <summary>
        /// This field and the ones down to _mappingResolver hold the per-profile settings that Add,
        /// Import, Rename and Duplicate of a Profile go through one by one.
        /// </summary>
        private readonly IDataFeatureResolver<PollingRate> _pollingRateResolver;
        private readonly IDataFeatureResolver<DPI> _dpiResolver;
        private readonly IDataFeatureResolver<DPIStages> _dpiStagesResolver;
        private readonly IDataFeatureResolver<LedBrightness> _ledBrightnessResolver;
        private readonly IDataFeatureResolver<LedPowerSettings> _ledPowerSettingsResolver;
        /// <summary>
        /// Backend for stored mappings; it also receives MappingState values through a separate Set
        /// overload.
        /// </summary>
        private readonly IDataMappingsResolver _mappingResolver;

        /// <summary>
        /// The device is read only for its Product_ID, during backend selection and in one log
        /// message; it is not stored. Each collection may hold backends for several products, and
        /// the enumeration order decides the winner when two share the same Id.
        /// </summary>
        public DataDeathAdderEliteFeatureImpl(ITextLogger logger,
                                      DeathAdderEliteDeviceInstance device,
                                      IMappingsChecker checker,
                                      IEnumerable<IDataFeatureResolver<DefaultMappings>> defaultMappingsResolvers,
                                      IEnumerable<IDataFeatureResolver<UISettings>> uiSettingsResolvers,
                                      IEnumerable<IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration>> sensorCalibrationResolvers,
                                      IEnumerable<IDataProfileResolver> profileResolvers,
                                      IEnumerable<IDataFeatureResolver<PollingRate>> pollingRateResolvers,
                                      IEnumerable<IDataFeatureResolver<DPI>> dpiResolvers,
                                      IEnumerable<IDataFeatureResolver<DPIStages>> dpiStagesResolvers,
                                      IEnumerable<IDataFeatureResolver<LedBrightness>> ledBrightnessResolvers,
                                      IEnumerable<IDataFeatureResolver<LedPowerSettings>> ledPowerSettingsResolvers,
                                      IEnumerable<IDataMappingsResolver> mappingResolvers)
        {
            // Logger and checker are stored as given. A null checker is not reported here, but it
            // makes the mapping reads return false later.
            _logger = logger;
            _checker = checker;

            // Selection rule repeated for each feature: the first backend whose Id equals the
            // product id, otherwise the first with Id 0, otherwise null. For example, a collection
            // holding backends with Id 0 and with the product id yields the product-specific one
            // whatever its position; with only Id 0 present that one is used. The sequence is
            // enumerated a second time only when the first lookup finds nothing.
            _defaultMappingsResolver = defaultMappingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_defaultMappingsResolver == null)
                _defaultMappingsResolver = defaultMappingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // Same product-then-zero lookup for UI settings; the UI wrappers below behave
            // differently from the others when the backend exists but fails.
            _uiSettingsResolver = uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_uiSettingsResolver == null)
                _uiSettingsResolver = uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // Same lookup for the calibration backend; its missing-backend message below is the
            // only one that includes the product id.
            _sensorCalibrationResolver = sensorCalibrationResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_sensorCalibrationResolver == null)
                _sensorCalibrationResolver = sensorCalibrationResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // Same lookup for profiles; a null result here makes every profile operation return
            // false, including the fan-out to feature records.
            _profileResolver = profileResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_profileResolver == null)
                _profileResolver = profileResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _pollingRateResolver = pollingRateResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_pollingRateResolver == null)
                _pollingRateResolver = pollingRateResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _dpiResolver = dpiResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_dpiResolver == null)
                _dpiResolver = dpiResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _dpiStagesResolver = dpiStagesResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_dpiStagesResolver == null)
                _dpiStagesResolver = dpiStagesResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledBrightnessResolver = ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_ledBrightnessResolver == null)
                _ledBrightnessResolver = ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledPowerSettingsResolver = ledPowerSettingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_ledPowerSettingsResolver == null)
                _ledPowerSettingsResolver = ledPowerSettingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // Mappings backend chosen last; Get(ref Mappings) and MappingsChanged need this, the
            // default-mappings backend and the checker all present.
            _mappingResolver = mappingResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_mappingResolver == null)
                _mappingResolver = mappingResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // Missing backends are reported together after selection, so one construction may log
            // several errors. Construction still completes, and each affected method returns false
            // when called.
            if (_defaultMappingsResolver == null)
                logger.Error("Data default mappings resolver unavailable.");

            if (_uiSettingsResolver == null)
                logger.Error("Data uiSettings resolver unavailable.");

            if (_sensorCalibrationResolver == null)
                logger.Error("Data calibration resolver unavailable for device {0}.", device.Product_ID);

            if (_profileResolver == null)
                logger.Error("Data profile resolver unavailable.");

            if (_pollingRateResolver == null)
                logger.Error("Data pollingrate resolver unavailable.");

            if (_dpiResolver == null)
                logger.Error("Data dpi resolver unavailable.");

            if (_dpiStagesResolver == null)
                logger.Error("Data dpi stages resolver unavailable.");

            if (_ledBrightnessResolver == null)
                logger.Error("Data led brightness resolver unavailable.");

            if (_ledPowerSettingsResolver == null)
                logger.Error("Data led power settings resolver unavailable.");

            if (_mappingResolver == null)
                logger.Error("Data mappings resolver unavailable.");
        }

        /// <summary>
        /// Default-mappings wrappers: each returns false with a log entry when the backend is
        /// missing or reports failure. Add passes item by ref, so the backend can replace or fill
        /// it for the caller.
        /// </summary>
        public bool Add(ref DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                if (!_defaultMappingsResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _defaultMappingsResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _defaultMappingsResolver is null");
                return false;
            }
        }

        /// <summary>
        /// A null item skips the backend call and yields true, so Delete and Set only fail for a
        /// missing backend or a real backend failure.
        /// </summary>
        public bool Delete(DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                if (item != null &&
                    !_defaultMappingsResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _defaultMappingsResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _defaultMappingsResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Get fills item through ref. The mapping validation below calls the backend directly
        /// rather than this wrapper, so its failures are logged under the mappings message instead.
        /// </summary>
        public bool Get(ref DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                if (!_defaultMappingsResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _defaultMappingsResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _defaultMappingsResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Logs the item on failure through the {0} placeholder, so its string form appears in the
        /// log.
        /// </summary>
        public bool Set(DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                if (item != null &&
                    !_defaultMappingsResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _defaultMappingsResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _defaultMappingsResolver is null");
                return false;
            }
        }

        // IUISettings
        public bool Add(ref UISettings item)
        {
            // Unlike the other features, UI settings return the backend's result directly: a
            // backend failure gives false without any log entry, and only a missing backend is
            // logged.
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Add(ref item);

            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        public bool Delete(UISettings item)
        {
            // No null-item guard here; a null item is forwarded to the backend as is.
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Delete(item);

            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        public bool Get(ref UISettings item)
        {
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Get(ref item);

            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        public bool Set(UISettings item)
        {
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Set(item);

            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        // ISensorCalibrationResolver
        public bool AddSurface(Device device, ref Surface surface)
        {
            // Surface and calibration calls share one pattern: a missing backend or a backend
            // failure gives false plus a log entry. AddSurface alone treats a null device or null
            // surface as success without calling the backend.
            if (_sensorCalibrationResolver != null)
            {
                if (device != null &&
                    surface != null &&
                    !_sensorCalibrationResolver.AddSurface(device, ref surface))
                {
                    _logger.Error("Failed to add surface using data _sensorCalibrationResolver: {0}", surface);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _sensorCalibrationResolver is null");
                return false;
            }
        }

        /// <summary>
        /// The surface is identified by Guid only; device and guid are forwarded unchecked, so any
        /// null handling is up to the backend.
        /// </summary>
        public bool DeleteSurface(Device device, Guid guid)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.DeleteSurface(device, guid))
                {
                    _logger.Error("Failed to delete custom surface using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");
            return false;
        }

        /// <summary>
        /// The surface is passed without ref, so the backend cannot replace the caller's reference,
        /// unlike GetSurface below.
        /// </summary>
        public bool RenameSurface(Device device, Surface surface)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.RenameSurface(device, surface))
                {
                    _logger.Error("Failed to rename using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _sensorCalibrationResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Fills surface through ref; on failure the caller's variable holds whatever the backend
        /// left in it.
        /// </summary>
        public bool GetSurface(Device device, ref Surface surface)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.GetSurface(device, ref surface))
                {
                    _logger.Error("Failed to get surface using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _sensorCalibrationResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Forwards the SurfaceID and Guid unchanged; StopCalibration below needs only the device.
        /// </summary>
        public bool StartCalibration(Device device, SurfaceID surface, Guid guid)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.StartCalibration(device, surface, guid))
                {
                    _logger.Error("Failed to start using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");
            return false;
        }

        public bool StopCalibration(Device device)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.StopCalibration(device))
                {
                    _logger.Error("Failed to stop using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");
            return false;
        }

        /// <summary>
        /// liftOff and data are forwarded as given; no range or null check is made at this level.
        /// </summary>
        public bool SetSensorCalibration(Device device, uint liftOff, PixartCalibrationData data)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.SetSensorCalibration(device, liftOff, data))
                {
                    _logger.Error("Failed to set sensor calibration using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");
            return false;
        }

        /// <summary>
        /// Moves the PixartCalibration record through ref; the SensorCalibration overloads below
        /// reach the same backend with a different item type.
        /// </summary>
        public bool GetCalibrationData(ref PixartCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.GetCalibrationData(ref item))
                {
                    _logger.Error("Failed to get calibration data using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");
            return false;
        }

        public bool SetCalibrationData(PixartCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.SetCalibrationData(item))
                {
                    _logger.Error("Failed to set calibration data using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }

            _logger.Error("_sensorCalibrationResolver is null");
            return false;
        }

        /// <summary>
        /// No null-item guard in Add, Delete or Get for SensorCalibration; a null is forwarded to
        /// the backend. Only Set below short-circuits a null item to true.
        /// </summary>
        public bool Add(ref SensorCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _sensorCalibrationResolver is null");
                return false;
            }
        }

        public bool Delete(SensorCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _sensorCalibrationResolver is null");
                return false;
            }
        }

        public bool Get(ref SensorCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (!_sensorCalibrationResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _sensorCalibrationResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _sensorCalibrationResolver is null");
                return false;
            }
        }

        public bool Set(SensorCalibration item)
        {
            if (_sensorCalibrationResolver != null)
            {
                if (item != null &&
                    !_sensorCalibrationResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _sensorCalibrationResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _sensorCalibrationResolver is null");
                return false;
            }
        }

        // IProfileResolver
        public bool Count(Device device, ref int item)
        {
            // Writes the number of profiles the backend reports for device into item. If the
            // backend does not assign it, item keeps its incoming value.
            if (_profileResolver != null)
            {
                if (!_profileResolver.Count(device, ref item))
                {
                    _logger.Error("Failed to get count using data _profileResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Fills item through ref with the profile the backend returns for index; Delete below uses
        /// index 0 to pick a replacement after a deletion.
        /// </summary>
        public bool GetAt(int index, ref Profile item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.GetAt(index, ref item))
                {
                    _logger.Error("Failed to getAt using data _profileResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Rewrites the name stored with each per-profile feature record first, and only then asks
        /// the profile backend to rename the profile. For each feature it builds an item pointing
        /// at item, loads it through this class's Get, copies item.Name onto the loaded record's
        /// Profile and saves it. Results of these Gets and Sets are ignored, so only the final
        /// backend rename decides the result.
        /// </summary>
        public bool Rename(Profile item)
        {
            // A null item and a missing backend share the else branch, so both return false with
            // the same log text.
            if (item != null && _profileResolver != null)
            {
                var _pollingRateItem = new PollingRate { Profile = item };
                // Get may replace the item or its Profile through ref with the stored version,
                // which is why the name is copied onto it afterwards rather than relied on from
                // the initializer.
                Get(ref _pollingRateItem);
                _pollingRateItem.Profile.Name = item.Name;
                Set(_pollingRateItem);

                var _dpiItem = new DPI
                {
                    Profile = item
                };
                // Load settings
                Get(ref _dpiItem);
                _dpiItem.Profile.Name = item.Name;

                // save settings
                Set(_dpiItem);

                // DPI stages, LED brightness and LED power settings below follow the same load,
                // rename, save steps.
                var _dpiStagesItem = new DPIStages
                {
                    Profile = item
                };
                // Load settings
                Get(ref _dpiStagesItem);
                _dpiStagesItem.Profile.Name = item.Name;

                // save settings
                Set(_dpiStagesItem);

                var _ledBrightnessItem = new LedBrightness
                {
                    Profile = item
                };
                // Load settings
                Get(ref _ledBrightnessItem);
                _ledBrightnessItem.Profile.Name = item.Name;

                // save settings
                Set(_ledBrightnessItem);

                var _ledPowerSettingsItem = new LedPowerSettings
                {
                    Profile = item
                };
                // Load settings
                Get(ref _ledPowerSettingsItem);
                _ledPowerSettingsItem.Profile.Name = item.Name;

                // save settings
                Set(_ledPowerSettingsItem);


                var _mappingItem = new Mappings
                {
                    Profile = item
                };
                // Load mappings
                Get(ref _mappingItem);
                _mappingItem.Profile.Name = item.Name;

                // save the mappings
                Set(_mappingItem);


                // now save it
                if (!_profileResolver.Rename(item))
                {
                    _logger.Error("Failed to rename using data _profileResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Creates a profile, then a fresh record for each per-profile feature. The feature records
        /// are added only after the backend Add succeeds and use item as the backend left it
        /// through ref. Failures of the feature Adds are logged by their own overloads but ignored
        /// here; the method returns true once the profile exists.
        /// </summary>
        public bool Add(ref Profile item)
        {
            // A missing backend and a failed backend Add both take the else branch and return
            // false, with no feature records added.
            if (_profileResolver != null &&
                _profileResolver.Add(ref item))
            {
                // New feature items are created with default values; only Profile is set before
                // each Add.
                var _pollingRateItem = new PollingRate();

                _pollingRateItem.Profile = item;
                Add(ref _pollingRateItem);

                var _dpiItem = new DPI();

                _dpiItem.Profile = item;
                Add(ref _dpiItem);

                var _dpiStagesItem = new DPIStages();

                _dpiStagesItem.Profile = item;
                Add(ref _dpiStagesItem);

                var _ledBrightnessItem = new LedBrightness();

                _ledBrightnessItem.Profile = item;
                Add(ref _ledBrightnessItem);

                var _ledPowerSettingsItem = new LedPowerSettings();

                _ledPowerSettingsItem.Profile = item;
                Add(ref _ledPowerSettingsItem);

                var _mappingItem = new Mappings();

                _mappingItem.Profile = item;
                Add(ref _mappingItem);

                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Deletes through the backend, then loads the profile at index 0 for the same device and
        /// sets it. A failed backend delete is only logged; the method still tries to select the
        /// replacement, and the result is that Set's result.
        /// </summary>
        public bool Delete(Profile item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _profileResolver: {0}", item);
                }

                // Only Device is copied into the lookup item; GetAt replaces it through ref, and
                // the null check covers a backend that succeeds but hands back null.
                var new_item = new Profile { Device = item.Device };
                if (GetAt(0, ref new_item) &&
                    new_item != null)
                {
                    return Set(new_item);
                }
            }
            // Reached when the backend is missing or when no profile at index 0 could be loaded;
            // both log the same message and return false.
            _logger.Error("data _profileResolver is null");
            return false;
        }

        /// <summary>
        /// Plain Get and Set touch only the profile backend; unlike Add or Rename they leave the
        /// feature records alone.
        /// </summary>
        public bool Get(ref Profile item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _profileResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }


        public bool Set(Profile item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _profileResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Copies a profile: the backend creates the copy, then each feature record is read from
        /// the source profile and saved under the copy.
        /// </summary>
        public bool Duplicate(ref Profile item)
        {
            if (_profileResolver != null)
            {
                // Keeps the reference passed in, because Duplicate may replace item through ref;
                // the reads below use oldProfile and the writes use item. If the backend changes
                // the object in place instead, both names refer to the same profile.
                var oldProfile = item;
                if (_profileResolver.Duplicate(ref item))
                {
                    // Each feature follows the same read, retarget, write steps: Profile is
                    // reassigned after Get so the loaded settings are saved against the copy.
                    // Results of these calls are ignored.
                    var _pollingRateItem = new PollingRate { Profile = oldProfile };
                    Get(ref _pollingRateItem);
                    _pollingRateItem.Profile = item;
                    Set(_pollingRateItem);

                    var _dpiStagesItem = new DPIStages { Profile = oldProfile };
                    Get(ref _dpiStagesItem);
                    _dpiStagesItem.Profile = item;
                    Set(_dpiStagesItem);

                    var _dpiItem = new DPI { Profile = oldProfile };
                    Get(ref _dpiItem);
                    _dpiItem.Profile = item;
                    Set(_dpiItem);

                    var _ledBrightnessItem = new LedBrightness { Profile = oldProfile };
                    Get(ref _ledBrightnessItem);
                    _ledBrightnessItem.Profile = item;
                    Set(_ledBrightnessItem);

                    var _ledPowerSettingsItem = new LedPowerSettings { Profile = oldProfile };
                    Get(ref _ledPowerSettingsItem);
                    _ledPowerSettingsItem.Profile = item;
                    Set(_ledPowerSettingsItem);

                    // Mappings are read through Get(ref Mappings), so the source's mappings are
                    // validated, and possibly repaired and saved, before being copied.
                    var _mappingItem = new Mappings { Profile = oldProfile };
                    Get(ref _mappingItem);
                    _mappingItem.Profile = item;
                    Set(_mappingItem);
                    return true;
                }
            }

            // Also reached when the backend Duplicate returns false, with the same message as a
            // missing backend.
            _logger.Error("data _profileResolver is null");
            return false;
        }

        /// <summary>
        /// Mirrors Add: the backend imports the profile, then a default record for each feature is
        /// added for it. The feature Adds' results are ignored, and nothing from the imported
        /// profile besides its reference is put into these records here.
        /// </summary>
        public bool Import(ref Profile item)
        {
            if (_profileResolver != null &&
                _profileResolver.Import(ref item))
            {
                var _pollingRateItem = new PollingRate();

                _pollingRateItem.Profile = item;
                Add(ref _pollingRateItem);

                var _dpiItem = new DPI();

                _dpiItem.Profile = item;
                Add(ref _dpiItem);

                var _dpiStagesItem = new DPIStages();

                _dpiStagesItem.Profile = item;
                Add(ref _dpiStagesItem);


                var _ledBrightnessItem = new LedBrightness();

                _ledBrightnessItem.Profile = item;
                Add(ref _ledBrightnessItem);

                var _ledPowerSettingsItem = new LedPowerSettings();

                _ledPowerSettingsItem.Profile = item;
                Add(ref _ledPowerSettingsItem);

                var _mappingItem = new Mappings();

                _mappingItem.Profile = item;
                Add(ref _mappingItem);
                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        // ILedBrightness
        public bool Add(ref LedBrightness item)
        {
            // The LED, polling-rate, DPI, DPI-stage and mappings wrappers below share the
            // default-mappings pattern: Add and Get forward unconditionally, Delete and Set return
            // true for a null item without a backend call.
            if (_ledBrightnessResolver != null)
            {
                if (!_ledBrightnessResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _ledBrightnessResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        /// <summary>
        /// A null item counts as deleted; only a missing backend or a backend failure gives false.
        /// </summary>
        public bool Delete(LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                if (item != null &&
                    !_ledBrightnessResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _ledBrightnessResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        public bool Get(ref LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                if (!_ledBrightnessResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _ledBrightnessResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        public bool Set(LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                if (item != null &&
                    !_ledBrightnessResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _ledBrightnessResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        // ILedPowerSettings
        public bool Add(ref LedPowerSettings item)
        {
            // Same wrapper pattern for LED power settings; Add, Import, Rename and Duplicate of a
            // Profile reach these through the overloads here.
            if (_ledPowerSettingsResolver != null)
            {
                if (!_ledPowerSettingsResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _ledPowerSettingsResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledPowerSettingsResolver is null");
                return false;
            }
        }

        public bool Delete(LedPowerSettings item)
        {
            if (_ledPowerSettingsResolver != null)
            {
                if (item != null &&
                    !_ledPowerSettingsResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _ledPowerSettingsResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledPowerSettingsResolver is null");
                return false;
            }
        }

        public bool Get(ref LedPowerSettings item)
        {
            if (_ledPowerSettingsResolver != null)
            {
                if (!_ledPowerSettingsResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _ledPowerSettingsResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledPowerSettingsResolver is null");
                return false;
            }
        }

        public bool Set(LedPowerSettings item)
        {
            if (_ledPowerSettingsResolver != null)
            {
                if (item != null &&
                    !_ledPowerSettingsResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _ledPowerSettingsResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _ledPowerSettingsResolver is null");
                return false;
            }
        }

        // IPollingRate
        public bool Add(ref PollingRate item)
        {
            // Same wrapper pattern for polling rate; the profile fan-out touches this feature
            // first in Add, Rename and Duplicate.
            if (_pollingRateResolver != null)
            {
                if (!_pollingRateResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _pollingRateResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _pollingRateResolver is null");
                return false;
            }
        }

        public bool Delete(PollingRate item)
        {
            if (_pollingRateResolver != null)
            {
                if (item != null &&
                    !_pollingRateResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _pollingRateResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _pollingRateResolver is null");
                return false;
            }
        }

        public bool Get(ref PollingRate item)
        {
            if (_pollingRateResolver != null)
            {
                if (!_pollingRateResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _pollingRateResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _pollingRateResolver is null");
                return false;
            }
        }

        public bool Set(PollingRate item)
        {
            if (_pollingRateResolver != null)
            {
                if (item != null &&
                    !_pollingRateResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _pollingRateResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _pollingRateResolver is null");
                return false;
            }
        }

        // IDpi
        public bool Add(ref DPI item)
        {
            // Same wrapper pattern for DPI; in Duplicate, DPI stages are copied before DPI, while
            // Add, Import and Rename handle DPI first.
            if (_dpiResolver != null)
            {
                if (!_dpiResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _dpiResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiResolver is null");
                return false;
            }
        }

        public bool Delete(DPI item)
        {
            if (_dpiResolver != null)
            {
                if (item != null &&
                    !_dpiResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _dpiResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiResolver is null");
                return false;
            }
        }

        public bool Get(ref DPI item)
        {
            if (_dpiResolver != null)
            {
                if (!_dpiResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _dpiResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiResolver is null");
                return false;
            }
        }

        public bool Set(DPI item)
        {
            if (_dpiResolver != null)
            {
                if (item != null &&
                    !_dpiResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _dpiResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiResolver is null");
                return false;
            }
        }

        // IDPIStages
        public bool Add(ref DPIStages item)
        {
            // Same wrapper pattern for DPI stages.
            if (_dpiStagesResolver != null)
            {
                if (!_dpiStagesResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _dpiStagesResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiStagesResolver is null");
                return false;
            }
        }

        public bool Delete(DPIStages item)
        {
            if (_dpiStagesResolver != null)
            {
                if (item != null &&
                    !_dpiStagesResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _dpiStagesResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiStagesResolver is null");
                return false;
            }
        }

        public bool Get(ref DPIStages item)
        {
            if (_dpiStagesResolver != null)
            {
                if (!_dpiStagesResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _dpiStagesResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiStagesResolver is null");
                return false;
            }
        }

        public bool Set(DPIStages item)
        {
            if (_dpiStagesResolver != null)
            {
                if (item != null &&
                    !_dpiStagesResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _dpiStagesResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _dpiStagesResolver is null");
                return false;
            }
        }

        // IMappings
        public bool Add(ref Mappings item)
        {
            // Adding mappings does not run the checker; validation happens only when mappings are
            // read.
            if (_mappingResolver != null)
            {
                if (!_mappingResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _mappingResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _mappingResolver is null");
                return false;
            }
        }

        public bool Delete(Mappings item)
        {
            if (_mappingResolver != null)
            {
                if (item != null &&
                    !_mappingResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _mappingResolver");
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _mappingResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Reads stored mappings and repairs them against the device defaults. Both the mappings
        /// read and the defaults read must succeed; because of ||, a failed mappings read skips the
        /// defaults read. ValidateMappings may rewrite the list through ref, and when it returns
        /// false the rewritten list is put on item and saved. A failed save is only logged, so the
        /// caller still gets true and the repaired list in item.
        /// </summary>
        public bool Get(ref Mappings item)
        {
            // If any of the three collaborators is null, the method returns false without reading
            // anything.
            if (_mappingResolver != null && _defaultMappingsResolver != null && _checker != null)
            {
                // The defaults are looked up for the same device as the stored mappings, so the
                // checker compares like with like; an item of a profile carries it in the profile.
                var _defaultMapping = new DefaultMappings();
                _defaultMapping.Device = item.Device ?? item.Profile?.Device;

                if (!_mappingResolver.Get(ref item) ||
                    !_defaultMappingsResolver.Get(ref _defaultMapping))
                {
                    _logger.Error("Failed to get using data _mappingResolver");
                    return false;
                }

                // Copied into a local because a property cannot be passed by ref; the local is
                // written back to item only when validation reports a mismatch.
                var mappingList = item.MappingList;

                // A false result means the list did not match the defaults and mappingList now
                // holds the adjusted version. For example, when the checker returns false the list
                // is saved through Set(item) below; when it returns true nothing is written.
                if (_checker.ValidateMappings(item.Device,
                                              ref mappingList,
                                              _defaultMapping.MappingList) == false)
                {
                    item.MappingList = mappingList;

                    // Calls this class's Set(Mappings), which logs its own failure before this
                    // extra message.
                    if (!Set(item))
                    {
                        _logger.Error("Failed to save mappings to storage.");
                    }
                }

                // Returns true even when the corrected list could not be saved.
                return true;
            }
            else
            {
                _logger.Error("data _mappingResolver is null");
                return false;
            }
        }

        /// <summary>
        /// No validation here; a list saved through this method is checked only on the next Get or
        /// MappingsChanged.
        /// </summary>
        public bool Set(Mappings item)
        {
            if (_mappingResolver != null)
            {
                if (item != null &&
                    !_mappingResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _mappingResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _mappingResolver is null");
                return false;
            }
        }

        /// <summary>
        /// MappingState goes to the same mappings backend through its own Set overload, with the
        /// same null-item and missing-backend handling.
        /// </summary>
        public bool Set(Contract.MappingStateLib.MappingState item)
        {
            if (_mappingResolver != null)
            {
                if (item != null &&
                    !_mappingResolver.Set(item))
                {
                    _logger.Error("Failed to set using data _mappingResolver: {0}", item);
                    return false;
                }
                return true;
            }
            else
            {
                _logger.Error("data _mappingResolver is null");
                return false;
            }
        }

        /// <summary>
        /// Same read, validate and repair steps as Get(ref Mappings), but the result reports
        /// whether a repair happened: true when the checker returned false and the list was
        /// replaced on item, false when the mappings already matched or a read failed. The defaults
        /// lookup uses item.Device only, without the profile fallback used by Get.
        /// </summary>
        public bool MappingsChanged(ref Mappings item)
        {
            if (_mappingResolver != null && _defaultMappingsResolver != null && _checker != null)
            {
                var _defaultMapping = new DefaultMappings();
                _defaultMapping.Device = item.Device;

                if (!_mappingResolver.Get(ref item) ||
                    !_defaultMappingsResolver.Get(ref _defaultMapping))
                {
                    _logger.Error("Failed to get using data _mappingResolver");
                    return false;
                }

                var mappingList = item.MappingList;

                if (_checker.ValidateMappings(item.Device,
                                              ref mappingList,
                                              _defaultMapping.MappingList) == false)
                {
                    item.MappingList = mappingList;

                    if (!Set(item))
                    {
                        _logger.Error("Failed to save mappings to storage.");
                    }
                    // True here also covers a failed save of the repaired list; that failure shows
                    // only in the log.
                    return true;
                }
                else
                {
                    // False is also returned on a read failure above, so the result alone cannot
                    // tell unchanged mappings from mappings that could not be read.
                    return false;
                }
            }
            else
            {
                _logger.Error("data _mappingResolver is null");
                return false;
            }
        }
    }
}
