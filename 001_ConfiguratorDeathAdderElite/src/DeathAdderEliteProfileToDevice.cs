/*
 * Copies a device's stored active profile onto the hardware. It reads the active profile from the
 * data store. For each setting it then reads the stored value for that profile and writes it
 * through the device layer, in this order: polling rate, DPI stages, DPI, LED brightness,
 * mappings. A failing setting is logged and the remaining ones still run.
 */
using Common.Internal;

namespace Configurator.DeathAdderElite
{
    public class DeathAdderEliteProfileToDevice
    {
        private readonly ITextLogger _logger;
        private readonly DeviceDeathAdderEliteFeatureImpl _deviceImpl;
        private readonly DataDeathAdderEliteFeatureImpl   _dataImpl;

        public DeathAdderEliteProfileToDevice(ITextLogger logger,
            DeviceDeathAdderEliteFeatureImpl deviceImpl,
            DataDeathAdderEliteFeatureImpl dataImpl)
        {
            _logger     = logger;
            _deviceImpl = deviceImpl;
            _dataImpl   = dataImpl;
        }

        /// <summary>
        /// Returns false only when a back end is missing or the active profile cannot be read.
        /// After that it returns true whatever happened to the individual settings; their failures
        /// appear only in the log.
        /// </summary>
        public bool SetActiveProfileToDevice(Contract.Common.Device device)
        {
            if (_deviceImpl == null || _dataImpl == null)
                return false;

            Contract.Common.Profile profile = new Contract.Common.Profile() { Device = device };

            if (_dataImpl.Get(ref profile) == false || profile == null)
            {
                _logger.Error("Data - Failed to get active profile.");
                return false;
            }

            Contract.PollingRateLib.PollingRate PollingRate = new Contract.PollingRateLib.PollingRate() { Profile = profile };
            // The || short-circuits: when the stored value cannot be read, nothing is written to
            // the device for that setting.
            if (_dataImpl.Get(ref PollingRate) == false || _deviceImpl.Set(PollingRate) == false)
                _logger.Error("Failed to set active pollingrate.");

            Contract.DPIStagesLib.DPIStages DPIstage = new Contract.DPIStagesLib.DPIStages() { Profile = profile };
            if (_dataImpl.Get(ref DPIstage) == false || _deviceImpl.Set(DPIstage) == false)
                _logger.Error("Failed to set active dpistages.");

            Contract.DPILib.DPI DPI = new Contract.DPILib.DPI() { Profile = profile };
            if (_dataImpl.Get(ref DPI) == false || _deviceImpl.Set(DPI) == false)
                _logger.Error("Failed to set active dpi.");

            Contract.LedBrightnessLib.LedBrightness ledBrightness = new Contract.LedBrightnessLib.LedBrightness() { Profile = profile };
            if (_dataImpl.Get(ref ledBrightness) == false || _deviceImpl.Set(ledBrightness) == false)
                _logger.Error("Failed to set active ledbrightness.");

            Contract.LedPowerSettingsLib.LedPowerSettings ledPowerSettings = new Contract.LedPowerSettingsLib.LedPowerSettings() { Device = device, Profile = profile };
            if (_dataImpl.Get(ref ledPowerSettings) == false)
                _logger.Error("Failed to get active ledpowersettings.");

            Contract.MappingsLib.Mappings mappings = new Contract.MappingsLib.Mappings() { Profile = profile};
            if (_dataImpl.Get(ref mappings) == false || _deviceImpl.Set(mappings) == false)
                _logger.Error("Failed to set active mappings.");

            return true;
        }
    }
}
