// Stand-in for the suite service SDK's interfaces and base classes (Common.*) and for
// SimpleInjector.Packaging's IPackage: only the members that the parts call or implement.
using System;
using System.Collections.Generic;
using System.Linq;
using Contract.Common;
using Contract.MappingsLib;
using Contract.SensorCalibrationLib;

namespace SimpleInjector.Packaging
{
    public interface IPackage
    {
        void RegisterServices(Container container);
    }
}

namespace Common.Internal
{
    public interface ITextLogger
    {
        void Error(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Info(string format, params object[] args);
        void Debug(string format, params object[] args);
    }

    public interface IThreadSafeList<T>
    {
        IEnumerable<T> List { get; }
    }

    public class ConnectedDevice
    {
        public Device Device { get; set; }
    }

    public interface IDeviceInstance
    {
        uint Edition_ID { get; }
        uint Product_ID { get; }
        string SKU_ID { get; }
        uint Vendor_ID { get; }
        uint Base_Product_ID { get; }
        string Name { get; }
        uint Type { get; }
        bool IsWireless { get; }
    }

    public interface ISupportedBasicEffectInstance
    {
        List<string> SupportedBasicEffects { get; }
    }

    public static class Constants
    {
        public const uint IXTELIN_VID = 0x2E1C;
    }

    public interface IFeatureResolver<T>
    {
        bool Add(ref T item);
        bool Delete(T item);
        bool Get(ref T item);
        bool Set(T item);
    }

    public interface IDeviceFeatureResolver<T> : IFeatureResolver<T>
    {
        int Id { get; }
    }

    public interface IDataFeatureResolver<T> : IFeatureResolver<T>
    {
        int Id { get; }
    }
}

namespace Common.Configurator
{
    using Common.Internal;

    public abstract class BaseConfigurator
    {
        private readonly IThreadSafeList<ConnectedDevice> _connectedDevices;

        protected BaseConfigurator(ITextLogger logger, IThreadSafeList<ConnectedDevice> connectedDevices)
        {
            _connectedDevices = connectedDevices;
        }

        public List<Guid> Features { get; } = new List<Guid>();
        public IDeviceInstance DeviceInstance { get; set; }

        /// <summary>The connected devices of this configurator's model.</summary>
        public IEnumerable<Device> Devices =>
            _connectedDevices.List.Select(c => c.Device).Where(d => d.Product_ID == DeviceInstance.Product_ID);

        public abstract bool DoCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command);
    }

    public interface IConfiguratorCommand<TFeature, TResult>
    {
        bool CanExecute(BaseConfigurator configurator);
        void Execute(IFeatureResolver<TFeature> resolver);
        string Error { get; }
    }

    public interface IConfiguratorImpl
    {
        BaseConfigurator Configurator { get; set; }
    }

    public interface IConfiguratorFeatures
    {
        IDeviceInstance DeviceInstance { get; }
        IEnumerable<Guid> Features { get; }
    }

    public interface IFeatureManager
    {
        bool HasFeature(Device device, Guid feature);
    }
}

namespace Common.DeviceDetection
{
    public class DeviceDetection_EventArgs : EventArgs
    {
        public Device Device { get; set; }
    }

    public delegate void DeviceDetectionHandler(DeviceDetection_EventArgs args);

    public interface IDeviceDetection
    {
        event DeviceDetectionHandler DeviceAdded;
        event DeviceDetectionHandler DeviceRemoved;
    }
}

namespace Common.DeviceCallbacks
{
    public interface IGUIDCallback { }
    public interface IKeymapSwitchCallback { }
    public interface IWindowsCommandCallback { }
    public interface IInterDeviceCallback { }
    public interface IProfileCallback { }

    public interface IBrightnessCallback
    {
        void BrightnessChange(long handle, int brightness);
        void BrightnessStateChange(long handle, bool state);
    }

    public delegate void CalibrationStatusChangeHandler(long handle, CalibrationStatus status, object data);

    public interface ISensorCalibrationCallback
    {
        event CalibrationStatusChangeHandler CalibrationStatusChangeEvent;
        void CalibrationStatusChange(long handle, CalibrationStatus status, object data);
    }

    public delegate void DPIClutchHandler(long handle, uint x, uint y, bool isKeyDown);

    public interface IDPICallback
    {
        event DPIClutchHandler DPIClutchEvent;
    }

    public class DPIEventArgs : EventArgs
    {
        public long Handle { get; set; }
        public uint X { get; set; }
        public uint Y { get; set; }
    }
}

namespace Common.MacroLib
{
    public interface IMacroCallback { }
    public class MacroEventDictionary : Dictionary<Guid, object> { }
}

namespace Common.Feature.Mode
{
    public delegate void FeatureModeHandler(Device device);
}

namespace Common.Feature.ModeLib
{
    using Common.Feature.Mode;

    public interface IFeatureModeEvents
    {
        event FeatureModeHandler DriverModeSet;
        event FeatureModeHandler FirmwareModeSet;
    }
}

namespace Common.FirmwareCheckLib
{
    public interface IFirmwareCheck
    {
        bool DeviceAdded(uint Pid, ulong hInst);
        bool DeviceRemoved(ulong hInst);
        uint PID { get; set; }
    }
}

namespace Common.LightingLib
{
    public interface IChromaLightingState
    {
        void SetState(bool state, Device device);
    }
}

namespace Common.ChromaSDKLib
{
    public interface IChromaLightingManager
    {
        bool IsSynapseLightingEnabled(uint productId, bool defaultValue);
    }
}

namespace Common.MappingsLib
{
    using Common.Internal;
    using Contract.MappingStateLib;

    public delegate void MappingsUpdatedHandler(long handle);

    public interface IMappingsChecker
    {
        event MappingsUpdatedHandler MappingsUpdatedEvent;
        /// <summary>False when the list had to be corrected against the defaults.</summary>
        bool ValidateMappings(Device device, ref List<Mapping> mappings, List<Mapping> defaults);
    }

    public interface IMappingCallbackManager
    {
        void Register(List<Mapping> mappings);
    }

    public interface IMappingsResolver
    {
        bool Set(MappingState item);
    }

    public interface IDataMappingsResolver : IDataFeatureResolver<Mappings>, IMappingsResolver { }

    public interface IDeviceMappingsResolver : IMappingsResolver
    {
        int Id { get; }
        bool Set(Mappings item);
    }

    public interface IDeviceMappingsFunctionLock
    {
        bool SetFunctionLock(Device device, bool enabled);
    }
}

namespace Common.ProfileLib
{
    using Common.Internal;

    public interface IProfileResolver
    {
        bool Count(Device device, ref int count);
        bool GetAt(int index, ref Profile item);
        bool Rename(Profile item);
        bool Duplicate(ref Profile item);
        bool Import(ref Profile item);
    }

    public interface IDataProfileResolver : IProfileResolver, IDataFeatureResolver<Profile> { }
}

namespace Common.SensorCalibrationLib
{
    public interface ISensorCalibrationResolver
    {
        bool AddSurface(Device device, ref Surface surface);
        bool DeleteSurface(Device device, Guid guid);
        bool RenameSurface(Device device, Surface surface);
        bool GetSurface(Device device, ref Surface surface);
        bool StartCalibration(Device device, SurfaceID surface, Guid guid);
        bool StopCalibration(Device device);
    }
}

namespace Common.PixartSensorCalibrationDataLib
{
    using Common.SensorCalibrationLib;

    public class PixartSensorData
    {
        public uint Param1 { get; set; }
        public uint Param2 { get; set; }
        public uint Param3 { get; set; }
        public uint Param4 { get; set; }
        public uint Param5 { get; set; }
        public uint Param6 { get; set; }
        public uint Param7 { get; set; }
    }

    public class PixartCalibrationData
    {
        public Guid Id { get; set; }
        public SurfaceID SurfaceID { get; set; }
        public PixartSensorData SensorData { get; set; }
    }

    public class PixartCalibration
    {
        public static Guid _id = new Guid("5b1e0f3a-0011-4c1e-9a00-000000000011");
        public Device Device { get; set; }
        public List<PixartCalibrationData> CustomCalibrationData { get; set; } = new List<PixartCalibrationData>();
    }

    public interface IDeviceSensorCalibrationResolver_Pixart<TData>
    {
        int Id { get; }
        bool StartCalibration(Device device, SurfaceID surface, Guid guid);
        bool StopCalibration(Device device);
        bool EnableSensorCalibration(Device device, bool state);
        bool SetSensorCalibration(Device device, uint liftOff, TData data);
        bool Get(ref SensorCalibration item);
        bool Set(SensorCalibration item);
    }

    public interface IDataSensorCalibrationResolver_Pixart<TData, TTotal> : ISensorCalibrationResolver, Common.Internal.IDataFeatureResolver<SensorCalibration>
    {
        bool SetSensorCalibration(Device device, uint liftOff, TData data);
        bool GetCalibrationData(ref TTotal item);
        bool SetCalibrationData(TTotal item);
    }
}
