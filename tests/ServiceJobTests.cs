using System.Linq;
using Xunit;

// The native module stand-in is one static state for the process, as a native module is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A host example composed for each test, and the mouse stand-in's state.</summary>
    public abstract class HostTest
    {
        /// <summary>
        /// xUnit builds a new test class instance for every test, so each test starts with its own
        /// host, and the start-up has already run by the time the test body starts.
        /// </summary>
        protected readonly HostExample.HostExample _host = new HostExample.HostExample();

        /// <summary>
        /// This is looked up again on every access, so after an unplug and plug it follows the new
        /// handle.
        /// </summary>
        protected Module1.DeviceState Device => Module1.State(_host.Mouse.Handle);

        /// <summary>
        /// The lines run in order, and their replies are joined with newlines, so after a split on
        /// '\n' element 1 is the reply to the second line.
        /// </summary>
        protected string Run(params string[] lines) => string.Join("\n", lines.Select(_host.Execute));
    }

    /// <summary>The service-side jobs, each from the host example's start on a user's input.</summary>
    public class ServiceJobTests : HostTest
    {

        [Fact]
        public void StartLoadsEveryPackageAndListsTheMouseFeatures()
        {
            Assert.Equal(0x005Cu, _host.Configurator.DeviceInstance.Product_ID);
            // Sixteen features are listed for the mouse, while seven registrations reach the
            // device.
            Assert.Equal(16, _host.Configurator.Features.Count);
            Assert.Equal(7, Device.Registrations);
            Assert.Contains("DPIStages", _host.Describe());
        }

        [Fact]
        public void StartUpCreatesTheDefaultProfileAndPushesIt()
        {
            Assert.Contains("1 profiles", Run("Profile Count"));
            Assert.Equal((ushort)1000, Device.PollingRate);
            // The start-up profile carries the contract defaults: rate 1000, 800 by 800 DPI, three
            // stages (400, 800, 1600) with stage 1 active, and brightness 255.
            Assert.Equal((800u, 800u, 3, 1u), (Device.DPIX, Device.DPIY, Device.DPIStages.Count, Device.ActiveStage));
            Assert.Equal(255u, Device.Brightness);
            Assert.Equal(7, Device.Mappings.Count);
        }

        [Fact]
        public void DriverAndFirmwareModesReachTheDevice()
        {
            Assert.StartsWith("ok", Run("FeatureMode Set Mode=3"));
            // Mode 3 turns driver mode on both in the handle's state and in the module-wide flag,
            // and mode 4 turns both off.
            Assert.True(Device.DriverMode && Module1.DriverMode);
            Assert.StartsWith("ok", Run("FeatureMode Set Mode=4"));
            Assert.False(Device.DriverMode || Module1.DriverMode);
        }

        [Fact]
        public void ProfilesAreAddedRenamedDuplicatedImportedAndDeleted()
        {
            // Work becomes index 1 after the start-up profile at index 0. It is selected, given
            // 1600 DPI, then renamed to Home.
            Run("Profile Add Name=Work", "Profile Set Index=1", "DPI Set X=1600 Y=1600", "Profile Rename Name=Home");
            Assert.Contains("ok: Home", Run("Profile Get"));
            Assert.Contains("ok: Home copy", Run("Profile Duplicate"));
            Assert.Contains("ok: Imported", Run("Profile Import Name=Imported"));
            Assert.Contains("4 profiles", Run("Profile Count"));
            // Index 2 is the duplicate, "Home copy", and its DPI of 1600 shows that duplicating
            // copies the settings.
            Assert.Contains("X=1600", Run("Profile Set Index=2", "DPI Get"));

            // Deleting the selected start-up profile, "Profile 1", moves the selection to Home.
            // Home's 1600 DPI is then pushed to the device.
            Assert.Contains("ok: Profile 1", Run("Profile Set Index=0", "Profile Delete"));
            Assert.Contains("ok: Home", Run("Profile Get"));
            Assert.Equal(1600u, Device.DPIX);
            Assert.Contains("3 profiles", Run("Profile Count"));
        }

        [Fact]
        public void DpiSetReachesStorageAndDeviceUnlessTheClutchIsHeld()
        {
            Assert.StartsWith("ok", Run("DPI Set X=800 Y=1200"));
            Assert.Contains("X=800 Y=1200", Run("DPI Get"));
            Assert.Equal((800u, 1200u), (Device.DPIX, Device.DPIY));

            Run("host clutch down");
            // While the clutch is held, both DPI sets fail and the device keeps 800 and its three
            // stages. Releasing the clutch lets the same set through.
            Assert.StartsWith("failed", Run("DPI Set X=400 Y=400"));
            Assert.StartsWith("failed", Run("DPIStages Set Stages=400x400 ActiveStage=0"));
            Assert.Equal((800u, 3), (Device.DPIX, Device.DPIStages.Count));
            Run("host clutch up");
            Assert.StartsWith("ok", Run("DPI Set X=400 Y=400"));
        }

        [Fact]
        public void DpiStagesAreSetAndTheLimitsComeFromTheDevice()
        {
            Assert.StartsWith("ok", Run("DPIStages Set Stages=400x400,3200x3200 ActiveStage=1"));
            Assert.Contains("ActiveStage=1 Stages=[X=400 Y=400, X=3200 Y=3200]", Run("DPIStages Get"));
            Assert.Equal(3200u, Device.DPIStages[1].X);
            // Min and Max are read from the device, so Get shows Module1's limits rather than any
            // stored values.
            Assert.Contains($"Min={Module1.MinDPI} Max={Module1.MaxDPI}", Run("DPILimits Get"));
        }

        [Fact]
        public void PollingRateIsSetOnDeviceAndKeptInStorage()
        {
            Assert.StartsWith("ok", Run("PollingRate Set Value=500"));
            Assert.Contains("Value=500", Run("PollingRate Get"));
            Assert.Equal((ushort)500, Device.PollingRate);
        }

        [Fact]
        public void BrightnessIsSetAndAChangeOnTheDeviceReachesTheCallback()
        {
            Assert.StartsWith("ok", Run("LedBrightness Set State=1 Brightness=100"));
            Assert.Contains("Brightness=100", Run("LedBrightness Get"));
            Assert.Equal(100u, Device.Brightness);
            // A brightness change made on the device side comes back as a callback line that names
            // the handle and the new value.
            Assert.Contains($"brightness of {_host.Mouse.Handle} changed to 42", Run("host brightness 42"));
            Assert.Contains("turned off", Run("host brightness-state off"));
        }

        [Fact]
        public void PowerStateSettingsUiSettingsAndDefaultMappings()
        {
            Run("LedBrightness Set State=1 Brightness=90", "LedPowerState Set State=0");
            // Power state 0 puts device brightness at 0, and state 1 restores the 90 set before.
            Assert.Equal(0u, Device.PowerBrightness);
            Run("LedPowerState Set State=1");
            Assert.Equal(90u, Device.PowerBrightness);

            Assert.Contains("IdleMinutes=5", Run("LedPowerSettings Set TurnOffOnIdle=true IdleMinutes=5", "LedPowerSettings Get"));
            Assert.Contains("ok: Device=#1 Settings=light".Replace("#1", "#" + _host.Mouse.Handle),
                Run("UISettings Add Settings=dark", "UISettings Set Settings=light", "UISettings Get"));
            // Once the settings are deleted, the Get that follows them answers failed.
            Assert.StartsWith("failed", Run("UISettings Delete", "UISettings Get").Split('\n')[1]);
            Assert.Contains("Button 7]", Run("DefaultMappings Get"));
        }

        [Fact]
        public void MappingsAreValidatedSentAndSwitched()
        {
            // Device mappings are cleared first, so the key check below sees only what this set
            // sends.
            Device.Mappings.Clear();
            Assert.StartsWith("ok", Run("Mappings Set MappingList=1,2"));
            Assert.Equal(new ushort[] { 1, 2 }, Device.Mappings.Keys.OrderBy(k => k));
            Assert.Equal(2, _host.MappingCallbacks.Registered.Count);

            Run("host mappings-updated");
            // The update fills in the default mappings, which brings both the device and the
            // callbacks up to seven.
            Assert.Equal(7, Device.Mappings.Count);
            Assert.Equal(7, _host.MappingCallbacks.Registered.Count);

            Run("MappingState Set State=0", "host lock on");
            Assert.False(Device.MappingEnabled);
            Assert.True(Device.FunctionLock);
        }

        [Fact]
        public void SurfacesAreCalibratedAndTheDeviceReportsBack()
        {
            Run("SensorCalibration AddSurface Name=Desk", "SensorCalibration RenameSurface Surface=Desk Name=Desk2");
            Assert.Contains("Name=Desk2 IsCalibrated=False", Run("SensorCalibration GetSurface Surface=Desk2"));

            Assert.StartsWith("ok", Run("SensorCalibration StartCalibration Surface=Desk2"));
            Assert.True(Device.Calibrating);
            // The seven measured values are stored on the device as per-surface data, and Desk2
            // becomes calibrated.
            Assert.Contains("Started", Run("host calibration measured 1 2 3 4 5 6 7"));
            Assert.Equal((7u, eSCalType.eSCalType_PerSurface), (Device.CalibrationData.Param7, Device.CalibrationType));
            Assert.Contains("IsCalibrated=True", Run("SensorCalibration GetSurface Surface=Desk2"));

            Assert.Contains("Stopped", Run("SensorCalibration StopCalibration"));
            Assert.False(Device.CalibrationEnabled);
            Assert.Contains("State=0", Run("SensorCalibration Get"));

            // Device data is cleared so that the next assert shows Set State=1 re-sending the
            // stored calibration (Param7 7) together with lift-off 2.
            Device.CalibrationData = default;
            Assert.StartsWith("ok", Run("SensorCalibration Set State=1 Surface=Desk2 LiftOff=2"));
            Assert.Equal((7u, 2u), (Device.CalibrationData.Param7, Device.LiftOff));
            // A stop coming from the device reports Stopped and switches calibration off, just as
            // StopCalibration does.
            Assert.Contains("Stopped", Run("host calibration stopped"));
            Assert.False(Device.CalibrationEnabled);

            Assert.StartsWith("ok", Run("SensorCalibration DeleteSurface Surface=Desk2"));
            Assert.StartsWith("failed", Run("SensorCalibration GetSurface Surface=Desk2"));
        }

        [Fact]
        public void PluggingReachesEveryResolverAndTheFirmwareCheck()
        {
            long first = _host.Mouse.Handle;
            // Unplugging runs the firmware check and removes every registration for the old
            // handle, along with its entry in the firmware-check list.
            Assert.Contains("firmware check True", Run("host unplug"));
            Assert.Equal(0, Module1.State(first).Registrations);
            Assert.DoesNotContain((ulong)first, Module1.FirmwareCheckDevices);

            // Plugging back in runs start-up for the new handle: it makes seven registrations,
            // adds a firmware-check entry and pushes the stored rate of 1000 again.
            Assert.Contains("start-up ok", Run("host plug"));
            Assert.Equal(7, Device.Registrations);
            Assert.Contains((ulong)_host.Mouse.Handle, Module1.FirmwareCheckDevices);
            Assert.Equal((ushort)1000, Device.PollingRate);
        }
    }
}
