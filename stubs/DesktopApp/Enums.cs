// Stand-in for the desktop app's string enums (Ixtelin.Synapse3.Common): UtilityFunctions.GetStringValue gives a
// member's Description, or its name when it has none.
using System.ComponentModel;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>Hardware inputs, named as Contract.MappingsLib.MouseInput and DKMInput name them.</summary>
    public enum HardwareKeyType { LEFTCLICK, RIGHTCLICK, WHEELCLICK, WHEELUP, WHEELDOWN, MIDDLECLICK4, MIDDLECLICK5, DPIUP, DPIDOWN, DPICYCLE, DPICYCLEUP }

    /// <summary>The keys of the buttons in the views' button groups.</summary>
    public enum ButtonKeyType
    {
        [Description("LeftClick")] LEFTCLICK,
        [Description("RightClick")] RIGHTCLICK,
        [Description("ScrollClick")] WHEELCLICK,
        [Description("ScrollUp")] WHEELUP,
        [Description("ScrollDown")] WHEELDOWN,
        [Description("MouseButton5")] NEXT,
        [Description("MouseButton4")] PREV,
        [Description("SensitivityStageUp")] DPIUP,
        [Description("SensitivityStageDown")] DPIDOWN,
        [Description("SensitivityStageCycle")] DPICYCLE,
        [Description("SensitivityStageCycleUp")] DPICYCLEUP
    }

    public enum AssignmentType { DEFAULT, MOUSE, SENSITIVITY, KEYBOARDFUNCTION, MACROS, MULTIMEDIA, WINDOWS8CHARMS, WINDOWSSHORTCUTS, SWITCHPROFILE, LAUNCHPROGRAM, DISABLE, RAZERHYPERSHIFT }

    public enum SensitivityAssignmentType
    {
        [Description("Sensitivity Stage Up")] SENSITIVITY_PLUS,
        [Description("Sensitivity Stage Down")] SENSITIVITY_MINUS,
        [Description("Sensitivity Stage Cycle")] SENSITIVITY_CYCLE,
        [Description("Sensitivity X Up")] SENSITIVITY_X_PLUS,
        [Description("Sensitivity X Down")] SENSITIVITY_X_MINUS,
        [Description("Sensitivity Y Up")] SENSITIVITY_Y_PLUS
    }

    public enum MouseAssignmentType
    {
        [Description("Left Click")] LEFTCLICK,
        [Description("Right Click")] RIGHTCLICK,
        [Description("Scroll Click")] WHEELCLICK,
        [Description("Scroll Up")] WHEELUP,
        [Description("Scroll Down")] WHEELDOWN,
        [Description("Mouse Button 5")] NEXT,
        [Description("Mouse Button 4")] PREV,
        [Description("Scroll Left")] TILTLEFT,
        [Description("Scroll Right")] TILTRIGHT,
        [Description("Mouse Backward")] MOUSEBACKWARD
    }

    public enum MultimediaAssignmentType
    {
        [Description("Volume Up")] VOLUMEUP,
        [Description("Volume Down")] VOLUMEDOWN,
        [Description("Mute")] MUTE,
        [Description("Play")] PLAY,
        [Description("Pause")] PAUSE,
        [Description("Next Track")] NEXT,
        [Description("Previous Track")] PREVIOUS,
        [Description("Stop")] STOP,
        [Description("Email")] EMAIL,
        [Description("My Computer")] MYCOMPUTER,
        [Description("Home Page")] HOMEPAGE
    }

    public enum Windows8CharmsAssignmentType { SEARCH, SHARE, START, DEVICES, SETTINGS, SNIPINGTOOL, CHARMS, REFRESH, SNAPCAMERA, JUMPLIST, METROMINIMISE, MAGNIFIER, LOCKSCREEN }

    public enum WindowsShortcutAssignmentType { MAXIMIZE, MINIMIZE, CLOSE, COPY, PASTE, UNDO, NEWTAB, TASKSWITCH, CUT }

    public enum HyperShiftAssignmentType
    {
        [Description("Hypershift")] IXTELIN_HYPERSHIFT
    }

    /// <summary>Macro playback options, by the code the macro settings give them.</summary>
    public enum PlayBackOptionsEnum
    {
        [Description("0")] HEX_0,
        [Description("1")] HEX_1,
        [Description("2")] HEX_2,
        [Description("3")] HEX_3,
        [Description("4")] HEX_4
    }
}
