/*
 * Lists the feature GUIDs this model advertises, in a fixed order, and ties them to the model's
 * device instance. The list itself serves as the Features sequence, so reading Features gives the
 * same GUIDs that the DeathAdderElite constructor copies into its base feature list.
 */
using System;
using System.Collections.Generic;

using Common.Internal;
using Common.Configurator;

namespace Configurator.DeathAdderElite
{
    using Contract.DPILib;
    using Contract.DPILimitsLib;
    using Contract.Common;
    using Contract.MappingsLib;
    using Contract.UISettingsLib;
    using Contract.PollingRateLib;
    using Contract.DPIStagesLib;   
    using Contract.Feature.Mode;
    using Contract.LedBrightnessLib;
    using Contract.LedPowerStateLib;
    using Contract.DefaultMappingsLib;
    using Contract.LedPowerSettingsLib;
    using Contract.SensorCalibrationLib;
    using Contract.ChromaSDKLib;
    using Contract.LightingEffectsLib;
    using Common.PixartSensorCalibrationDataLib;

    /// <summary>
    /// Because the class derives from List&lt;Guid&gt; and Features refers to this same object, any
    /// entry added or removed after construction changes Features too.
    /// </summary>
    public class DeathAdderEliteFeatureList : List<Guid>, IConfiguratorFeatures
    {
        public DeathAdderEliteFeatureList(DeathAdderEliteDeviceInstance instance)
        {
            Add(FeatureMode._id);
            Add(SensorCalibration._id);
            Add(PixartCalibration._id);
            Add(UISettings._id);
            Add(LedPowerState._id);
            Add(DPILimits._id);
            Add(DefaultMappings._id);
            Add(ChromaSDK._id);
            Add(LightingEffects._id);

            Add(Profile._id);
            Add(PollingRate._id);
            Add(DPI._id);
            Add(DPIStages._id);
            Add(LedBrightness._id);
            Add(LedPowerSettings._id);
            Add(Mappings._id);

            // The container supplies its singleton device instance here, the same one the
            // configurator records.
            DeviceInstance  = instance;
            Features        = this;
        }

        public IDeviceInstance   DeviceInstance { get; set;}
        public IEnumerable<Guid> Features       { get; set; }
    }
}
