/*
 * Registers the three sensitivity resolvers as singletons in a SimpleInjector container and ties
 * the native feature module's lifetime to the package: construction calls Feature_Init and Dispose
 * calls Feature_DeInit. Each resolver is appended to the collection for its own resolver
 * interface, so it can sit beside other resolvers for that interface.
 */
#region Using Directives

using Common.Internal;
using System;
using    SimpleInjector;
using    SimpleInjector.Advanced;
using    SimpleInjector.Packaging;
using Contract.DPILib;
using Contract.DPILimitsLib;
using Contract.DPIStagesLib;

#endregion

namespace Resolver
{
    public class CSensitivityPackage : IPackage, IDisposable
    {
        public CSensitivityPackage() : base()
        {
            Module1.Feature_Init();
        }

        private void InitializeComponent()
        {
            Module1.Feature_DeInit();
        }

        public virtual void RegisterServices(Container container)
        {
            container.AppendToCollection(typeof(IDeviceFeatureResolver<DPI>), Lifestyle.Singleton.CreateRegistration<DPIResolver>(container));
            container.AppendToCollection(typeof(IDeviceFeatureResolver<DPIStages>), Lifestyle.Singleton.CreateRegistration<DPIStageResolver>(container));
            container.AppendToCollection(typeof(IDeviceFeatureResolver<DPILimits>), Lifestyle.Singleton.CreateRegistration<DPILimitsResolver>(container));
        }

        protected virtual void Dispose(bool disposing)
        {
            // Feature_DeInit runs only on an explicit Dispose; the class has no finalizer, so the
            // false path never releases the module.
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
