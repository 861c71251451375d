// Stand-in for the suite service's own objects that the packages take: logger, connected-device
// list, device detection, feature-mode events, the device callbacks, the lighting state and
// manager, the feature manager, and the mappings checker and callback manager. What they are told
// is kept in Journal, so the host can show it.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.ChromaSDKLib;
using Common.Configurator;
using Common.DeviceCallbacks;
using Common.DeviceDetection;
using Common.Feature.Mode;
using Common.Feature.ModeLib;
using Common.Internal;
using Common.LightingLib;
using Common.MacroLib;
using Common.MappingsLib;
using Contract.Common;
using Contract.MappingsLib;
using Contract.SensorCalibrationLib;

namespace Host
{
    public class Journal : List<string> { }

    public class TextLogger : ITextLogger
    {
        public readonly List<string> Errors = new List<string>();

        public void Error(string format, params object[] args) => Errors.Add(Write("error", format, args));
        public void Warn(string format, params object[] args) => Write("warn", format, args);
        public void Info(string format, params object[] args) => Write("info", format, args);
        public void Debug(string format, params object[] args) => Write("debug", format, args);

        private static string Write(string level, string format, object[] args)
        {
            string line = args.Length == 0 ? format : string.Format(format, args);
            Console.Error.WriteLine($"[{level}] {line}");
            return line;
        }
    }

    public class ConnectedDevices : IThreadSafeList<ConnectedDevice>
    {
        private readonly List<ConnectedDevice> _devices = new List<ConnectedDevice>();

        public IEnumerable<ConnectedDevice> List
        {
            get { lock (_devices) return _devices.ToList(); }
        }

        public void Add(Device device)
        {
            lock (_devices) _devices.Add(new ConnectedDevice { Device = device });
        }

        public void Remove(Device device)
        {
            lock (_devices) _devices.RemoveAll(c => c.Device.Handle == device.Handle);
        }
    }

    public class DeviceDetection : IDeviceDetection
    {
        public event DeviceDetectionHandler DeviceAdded;
        public event DeviceDetectionHandler DeviceRemoved;

        public void Add(Device device) => DeviceAdded?.Invoke(new DeviceDetection_EventArgs { Device = device });
        public void Remove(Device device) => DeviceRemoved?.Invoke(new DeviceDetection_EventArgs { Device = device });
    }

    public class FeatureModeEvents : IFeatureModeEvents
    {
        public event FeatureModeHandler DriverModeSet;
        public event FeatureModeHandler FirmwareModeSet;

        public void RaiseDriverModeSet(Device device) => DriverModeSet?.Invoke(device);
        public void RaiseFirmwareModeSet(Device device) => FirmwareModeSet?.Invoke(device);
    }

    /// <summary>The service's device callbacks: what the resolvers report is journaled, and the
    /// clutch and calibration events reach their subscribers.</summary>
    public class DeviceCallbacks : IMacroCallback, IGUIDCallback, IKeymapSwitchCallback, IWindowsCommandCallback,
        IInterDeviceCallback, IProfileCallback, IBrightnessCallback, ISensorCalibrationCallback, IDPICallback
    {
        private readonly Journal _journal;

        public DeviceCallbacks(Journal journal) => _journal = journal;

        public event CalibrationStatusChangeHandler CalibrationStatusChangeEvent;
        public event DPIClutchHandler DPIClutchEvent;

        public void BrightnessChange(long handle, int brightness) => _journal.Add($"brightness of {handle} changed to {brightness}");
        public void BrightnessStateChange(long handle, bool state) => _journal.Add($"brightness of {handle} turned {(state ? "on" : "off")}");

        public void CalibrationStatusChange(long handle, CalibrationStatus status, object data)
        {
            _journal.Add($"calibration of {handle}: {status}");
            CalibrationStatusChangeEvent?.Invoke(handle, status, data);
        }

        public void DPIClutch(long handle, uint x, uint y, bool isKeyDown) => DPIClutchEvent?.Invoke(handle, x, y, isKeyDown);
    }

    public class ChromaLighting : IChromaLightingState, IChromaLightingManager
    {
        private readonly Journal _journal;
        public readonly Dictionary<uint, bool> SynapseLighting = new Dictionary<uint, bool>();

        public ChromaLighting(Journal journal) => _journal = journal;

        public void SetState(bool state, Device device) => _journal.Add($"chroma lighting of {device.Handle} {(state ? "on" : "off")}");

        public bool IsSynapseLightingEnabled(uint productId, bool defaultValue) =>
            SynapseLighting.TryGetValue(productId, out bool enabled) ? enabled : defaultValue;
    }

    /// <summary>A device has a feature when a configurator of its model lists it.</summary>
    public class FeatureManager : IFeatureManager
    {
        private readonly IEnumerable<IConfiguratorFeatures> _features;

        public FeatureManager(IEnumerable<IConfiguratorFeatures> features) => _features = features;

        public bool HasFeature(Device device, Guid feature) =>
            _features.Any(f => f.DeviceInstance.Product_ID == device.Product_ID && f.Features.Contains(feature));
    }

    public class MappingCallbackManager : IMappingCallbackManager
    {
        private readonly Journal _journal;
        public List<Mapping> Registered = new List<Mapping>();

        public MappingCallbackManager(Journal journal) => _journal = journal;

        public void Register(List<Mapping> mappings)
        {
            Registered = mappings.ToList();
            _journal.Add($"mapping callbacks registered for {mappings.Count} inputs");
        }
    }

    /// <summary>Mappings are valid when they hold each default input once and no other input; a
    /// missing input gets its default and a foreign or repeated one is dropped.</summary>
    public class MappingsChecker : IMappingsChecker
    {
        public event MappingsUpdatedHandler MappingsUpdatedEvent;

        public void RaiseMappingsUpdated(long handle) => MappingsUpdatedEvent?.Invoke(handle);

        public bool ValidateMappings(Device device, ref List<Mapping> mappings, List<Mapping> defaults)
        {
            List<Mapping> given = mappings ?? new List<Mapping>();
            var valid = defaults.Select(d => given.FirstOrDefault(m => m.DKMInput == d.DKMInput && m.InputType == d.InputType) ?? d).ToList();
            if (valid.SequenceEqual(given))
                return true;

            mappings = valid;
            return false;
        }
    }
}
