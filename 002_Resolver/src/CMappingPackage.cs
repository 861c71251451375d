/*
 * Registers a single MappingsResolver with a SimpleInjector container as a singleton under two
 * collection service types. The package's lifetime is bracketed by native mapping setup:
 * CMappingInit.Init runs when the package is constructed, and CMappingInit.DeInit runs when it is
 * disposed.
 */
namespace Resolver
{
    using System;
    using System.Runtime.InteropServices;
    using Common.MappingsLib;
    using MappingBaseM;
    using SimpleInjector;
    using SimpleInjector.Advanced;
    using SimpleInjector.Packaging;

    public class CMappingPackage : IPackage, IDisposable
    {
        #region Public constructors
        public CMappingPackage()
        {
            CMappingInit.Init();
        }
        #endregion

        #region Private methods
        private void biw() => CMappingInit.DeInit();
        #endregion

        #region Protected methods
        /// <summary>
        /// DeInit runs only on the disposing path, which the public Dispose() reaches by passing
        /// true. A false argument does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                CMappingInit.DeInit();
            }
        }
        #endregion

        #region Interface implementation
        public virtual void RegisterServices(Container container)
        {
            // The same Registration object is appended to both collections. Because of that,
            // IDeviceMappingsResolver and IDeviceMappingsFunctionLock resolve to one shared
            // singleton instance rather than two separate ones.
            Registration lifestyle = Lifestyle.Singleton.CreateRegistration<MappingsResolver>(container);
            container.AppendToCollection(typeof(IDeviceMappingsResolver), lifestyle);
            container.AppendToCollection(typeof(IDeviceMappingsFunctionLock), lifestyle);
        }
        #endregion

        #region Public methods
        public void Dispose()
        {
            this.Dispose(true);
            // After explicit disposal, this tells the runtime that the object no longer needs
            // finalization.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
