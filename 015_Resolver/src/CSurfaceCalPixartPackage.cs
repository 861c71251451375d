/*
 * Constructing the package calls CSCalInit.Init, registration adds the Pixart resolver, and
 * Dispose calls CSCalInit.DeInit, so that initialization spans from construction until disposal.
 */
using System;
using Common.PixartSensorCalibrationDataLib;
using SurfaceCalBaseM;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using System.Runtime.InteropServices;

namespace Resolver
{
    /// <summary>
    /// Registers the Pixart surface calibration resolver.
    /// </summary>
    public class CSurfaceCalPixartPackage : IPackage, IDisposable
    {
        public CSurfaceCalPixartPackage() { CSCalInit.Init(); }

        public virtual void RegisterServices(Container container)
        {
            // Appending adds to a collection rather than replacing it, so other resolvers for this
            // interface can coexist; the singleton lifestyle gives one shared instance per
            // container.
            container.AppendToCollection(typeof(IDeviceSensorCalibrationResolver_Pixart<PixartCalibrationData>), Lifestyle.Singleton.CreateRegistration<SCalResolverPixart>(container));
        }


        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // DeInit runs only when this receives true, which the public Dispose passes.
            if (disposing)
            {
                CSCalInit.DeInit();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
