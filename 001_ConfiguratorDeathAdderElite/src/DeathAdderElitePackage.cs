/*
 * Registers this model's types with the SimpleInjector container as singletons. The device
 * instance and the feature list each use one registration for both their concrete type and their
 * collections, so every consumer gets the same object. The configurator itself is reachable only
 * through the BaseConfigurator collection.
 */
using Common.Internal;
using Common.Configurator;

using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;

namespace Configurator.DeathAdderElite
{
    public class DeathAdderElitePackage : IPackage
    {
        public void RegisterServices(Container container) 
        {
            Registration instance = Lifestyle.Singleton.CreateRegistration<DeathAdderEliteDeviceInstance>(container);
            container.AddRegistration(typeof(DeathAdderEliteDeviceInstance), instance);
            container.AppendToCollection(typeof(IDeviceInstance), instance);
            container.AppendToCollection(typeof(ISupportedBasicEffectInstance), instance);

            Registration features = Lifestyle.Singleton.CreateRegistration<DeathAdderEliteFeatureList>(container);
            container.AddRegistration(typeof(DeathAdderEliteFeatureList), features);
            container.AppendToCollection(typeof(IConfiguratorFeatures), features);

            // The feature implementation, the profile helper and both back ends are singletons, so
            // the implementation and the helper share one device layer and one data store.
            container.Register<DeathAdderEliteFeatureImpl>(Lifestyle.Singleton);
            container.Register<DeathAdderEliteProfileToDevice>(Lifestyle.Singleton);
            container.Register<DeviceDeathAdderEliteFeatureImpl>(Lifestyle.Singleton);
            container.Register<DataDeathAdderEliteFeatureImpl>(Lifestyle.Singleton);
            container.AppendToCollection(typeof(BaseConfigurator), Lifestyle.Singleton.CreateRegistration<DeathAdderElite>(container));
        }
    }
}
