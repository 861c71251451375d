/*
 * Registers a singleton PollRateResolver as one of the polling-rate feature resolvers in a
 * SimpleInjector container. It also ties the native feature module's lifetime to this package:
 * constructing the package initializes the module, and disposing it deinitializes it.
 */
using System;

using Common.Internal;

using Contract.PollingRateLib;

using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;

namespace Resolver
{
    public class CPollingRatePackage : IPackage, IDisposable
    {
        public CPollingRatePackage()
        {
            Module1.Feature_Init();
        }

        public virtual void RegisterServices(Container container)
        {
            // AppendToCollection adds to the IDeviceFeatureResolver<PollingRate> collection rather
            // than replacing it.
            container.AppendToCollection(typeof(IDeviceFeatureResolver<PollingRate>),
                Lifestyle.Singleton.CreateRegistration<PollRateResolver>(container));
        }

        protected virtual void Dispose(bool disposing)
        {
            // No finalizer is declared, so the module is only deinitialized by an explicit
            // Dispose.
            if (disposing)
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
