/*
 * Registers LightingBrightnessResolver as a singleton in the SimpleInjector collection of
 * LedBrightness resolvers. It also calls Module1.Feature_Init when the package is constructed and
 * Module1.Feature_DeInit when it is disposed.
 */
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using System;

namespace Resolver
{
    public class CLightingBrightnessPackage : IPackage, IDisposable
    {
        public CLightingBrightnessPackage()
        {
            Module1.Feature_Init();
        }

        public virtual void RegisterServices(Container container)
        {
            // AppendToCollection adds to the resolver collection instead of replacing it, so other
            // registrations for the same resolver type stay in place.
            container.AppendToCollection(typeof(Common.Internal.IDeviceFeatureResolver<Contract.LedBrightnessLib.LedBrightness>),
                                         Lifestyle.Singleton.CreateRegistration<LightingBrightnessResolver>(container));
        }

        protected virtual void Dispose(bool disposing)
        {
            // Native teardown runs only on the disposing path reached from Dispose().
            if (disposing == true)
            {
                Module1.Feature_DeInit();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
