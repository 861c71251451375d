// Stand-in for the desktop app's common library (Ixtelin.Synapse3.Common): utility functions, application
// settings, device helpers and the interfaces that the WPF parts implement.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Contract.Common;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.Common
{
    public enum SynapseUiTheme
    {
        Dark,
        Light
    }

    /// <summary>The customize view a device plug-in gives the host (005 implements it).</summary>
    public interface ICustomizeView
    {
    }

    /// <summary>Navigation properties of a device page (004 implements it).</summary>
    public interface CommonNavigationalPropertiesInterface
    {
    }

    /// <summary>A device page that macro mode can show (004 implements it).</summary>
    public interface IMacro
    {
    }

    public static class UtilityFunctions
    {
        private static readonly Dictionary<int, Func<object, bool>> pluginCallBacks = new Dictionary<int, Func<object, bool>>();

        public static event Action LanguageChange;

        public static event Action<SynapseUiTheme> ThemeChange;

        /// <summary>Raised when a macro-mode device page has loaded its data.</summary>
        public static event Action MacroDataLoaded;

        /// <summary>Registers the current plug-in's pending-change check under the given slot.</summary>
        public static void SetCurrentPluginCallBack(int index, Func<object, bool> callBack)
        {
            pluginCallBacks[index] = callBack;
        }

        public static void RaiseMacroDataLoadedEvent()
        {
            MacroDataLoaded?.Invoke();
        }

        /// <summary>The first element of type T with the given name below parent (visual or logical tree), or null.</summary>
        public static T FindElementByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            return FindChild(parent, name) as T;
        }

        /// <summary>The first element with the given name below parent, searched depth-first, or null.</summary>
        public static DependencyObject FindChild(DependencyObject parent, string name)
        {
            if (parent == null)
                return null;
            var children = LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>().ToList();
            if (parent is Visual)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    if (!children.Contains(child))
                        children.Add(child);
                }
            }
            foreach (DependencyObject child in children)
            {
                if (child is FrameworkElement element && element.Name == name)
                    return child;
                DependencyObject found = FindChild(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The service's device record for the desktop app's one.</summary>
        public static Device ConvertDevice(DeviceInfo device)
        {
            return new Device { Handle = device.Handle, Name = device.Name, Product_ID = device.Product_ID, Type = device.Type };
        }

        /// <summary>The folder that holds the UI settings files (MouseMatsURLs.xml): the one this library is in.</summary>
        public static string GetUISettingsPath()
        {
            return Path.GetDirectoryName(typeof(UtilityFunctions).Assembly.Location);
        }

        /// <summary>
        /// Saves the application settings. The stand-in keeps them in ApplicationSetting's memory,
        /// where they already are, so there is nothing more to write.
        /// </summary>
        public static void UpdateSetting()
        {
        }

        public static string GetInterDeviceTooltip(Device device, bool isNotConnected)
        {
            return isNotConnected ? device?.Name + " (not connected)" : device?.Name;
        }

        /// <summary>The text colour of a mapped button: grey when its inter-device target is away, else the layer's colour.</summary>
        public static Brush SetMouseButtonAssignmentColor(bool isDualMode, string assignmentValue, bool isInterDeviceNotConnected)
        {
            if (isInterDeviceNotConnected)
                return Brushes.Gray;
            return new SolidColorBrush(ConvertStringToColor(isDualMode ? "e59400" : "73bb00"));
        }

        /// <summary>The value's Description attribute, or its name when it has none.</summary>
        public static string GetStringValue(Enum value)
        {
            DescriptionAttribute attribute = value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>Converts "rrggbb" or "#aarrggbb" to a colour.</summary>
        public static Color ConvertStringToColor(string color)
        {
            return (Color)ColorConverter.ConvertFromString(color.StartsWith("#") ? color : "#" + color);
        }
    }

    public class ApplicationSetting
    {
        public static ApplicationSetting _instance = new ApplicationSetting();

        public static ApplicationSetting GetApplicationSettingInstance()
        {
            return _instance;
        }

        public DeviceInfo CurrentDevice { get; set; }
        public Profile ActiveProfile { get; set; }
        public ObservableCollection<Device> PlugedDevices { get; } = new ObservableCollection<Device>();
        /// <summary>"1" once the calibration welcome panel has been dismissed.</summary>
        public string CalibrationDismiss { get; set; }
    }

    /// <summary>The desktop app's record of a connected device.</summary>
    public class DeviceInfo : Device
    {
    }

    /// <summary>What the desktop app knows of a device model.</summary>
    public class DeviceInstance
    {
        public bool SupportsCustomCalibration { get; set; }
        public bool IsPixerSensor { get; set; }
        public bool DAStyleCalibration { get; set; }
    }

    public static class DeviceHelper
    {
        private static readonly Dictionary<uint, DeviceInstance> instances = new Dictionary<uint, DeviceInstance>();

        /// <summary>The description of the device's model, one per product ID (all flags off until set).</summary>
        public static DeviceInstance GetDeviceInstance(Device device)
        {
            lock (instances)
            {
                if (!instances.TryGetValue(device.Product_ID, out DeviceInstance instance))
                    instances[device.Product_ID] = instance = new DeviceInstance();
                return instance;
            }
        }
    }

    public class UserNavigationHistory
    {
        private static readonly UserNavigationHistory instance = new UserNavigationHistory();

        public static UserNavigationHistory GetInstance()
        {
            return instance;
        }
    }

    /// <summary>Names of custom surfaces: the custom-mat name followed by the lowest free number.</summary>
    public static class CalibrationHelper
    {
        public static KeyValuePair<string, int> GetNextCustomMatName(IEnumerable<IxtelinMatCalibration> customMats)
        {
            string name = GenerateNextCustomMatName(customMats, out int index);
            return new KeyValuePair<string, int>(name, index);
        }

        public static string GenerateNextCustomMatName(IEnumerable<IxtelinMatCalibration> customMats, out int index)
        {
            HashSet<int> used = new HashSet<int>(customMats.Select(p => p.MatIndex));
            index = 1;
            while (used.Contains(index))
                index++;
            string baseName = Application.Current?.TryFindResource("customMAT") as string ?? "Custom";
            return baseName.ToUpperInvariant() + " " + index;
        }
    }

    /// <summary>Texts of keyboard keys.</summary>
    public class KeyHelper
    {
        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint code, uint mapType);

        /// <summary>The name of the key with the given scan code.</summary>
        public string GetAssignmentText(ushort scanCode)
        {
            const uint MAPVK_VSC_TO_VK_EX = 3;
            return KeyInterop.KeyFromVirtualKey((int)MapVirtualKey(scanCode, MAPVK_VSC_TO_VK_EX)).ToString();
        }
    }
}
