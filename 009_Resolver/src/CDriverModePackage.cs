/*
 * Wires the driver-mode resolver into SimpleInjector. Constructing the package calls the native
 * feature module's init, RegisterServices adds a singleton DriverModeResolverM, and disposing
 * calls the matching de-init.
 */
namespace Resolver;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Common.Internal;
using Contract.Feature.Mode;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;

public class CDriverModePackage : IPackage, IDisposable
{
    public CDriverModePackage()
    {
        Module1.Feature_Init();
    }

#region IPackage

    public virtual void RegisterServices(Container pContainer)
    {
        // AppendToCollection adds this resolver to the IDeviceFeatureResolver<FeatureMode>
        // collection, so resolvers for the same feature type from other packages can sit beside
        // it.
        pContainer.AppendToCollection(typeof(IDeviceFeatureResolver<FeatureMode>),
            Lifestyle.Singleton.CreateRegistration<DriverModeResolverM>(pContainer));
    }

#endregion

#region IDisposable

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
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

#endregion
}
