using System.Linq;
using Common.Internal;
using Xunit;

// The native module stand-in is one static state for the process, as a native module is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The service-side jobs, each from the host example's start on a user's input.</summary>
    public class ServiceJobTests
    {
        private readonly HostExample.HostExample _host = new HostExample.HostExample();

        private Module1.DeviceState Device => Module1.State(_host.Mouse.Handle);

        [Fact]
        public void StartLoadsEveryPackageAndListsTheMouseFeatures()
        {
            Assert.Equal(0x005Cu, _host.Configurator.DeviceInstance.Product_ID);
            Assert.Equal(16, _host.Configurator.Features.Count);
            Assert.Equal(7, Device.Registrations);
            Assert.Contains("DPIStages", _host.Describe());
        }

        [Fact]
        public void DpiSetReachesStorageAndDevice()
        {
            Assert.StartsWith("ok", _host.Execute("DPI Set X=800 Y=1200"));
            Assert.Contains("X=800 Y=1200", _host.Execute("DPI Get"));
            Assert.Equal((800u, 1200u), (Device.DPIX, Device.DPIY));
        }
    }
}
