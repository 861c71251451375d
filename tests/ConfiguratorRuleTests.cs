using Xunit;

namespace Tests
{
    /// <summary>The configurator's rules that the jobs rest on.</summary>
    public class ConfiguratorRuleTests : HostTest
    {
        [Fact]
        public void EitherTheDeviceOrStorageMakesASetSucceed()
        {
            // The set answers ok even though the device keeps its start-up rate of 1000. Get
            // reports the stored 300, so storing the value alone is enough for the set to succeed.
            Assert.StartsWith("ok", Run("PollingRate Set Value=300"));
            Assert.Equal((ushort)1000, Device.PollingRate);
            Assert.Contains("Value=300", Run("PollingRate Get"));
        }

        [Fact]
        public void MappingsAreCorrectedAgainstTheDefaultsAndSaved()
        {
            Run("Mappings Set MappingList=1,2,9");
            // Although only 1, 2 and 9 were asked for, Get lists all seven default buttons, so the
            // list is rebuilt against the defaults before it is stored.
            Assert.Contains("MappingList=[Button 1, Button 2, Button 3, Button 4, Button 5, Button 6, Button 7]", Run("Mappings Get"));

            // Saved corrected, so an update has nothing left to push.
            Run("host mappings-updated");
            Assert.Equal(3, _host.MappingCallbacks.Registered.Count);
        }

        [Fact]
        public void MappingsUpdatesReachOnlyAConnectedMouse()
        {
            Run("Mappings Set MappingList=1");
            // A handle that is not the mouse's adds nothing, which leaves the one registration
            // made by the set.
            _host.Checker.RaiseMappingsUpdated(_host.Mouse.Handle + 1000);
            Assert.Single(_host.MappingCallbacks.Registered);

            _host.Checker.RaiseMappingsUpdated(0);
            // A handle of zero does reach the mouse, and the update brings the registrations up to
            // the seven defaults.
            Assert.Equal(7, _host.MappingCallbacks.Registered.Count);
        }

        [Fact]
        public void DeletingTheLastProfileFails()
        {
            // After start-up the default profile is the only one, so deleting it answers failed.
            Assert.StartsWith("failed", Run("Profile Delete"));
            Assert.Contains("0 profiles", Run("Profile Count"));
        }

        [Fact]
        public void CalibrationSetSwitchesOffOrSendsTheActiveSurface()
        {
            Run("SensorCalibration AddSurface Name=Pad SurfaceID=SurfaceIndex_FabricPad", "SensorCalibration StartCalibration Surface=Pad",
                "host calibration measured 4");
            // FabricPad is a built-in surface, so enabling it sends the preset type with the
            // matching device surface, even though a value was measured.
            Assert.StartsWith("ok", Run("SensorCalibration Set State=1 Surface=Pad LiftOff=1"));
            Assert.Equal((eSCalType.eSCalType_Preset, eMouseSurfaceID.eMouseSurface_FabricPad), (Device.CalibrationType, Device.Surface));

            Assert.StartsWith("ok", Run("SensorCalibration Set State=0"));
            Assert.Equal((false, eSCalType.eSCalType_None), (Device.CalibrationEnabled, Device.CalibrationType));
            Assert.Contains("State=0", Run("SensorCalibration Get"));
        }

        [Fact]
        public void StartUpRestoresTheCustomCalibration()
        {
            // Desk is added without a SurfaceID, so it is calibrated from the seven measured
            // values.
            Run("SensorCalibration AddSurface Name=Desk", "SensorCalibration StartCalibration Surface=Desk",
                "host calibration measured 1 2 3 4 5 6 7", "SensorCalibration Set State=1 Surface=Desk");

            Run("host unplug", "host plug");
            Assert.True(Device.CalibrationEnabled);
            // Replugging runs start-up again, which sends the stored calibration: Param7 is 7, the
            // seventh measured value, and the type is per-surface.
            Assert.Equal((7u, eSCalType.eSCalType_PerSurface), (Device.CalibrationData.Param7, Device.CalibrationType));
        }
    }
}
