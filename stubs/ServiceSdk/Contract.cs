// Stand-in for the suite service SDK's contract types (Contract.*): plain data classes with the
// members that the parts use. Inside Contract.* `System` means Contract.System, hence global::System.
using Guid = global::System.Guid;

namespace Contract.Common
{
    public class Device
    {
        public uint Product_ID { get; set; }
        public long Handle { get; set; }
        public uint Type { get; set; }
        public string Name { get; set; }

        /// <summary>The UI compares devices with Equals: the same handle is the same device.</summary>
        public override bool Equals(object obj) => obj is Device other && other.Handle == Handle;

        public override int GetHashCode() => Handle.GetHashCode();
    }

    public class Profile
    {
        public static Guid _id = new Guid("5b1e0f3a-0001-4c1e-9a00-000000000001");
        public Device Device { get; set; }
        public string Name { get; set; }
        public Guid ProfileId { get; set; }
    }
}

namespace Contract.Feature.Mode
{
    public class FeatureMode
    {
        public static Guid _id = new Guid("5b1e0f3a-0002-4c1e-9a00-000000000002");
        public Contract.Common.Device Device { get; set; }
        public int Mode { get; set; }
    }
}

namespace Contract.DPILib
{
    public class DPI
    {
        public static Guid _id = new Guid("5b1e0f3a-0003-4c1e-9a00-000000000003");
        public Contract.Common.Profile Profile { get; set; }
        public Contract.Common.Device Device { get; set; }
        public uint X { get; set; } = 800;
        public uint Y { get; set; } = 800;
        public bool Independent { get; set; }
    }
}

namespace Contract.DPILimitsLib
{
    public class DPILimits
    {
        public static Guid _id = new Guid("5b1e0f3a-0004-4c1e-9a00-000000000004");
        public Contract.Common.Device Device { get; set; }
        public uint Min { get; set; }
        public uint Max { get; set; }
    }
}

namespace Contract.DPIStagesLib
{
    public class DPIStage
    {
        public uint X { get; set; }
        public uint Y { get; set; }
    }

    public class DPIStages
    {
        public static Guid _id = new Guid("5b1e0f3a-0005-4c1e-9a00-000000000005");
        public Contract.Common.Profile Profile { get; set; }
        public Contract.Common.Device Device { get; set; }
        public uint ActiveStage { get; set; } = 1;
        public global::System.Collections.Generic.List<DPIStage> Stages { get; set; } = new global::System.Collections.Generic.List<DPIStage>
        {
            new DPIStage { X = 400, Y = 400 }, new DPIStage { X = 800, Y = 800 }, new DPIStage { X = 1600, Y = 1600 }
        };
    }
}

namespace Contract.LedBrightnessLib
{
    public class LedBrightness
    {
        public static Guid _id = new Guid("5b1e0f3a-0006-4c1e-9a00-000000000006");
        public Contract.Common.Profile Profile { get; set; }
        public Contract.Common.Device Device { get; set; }
        public uint State { get; set; } = 1;
        public uint Brightness { get; set; } = 255;
    }
}

namespace Contract.LedPowerStateLib
{
    public class LedPowerState
    {
        public static Guid _id = new Guid("5b1e0f3a-0007-4c1e-9a00-000000000007");
        public Contract.Common.Device Device { get; set; }
        public uint State { get; set; }
    }
}

namespace Contract.LedPowerSettingsLib
{
    public class LedPowerSettings
    {
        public static Guid _id = new Guid("5b1e0f3a-0008-4c1e-9a00-000000000008");
        public Contract.Common.Profile Profile { get; set; }
        public Contract.Common.Device Device { get; set; }
        public bool TurnOffOnIdle { get; set; }
        public uint IdleMinutes { get; set; }
    }
}

namespace Contract.MappingsLib
{
    public enum InputType { Button, Key }

    /// <summary>Device key inputs; the named ones are those the UI compares with (their values are the stand-in's own).</summary>
    public enum DKMInput : ushort { DPIUP = 0x0201, DPIDOWN, DPICYCLE, DPICYCLEUP }

    public class Mapping
    {
        public InputType InputType { get; set; }
        public DKMInput DKMInput { get; set; }
        public bool IsHyperShift { get; set; }
        public bool IsDefault { get; set; }
        public MappingGroup MappingGroup { get; set; }
        public MouseInput MouseInput { get; set; }
        public SensitivityGroup SensitivityGroup { get; set; } = new SensitivityGroup();
        public MouseGroup MouseGroup { get; set; } = new MouseGroup();
        public KeyGroup KeyGroup { get; set; } = new KeyGroup();
        public Windows8CharmsGroup Windows8CharmsGroup { get; set; } = new Windows8CharmsGroup();
        public WindowsShortcutGroup WindowsShortcutGroup { get; set; } = new WindowsShortcutGroup();
        public MultimediaGroup MultimediaGroup { get; set; } = new MultimediaGroup();
        public ProfileGroup ProfileGroup { get; set; } = new ProfileGroup();
        public MacroGroup MacroGroup { get; set; } = new MacroGroup();
        public LaunchGroup LaunchGroup { get; set; } = new LaunchGroup();
    }

    // The members below are the ones the WPF parts (004, 005) read.
    public enum ExtendedKey { }

    public enum Modifier { }

    /// <summary>The mouse button a mapping is for; the names are the UI's hardware key names.</summary>
    public enum MouseInput { NONE, LEFTCLICK, RIGHTCLICK, WHEELCLICK, WHEELUP, WHEELDOWN, MIDDLECLICK4, MIDDLECLICK5 }

    public enum MappingGroup { MOUSE, KEY, SENSITIVITY, MACRO, Multimedia, Windows8Charms, WindowShortcut, ProfileSwitch, LAUNCHPROGRAM, DISABLE, HYPERSHIFT }

    public enum SensitivityAssignment { PLUS, MINUS, TOGGLE, INDEPENDENT_X_PLUS, INDEPENDENT_X_MINUS, INDEPENDENT_Y_PLUS }

    public enum MouseAssignment { LEFT_CLICK, RIGHT_CLICK, MIDDLE_CLICK, MIDDLE_CLICK4, MIDDLE_CLICK5, SCROLL_UP, SCROLL_DOWN, TILT_LEFT, TILT_RIGHT, MOUSE_BACKWARD }

    public enum Windows8CharmsAssignment { SEARCH, SHARE, START, DEVICES, SETTINGS, SNIPINGTOOL, CHARMS, REFRESH, SNAPCAMERA, JUMPLIST, METROMINIMISE, MAGNIFIER, LOCKSCREEN }

    public enum WindowsShortcutAssignment { MAXIMIZE, MINIMIZE, CLOSE, COPY, PASTE, UNDO, NEWTAB, TASKSWITCH, CUT }

    public enum MultimediaAssignment { VOLUMEUP, VOLUMEDOWN, MUTE, PLAY, PAUSE, NEXT, PREVIOUS, STOP, EMAIL, MYCOMPUTER, HOMEPAGE }

    public enum MacroPlaybackOption { ONCE, HOLD, TOGGLE, REPEAT, REPEATUNTILRELEASE }

    public class TurboMode
    {
        public bool IsTurbo { get; set; }
        public int KeysPerSecond { get; set; }
    }

    public class SensitivityGroup
    {
        public SensitivityAssignment SensitivityAssignment { get; set; }
        public bool Independent { get; set; }
        public uint X { get; set; }
        public uint Y { get; set; }
    }

    public class MouseGroup
    {
        public MouseAssignment MouseAssignment { get; set; }
        public TurboMode TurboMode { get; set; } = new TurboMode();
    }

    public class KeyAssignment
    {
        public uint Scancode { get; set; }
    }

    public class KeyGroup
    {
        public KeyAssignment KeyAssignment { get; set; } = new KeyAssignment();
        public TurboMode TurboMode { get; set; } = new TurboMode();
    }

    public class Windows8CharmsGroup
    {
        public Windows8CharmsAssignment Windows8CharmsAssignment { get; set; }
    }

    public class WindowsShortcutGroup
    {
        public WindowsShortcutAssignment WindowsShortcutAssignment { get; set; }
    }

    public class MultimediaGroup
    {
        public MultimediaAssignment MultimediaAssignment { get; set; }
    }

    public class ProfileGroup
    {
        public string Name { get; set; }
    }

    public class MacroGroup
    {
        public Guid Id { get; set; }
        public int RepeatCount { get; set; }
        public MacroPlaybackOption MacroPlaybackOption { get; set; }
    }

    public class LaunchGroup
    {
        public string Path { get; set; } = "";
        public string Url { get; set; } = "";
    }

    public class Mappings
    {
        public static Guid _id = new Guid("5b1e0f3a-0009-4c1e-9a00-000000000009");
        public Contract.Common.Profile Profile { get; set; }
        public Contract.Common.Device Device { get; set; }
        public global::System.Collections.Generic.List<Mapping> MappingList { get; set; } = new global::System.Collections.Generic.List<Mapping>();
    }
}

namespace Contract.DefaultMappingsLib
{
    public class DefaultMappings
    {
        public static Guid _id = new Guid("5b1e0f3a-000a-4c1e-9a00-00000000000a");
        public Contract.Common.Device Device { get; set; }
        public global::System.Collections.Generic.List<Contract.MappingsLib.Mapping> MappingList { get; set; } = new global::System.Collections.Generic.List<Contract.MappingsLib.Mapping>();
    }
}

namespace Contract.MappingStateLib
{
    public class MappingState
    {
        public Contract.Common.Device Device { get; set; }
        public int State { get; set; }
    }
}

namespace Contract.PollingRateLib
{
    public class PollingRate
    {
        public static Guid _id = new Guid("5b1e0f3a-000b-4c1e-9a00-00000000000b");
        public Contract.Common.Profile Profile { get; set; }
        public Contract.Common.Device Device { get; set; }
        public uint Value { get; set; } = 1000;
    }
}

namespace Contract.UISettingsLib
{
    public class UISettings
    {
        public static Guid _id = new Guid("5b1e0f3a-000c-4c1e-9a00-00000000000c");
        public Contract.Common.Device Device { get; set; }
        public string Settings { get; set; }
    }
}

namespace Contract.ChromaSDKLib
{
    public class ChromaSDK { public static Guid _id = new Guid("5b1e0f3a-000d-4c1e-9a00-00000000000d"); }
}

namespace Contract.LightingEffectsLib
{
    public class LightingEffects { public static Guid _id = new Guid("5b1e0f3a-000e-4c1e-9a00-00000000000e"); }
}

namespace Contract.BasicLightingEffectsLib
{
    public class BasicLightingEffects { public static Guid _id = new Guid("5b1e0f3a-000f-4c1e-9a00-00000000000f"); }
}

namespace Contract.System.LightingLib
{
    public class PowerSourceBrightness
    {
        public bool IsOn { get; set; }
        public uint Brightness { get; set; }
    }

    public class SystemLighting
    {
        public Contract.Common.Device Device { get; set; }
        public bool IsLinked { get; set; }
        public bool IsOn { get; set; }
        public uint Brightness { get; set; }
        public PowerSourceBrightness PluggedInBrightness { get; set; } = new PowerSourceBrightness();
        public PowerSourceBrightness OnBatteryBrightness { get; set; } = new PowerSourceBrightness();
    }
}

namespace Contract.SensorCalibrationLib
{
    /// <summary>Surface_Custom is a surface calibrated by the user; built-in surfaces are above zero.</summary>
    public enum SurfaceID
    {
        SurfaceIndex_Uninitialize = -2,
        Surface_Custom = -1,
        None = 0,
        SurfaceIndex_Touchpad, SurfaceIndex_Other, SurfaceIndex_Current, SurfaceIndex_AluCandyWrapper,
        SurfaceIndex_PaperCandyWrapper, SurfaceIndex_StainlessSteel, SurfaceIndex_AluFoil, SurfaceIndex_PlasticCover,
        SurfaceIndex_Touchscreen12in, SurfaceIndex_PaperCup, SurfaceIndex_SoftDrinkCan, SurfaceIndex_TemperedGlass,
        SurfaceIndex_Jewelry, SurfaceIndex_Touchscreen_15_6in, SurfaceIndex_Touchscreen_15_6in_High, SurfaceIndex_ConductiveFilm,
        SurfaceIndex_Touchscreen11in_High, SurfaceIndex_PaperCup_High, SurfaceIndex_CoinParkingLot, SurfaceIndex_CoinMattel,
        SurfaceIndex_Other_HawkV2_0, SurfaceIndex_HPMatelPadSD002, SurfaceIndex_CheckdeskPad, SurfaceIndex_SemiTpFast,
        SurfaceIndex_Touchpad_High, SurfaceIndex_FabricPad_High, SurfaceIndex_FabricPad, SurfaceIndex_GT6000,
        SurfaceIndex_SSDiagCW101, SurfaceIndex_CoinParkingLot_High, SurfaceIndex_CoinMattel_High, SurfaceIndex_ConductiveFilm_High,
        SurfaceIndex_UnderLightCP_User, SurfaceIndex_UnderLightCP_Dept, SurfaceIndex_JewelryUY, SurfaceIndex_Crossed9_LowSI,
        SurfaceIndex_Crossed9, SurfaceIndex_LcdDisplaySi, SurfaceIndex_LcdDisplayHi, SurfaceIndex_CarbonFibre_HighRes
    }

    /// <summary>The UI treats (CalibrationStatus)(-1) as "no status yet".</summary>
    public enum CalibrationStatus { Started, Stopped, Perfect, Low, Success, Overspeed, Halt, Invalid, Reset }

    public enum SensorCalibrationState { Off, On }

    public enum LiftOffDistance { Standard, Low, High }

    public class Surface
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsCalibrated { get; set; }
        public SurfaceID SurfaceID { get; set; }
        public string CalibrationDate { get; set; }
    }

    public class SensorCalibration
    {
        public static Guid _id = new Guid("5b1e0f3a-0010-4c1e-9a00-000000000010");
        public Contract.Common.Device Device { get; set; }
        public uint State { get; set; }
        public uint LiftOff { get; set; }
        public global::System.Collections.Generic.List<Surface> Surfaces { get; set; } = new global::System.Collections.Generic.List<Surface>();
        public Guid ActiveSurfaceGuid { get; set; }
        /// <summary>The built-in surfaces that the device can be calibrated for.</summary>
        public global::System.Collections.Generic.List<SurfaceID> IxtelinSurfaces { get; set; } = new global::System.Collections.Generic.List<SurfaceID>();
    }
}

namespace Contract.SwapMouseButtonsLib
{
    public class SwapMouseButtons
    {
        public bool RightHandedMouse { get; set; }
    }
}

namespace Contract.MacroLib
{
    public class Macro
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
    }
}
