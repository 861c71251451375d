/*
 * Connects this mouse model to the configurator framework. The constructor copies the model's
 * feature IDs into the base feature list, records the device instance, and links the feature
 * implementation back to this configurator. Commands then run against that implementation, which
 * resolves each feature type.
 */
using System.Collections.Generic;

using Common.Internal;
using Common.Configurator;
using Common.DeviceDetection;
using Common.DeviceCallbacks;

using Contract.DPILib;
using Contract.MappingsLib;
using Contract.Feature.Mode;
using Contract.SensorCalibrationLib;

namespace Configurator.DeathAdderElite
{
    public class DeathAdderElite : BaseConfigurator
    {
        private readonly DeathAdderEliteFeatureImpl _implementation;
        public DeathAdderElite(ITextLogger logger, 
                               IThreadSafeList<ConnectedDevice> connectedDevices,
                               DeathAdderEliteDeviceInstance instance,
                               DeathAdderEliteFeatureList features,
                               DeathAdderEliteFeatureImpl implementation) : 
                               base(logger, connectedDevices)
        {
            Features.AddRange(features);
            DeviceInstance = instance;
            _implementation = implementation;
            // The back-reference lets the implementation's event handlers look up connected
            // devices and this model's product ID.
            _implementation.Configurator = this;
        }

        public override bool DoCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command)
        { 
            if (command.CanExecute(this))
                command.Execute(_implementation as IFeatureResolver<TFeature>);

            return string.IsNullOrEmpty(command.Error);
        }
    }
}
