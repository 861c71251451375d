/*
 * Registers LightingStateResolver as a singleton in the container's collection of LedPowerState
 * device resolvers, calling Module1.Feature_Init when the package is built and
 * Module1.Feature_DeInit when it is disposed.
 */
using System;
using System.Runtime.InteropServices;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;

namespace Resolver
{
	public class CLightingPwrStatePackage : IPackage, IDisposable
	{
		public CLightingPwrStatePackage()
		{
			Module1.Feature_Init();
		}

		public virtual void RegisterServices(Container container)
		{
			// AppendToCollection adds this resolver next to any other LedPowerState resolvers
			// rather than replacing them.
			container.AppendToCollection(typeof(Common.Internal.IDeviceFeatureResolver<Contract.LedPowerStateLib.LedPowerState>), Lifestyle.Singleton.CreateRegistration<LightingStateResolver>(container));
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Module1.Feature_DeInit();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
