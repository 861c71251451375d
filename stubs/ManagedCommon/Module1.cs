// Stand-in for the native feature module, and so for the mouse itself: it keeps, per device
// handle (sDeviceInst.device), what was last set on the device, answers what only the mouse knows
// (its DPI limits), and calls the registered feature callbacks when the host says that the
// device raised an event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

public unsafe static class Module1
{
    public const uint ModulePid = 0x005C;
    public const uint MinDPI = 100, MaxDPI = 20000;

    public class DeviceState
    {
        public int Registrations;
        public ushort PollingRate;
        public uint DPIX, DPIY;
        public bool DPIIndependent;
        public List<sDPIStage> DPIStages = new List<sDPIStage>();
        public uint ActiveStage;
        public uint LedState, Brightness, PowerBrightness;
        public Dictionary<ushort, sRSy3_MapCtrl> Mappings = new Dictionary<ushort, sRSy3_MapCtrl>();
        public bool MappingEnabled = true, FunctionLock;
        public bool DriverMode, SynapseLighting;
        public bool CalibrationEnabled, Calibrating;
        public eSCalType CalibrationType;
        public eMouseSurfaceID Surface = eMouseSurfaceID.eMouseSurface_Uninitialize;
        public uint LiftOff;
        public sSCalPh1Data CalibrationData;
    }

    public static readonly Dictionary<long, DeviceState> Devices = new Dictionary<long, DeviceState>();
    public static readonly HashSet<ulong> FirmwareCheckDevices = new HashSet<ulong>();
    public static readonly List<FeatureCallbackFn> Callbacks = new List<FeatureCallbackFn>();
    public static int InitCount;
    public static bool DriverMode;

    public static DeviceState State(long handle)
    {
        if (!Devices.TryGetValue(handle, out var state))
            Devices[handle] = state = new DeviceState();
        return state;
    }

    private static DeviceState S(sDeviceInst* p) => State(p->device);

    // Module
    public static bool Feature_Init() { InitCount++; return true; }
    public static bool Feature_DeInit() { if (InitCount == 0) return false; InitCount--; return true; }
    public static uint Feature_GetModulePid() => ModulePid;
    public static bool Feature_AddDevice(sDeviceInst* p) { S(p).Registrations++; return true; }
    public static bool Feature_RemoveDevice(sDeviceInst* p) { S(p).Registrations--; return true; }
    public static void Feature_SetDriverMode(bool enabled) => DriverMode = enabled;
    public static void Feature_LogMessage(bool error, sbyte* fnName, sbyte* msg) =>
        Console.Error.WriteLine($"{new string(fnName)}: {new string(msg)}");
    public static void Feature_RegisterCallback(FeatureCallbackFn callback) => Callbacks.Add(callback);
    public static void* @new(int size)
    {
        IntPtr block = Marshal.AllocHGlobal(size);
        for (int i = 0; i < size; i++) Marshal.WriteByte(block, i, 0);
        return (void*)block;
    }
    public static void delete(void* block, int size) => Marshal.FreeHGlobal((IntPtr)block);

    // Firmware check
    public static bool DeviceStatus_AddDevice(uint pid, ulong hInst) => pid == ModulePid && FirmwareCheckDevices.Add(hInst);
    public static bool DeviceStatus_RemoveDevice(ulong hInst) => FirmwareCheckDevices.Remove(hInst);

    // Mappings
    public static bool Mapping_ClearMappingCache(sDeviceInst* p) { S(p).Mappings.Clear(); return true; }
    public static bool Mapping_SetEnabled(sDeviceInst* p, bool enabled) { S(p).MappingEnabled = enabled; return true; }
    public static bool Mapping_SetMapping(sDeviceInst* p, sRSy3_MapCtrl* ctrl) { S(p).Mappings[ctrl->DKMInput] = *ctrl; return true; }
    public static bool Mapping_SetKeymapList(sDeviceInst* p, sKeymapInfo* keymaps, uint count) => keymaps != null || count == 0;
    public static bool Mapping_SetDPadMode(sDeviceInst* p, sKeymapInfo* info, eDPadMode mode) => false;
    public static bool Mapping_SetFunctionLock(sDeviceInst* p, bool enabled) { S(p).FunctionLock = enabled; return true; }
    public static bool Mapping_SetAnalogGlobalActuationPoint(sDeviceInst* p, byte point) => false;
    public static bool Mapping_SetAnalogGlobalSecondaryActuationPoint(sDeviceInst* p, byte point) => false;
    /// <summary>This mouse sends inter-device commands from the keys 0xF0 to 0xFF.</summary>
    public static bool IsInterDeviceCommandKey(byte key) => key >= 0xF0;

    // Driver mode and lighting
    public static bool DriverMode_SetEnabled(sDeviceInst* p, bool enabled, bool synapseLighting)
    {
        S(p).DriverMode = enabled;
        S(p).SynapseLighting = synapseLighting;
        return true;
    }
    public static bool LTBright_SetBrightness(sDeviceInst* p, uint state, uint brightness, int zone)
    {
        if (brightness > 255) return false;
        S(p).LedState = state;
        S(p).Brightness = brightness;
        return true;
    }
    public static bool LTPwrSt_SetBrightness(sDeviceInst* p, uint brightness)
    {
        if (brightness > 255) return false;
        S(p).PowerBrightness = brightness;
        return true;
    }

    // Sensor
    public static bool PollRate_SetPollingRate(sDeviceInst* p, ushort rate)
    {
        if (rate != 125 && rate != 500 && rate != 1000) return false;
        S(p).PollingRate = rate;
        return true;
    }
    private static bool InRange(uint dpi) => dpi >= MinDPI && dpi <= MaxDPI;
    public static bool Sens_SetDPI(sDeviceInst* p, uint x, uint y)
    {
        if (!InRange(x) || !InRange(y)) return false;
        S(p).DPIX = x;
        S(p).DPIY = y;
        return true;
    }
    public static bool Sens_SetDPIIndependent(sDeviceInst* p, bool independent) { S(p).DPIIndependent = independent; return true; }
    public static bool Sens_SetDPIStages(sDeviceInst* p, sDPIStage* stages, uint count, uint active)
    {
        if (count > 5 || (count > 0 && active >= count)) return false;
        var list = new List<sDPIStage>();
        for (int i = 0; i < count; i++)
        {
            if (!InRange(stages[i].X) || !InRange(stages[i].Y)) return false;
            list.Add(stages[i]);
        }
        S(p).DPIStages = list;
        S(p).ActiveStage = active;
        return true;
    }
    public static bool Sens_GetDPILimits(sDeviceInst* p, uint* min, uint* max)
    {
        *min = MinDPI;
        *max = MaxDPI;
        return true;
    }

    // Surface calibration
    public static bool SCal_SequenceStart(sDeviceInst* p, eMouseSurfaceID surface)
    {
        if (!S(p).CalibrationEnabled) return false;
        S(p).Calibrating = true;
        S(p).Surface = surface;
        return true;
    }
    public static bool SCal_SequenceStop(sDeviceInst* p) { S(p).Calibrating = false; return true; }
    public static bool SCal_SetCalibrationEnabled(sDeviceInst* p, bool enabled)
    {
        S(p).CalibrationEnabled = enabled;
        if (!enabled) S(p).CalibrationType = eSCalType.eSCalType_None;
        return true;
    }
    public static bool SCal_GetCalibrationType(sDeviceInst* p, eSCalType* type) { *type = S(p).CalibrationType; return true; }
    public static bool SCal_SetHysteresisState(sDeviceInst* p, bool enabled) => true;
    public static bool SCal_SetSmartTracking(sDeviceInst* p, uint liftOff, uint landing) { S(p).LiftOff = liftOff; return true; }
    private static bool SetCal(sDeviceInst* p, eSCalType type, eMouseSurfaceID surface, uint liftOff)
    {
        if (!S(p).CalibrationEnabled || surface == eMouseSurfaceID.eMouseSurface_Invalid) return false;
        S(p).CalibrationType = type;
        S(p).Surface = surface;
        S(p).LiftOff = liftOff;
        return true;
    }
    public static bool SCal_SetData(sDeviceInst* p, sAvParams* data, uint liftOff) => SetCal(p, eSCalType.eSCalType_Legacy, S(p).Surface, liftOff);
    public static bool SCal_SetData(sDeviceInst* p, sAvParams* data, uint liftOff, uint landing) => SetCal(p, eSCalType.eSCalType_Legacy, S(p).Surface, liftOff);
    public static bool SCal_SetData(sDeviceInst* p, eMouseSurfaceID surface, sSCalPh1Data* data, uint liftOff)
    {
        if (!SetCal(p, eSCalType.eSCalType_Preset, surface, liftOff)) return false;
        S(p).CalibrationData = *data;
        return true;
    }
    public static bool SCal_SetData(sDeviceInst* p, sSCalPh1Data* data, uint liftOff)
    {
        if (!SetCal(p, eSCalType.eSCalType_PerSurface, eMouseSurfaceID.eMouseSurface_Current, liftOff)) return false;
        S(p).CalibrationData = *data;
        return true;
    }
    public static bool SCal_SetData(sDeviceInst* p, eMouseSurfaceID surface, uint liftOff, uint landing) => SetCal(p, eSCalType.eSCalType_Preset, surface, liftOff);
    public static bool SCal_SetData(sDeviceInst* p, eMouseSurfaceID surface, uint liftOff) => SetCal(p, eSCalType.eSCalType_Preset, surface, liftOff);
    public static bool SCal_SequenceGetResult(sDeviceInst* p, sAvParams* data, eMouseSurfaceID* surface)
    {
        *data = new sAvParams { Average = S(p).CalibrationData.Param1, Peak = S(p).CalibrationData.Param2 };
        *surface = S(p).Surface;
        return true;
    }
    public static bool SCal_SequenceGetResult(sDeviceInst* p, sSCalPh1Data* data, eMouseSurfaceID* surface)
    {
        *data = S(p).CalibrationData;
        *surface = S(p).Surface;
        return true;
    }

    // What the mouse raises, as the host reports it.
    public static void Raise(long handle, eFTCbEvent evt, byte[] data)
    {
        IntPtr pDev = Marshal.AllocHGlobal(sizeof(sDeviceInst));
        IntPtr pData = Marshal.AllocHGlobal(Math.Max(1, data.Length));
        try
        {
            *(sDeviceInst*)pDev = new sDeviceInst { pid = ModulePid, device = handle };
            Marshal.Copy(data, 0, pData, data.Length);
            foreach (var callback in Callbacks.ToList())
                callback(pDev, evt, pData);
        }
        finally
        {
            Marshal.FreeHGlobal(pDev);
            Marshal.FreeHGlobal(pData);
        }
    }

    /// <summary>The brightness was changed on the device itself.</summary>
    public static void DeviceBrightnessChange(long handle, int brightness)
    {
        State(handle).Brightness = (uint)brightness;
        Raise(handle, eFTCbEvent.eFTBrightnessChange, BitConverter.GetBytes(brightness));
    }

    public static void DeviceBrightnessState(long handle, bool on)
    {
        State(handle).LedState = on ? 1u : 0u;
        Raise(handle, eFTCbEvent.eFTBrightnessState, new[] { (byte)(on ? 1 : 0) });
    }

    /// <summary>The device finished measuring a surface: its result data, then the started event.</summary>
    public static void CalibrationMeasured(long handle, sSCalPh1Data data)
    {
        State(handle).CalibrationData = data;
        State(handle).Calibrating = false;
        Raise(handle, eFTCbEvent.eFTSCalStarted, new byte[0]);
    }

    public static string Describe(long handle)
    {
        var s = State(handle);
        return $"device {handle}: registrations={s.Registrations} firmwareCheck={FirmwareCheckDevices.Contains((ulong)handle)} " +
               $"driverMode={s.DriverMode} pollingRate={s.PollingRate} dpi={s.DPIX}x{s.DPIY} independent={s.DPIIndependent} " +
               $"stages=[{string.Join(",", s.DPIStages.Select(st => $"{st.X}x{st.Y}"))}] active={s.ActiveStage} " +
               $"led={s.LedState}/{s.Brightness} power={s.PowerBrightness} mappings=[{string.Join(",", s.Mappings.Keys)}] " +
               $"mappingEnabled={s.MappingEnabled} functionLock={s.FunctionLock} calibration={s.CalibrationEnabled} " +
               $"calibrating={s.Calibrating} type={s.CalibrationType} surface={s.Surface} liftOff={s.LiftOff} " +
               $"data={s.CalibrationData.Param1},{s.CalibrationData.Param7}";
    }
}
