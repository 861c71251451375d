// Stand-in for the desktop app's models (Ixtelin.Synapse3.Model): the device and profile models, button
// groups and assignment models, and the calibration models that 006 and 007 bind to.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.Model
{
    /// <summary>Raises PropertyChanged when a property set through Set changes.</summary>
    public abstract class NotifyModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>The device model: its profiles, the selected one and the button being assigned.</summary>
    public class DeathAdderEliteModel : NotifyModel
    {
        private DeathAdderEliteProfile _selectedProfile;
        private string _buttonActionName;
        private bool _isRightHanded = true;
        private bool _isFromMacro;

        public DeathAdderEliteProfile SelectedProfile { get => _selectedProfile; set => Set(ref _selectedProfile, value); }
        public string ButtonActionName { get => _buttonActionName; set => Set(ref _buttonActionName, value); }
        public bool IsRightHanded { get => _isRightHanded; set => Set(ref _isRightHanded, value); }
        public bool IsFromMacro { get => _isFromMacro; set => Set(ref _isFromMacro, value); }
        public ObservableCollection<DeathAdderEliteProfile> GetProfileList { get; } = new ObservableCollection<DeathAdderEliteProfile>();
    }

    /// <summary>One profile of the device as the views show it.</summary>
    public class DeathAdderEliteProfile : NotifyModel
    {
        private Contract.Common.Profile _deviceProfile;
        private string _profileNameLocal;
        private bool _isDualMode;

        public Contract.Common.Profile DeviceProfile { get => _deviceProfile; set => Set(ref _deviceProfile, value); }
        public string ProfileNameLocal { get => _profileNameLocal; set => Set(ref _profileNameLocal, value); }
        public bool IsDualMode { get => _isDualMode; set => Set(ref _isDualMode, value); }
        public ObservableCollection<ButtonGroup> GetSetButtonGroup { get; set; } = new ObservableCollection<ButtonGroup>();
        public BrightnessModel GetBrightness { get; } = new BrightnessModel();
        public LightingModel GetLighting { get; } = new LightingModel();
        public SensitivityPollingRateModel GetSensitivityPollingRate { get; } = new SensitivityPollingRateModel();
    }

    public class BrightnessModel : NotifyModel
    {
        private bool _isAnimation;

        public bool IsAnimation { get => _isAnimation; set => Set(ref _isAnimation, value); }
    }

    public class LightingModel : NotifyModel
    {
    }

    public class SensitivityPollingRateModel : NotifyModel
    {
    }

    public class ButtonGroup
    {
        public string GroupName { get; set; }
        public ObservableCollection<ButtonModel> ButtonList { get; set; } = new ObservableCollection<ButtonModel>();
    }

    public class ButtonModel : NotifyModel
    {
        private string _assignmentValue;
        private string _assignment;
        private bool _isDisabled;
        private bool _isFocused;
        private bool _isMapped;
        private bool _isInterDeviceNotConnected;
        private IBaseModel _buttonAssignmentModel;

        public string ButtonKey { get; set; }
        public string AssignmentValue { get => _assignmentValue; set => Set(ref _assignmentValue, value); }
        public string Assignment { get => _assignment; set => Set(ref _assignment, value); }
        public bool IsDisabled { get => _isDisabled; set => Set(ref _isDisabled, value); }
        public bool IsFocused { get => _isFocused; set => Set(ref _isFocused, value); }
        public bool IsMapped { get => _isMapped; set => Set(ref _isMapped, value); }
        public bool IsInterDeviceNotConnected { get => _isInterDeviceNotConnected; set => Set(ref _isInterDeviceNotConnected, value); }
        public IBaseModel ButtonAssignmentModel { get => _buttonAssignmentModel; set => Set(ref _buttonAssignmentModel, value); }
        public ObservableCollection<FunctionModel> FunctionList { get; set; } = new ObservableCollection<FunctionModel>();
        public TurboModeModel TurboMode { get; set; } = new TurboModeModel();
    }

    /// <summary>One entry of a button's function list (DEFAULT, MOUSE, MACRO...).</summary>
    public class FunctionModel : NotifyModel
    {
        private bool _isSelected;

        public string FunctionName { get; set; }
        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }
    }

    public class TurboModeModel : NotifyModel
    {
        private bool _isEnabled;
        private int _turboSpeed;

        public bool IsEnabled { get => _isEnabled; set => Set(ref _isEnabled, value); }
        public int TurboSpeed { get => _turboSpeed; set => Set(ref _turboSpeed, value); }
    }

    /// <summary>A button assignment being shown or edited.</summary>
    public interface IBaseModel
    {
        void UpdateTranslations();
    }

    /// <summary>Assignment models whose texts come from the desktop app's resources; these hold none.</summary>
    public abstract class AssignmentModel : NotifyModel, IBaseModel
    {
        public virtual void UpdateTranslations()
        {
        }
    }

    /// <summary>The button's own function; its label is the resource named by the button's key.</summary>
    public class DefaultModel : AssignmentModel
    {
        private string _name;
        private string _defaultName;

        public string Name { get => _name; set => Set(ref _name, value); }

        public void UpdateTranslations(string defaultName)
        {
            _defaultName = defaultName;
            Name = Application.Current?.TryFindResource(defaultName) as string ?? defaultName;
        }

        public override void UpdateTranslations()
        {
            if (_defaultName != null)
                UpdateTranslations(_defaultName);
        }
    }

    public class InterdeviceModel : AssignmentModel
    {
        public InterdeviceDevice SelectedDevice { get; set; } = new InterdeviceDevice();
    }

    public class InterdeviceDevice
    {
        public Contract.Common.Device Device { get; set; }
    }

    public class SensitivityModel : AssignmentModel
    {
        public SensitivityModel(bool isXYSensitivityEnabled)
        {
            Stage.IsXYSensitivityEnabled = isXYSensitivityEnabled;
        }

        public SensitivityStage Stage { get; } = new SensitivityStage();
    }

    public class SensitivityStage
    {
        public bool IsXYSensitivityEnabled { get; set; }
        public int XValue { get; set; }
        public int YValue { get; set; }
    }

    public class WindowsShortcutsModel : AssignmentModel
    {
    }

    public class Windows8CharmsModel : AssignmentModel
    {
    }

    public class SwitchProfileModel : AssignmentModel
    {
    }

    public class KeyboardFunctionModel : AssignmentModel
    {
    }

    public class DisableModel : AssignmentModel
    {
    }

    public class HypershiftModel : AssignmentModel
    {
    }

    public class LaunchProgramsModel : AssignmentModel
    {
        public bool SelectedProgram { get; set; }
        public bool SelectedWebsite { get; set; }
    }

    public class MacrosConfigrationModel : AssignmentModel
    {
        public int RepeatCount { get; set; }
        public PlaybackOption SelectedPlybackOption { get; set; } = new PlaybackOption { Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HEX_0) };
    }

    public class PlaybackOption
    {
        public string Option { get; set; }
    }

    public enum MatType
    {
        Custom
    }

    /// <summary>One tile of the calibration views: a surface, the default tile or the add tile.</summary>
    public class IxtelinMatCalibration : NotifyModel
    {
        private string _matName;
        private bool _isCalibrated;
        private string _matImage;
        private bool _isSelected;
        private string _calibrationDate;

        public string MatName { get => _matName; set => Set(ref _matName, value); }
        public Guid MatID { get; set; }
        public string MatNameID { get; set; }
        public bool IsCalibrated { get => _isCalibrated; set => Set(ref _isCalibrated, value); }
        public string MatImage { get => _matImage; set => Set(ref _matImage, value); }
        public string MatLink { get; set; }
        /// <summary>The resource key of the name, for tiles whose name is translated.</summary>
        public string LanguageKey { get; set; }
        public string MatType { get; set; }
        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }
        public bool IsDefault { get; set; }
        public bool IsAddButton { get; set; }
        public int MatIndex { get; set; }
        public string CalibrationDate { get => _calibrationDate; set => Set(ref _calibrationDate, value); }
        public DateTime CalibrationDateOrignal { get; set; }

        public void UpdateTranslations()
        {
            if (!string.IsNullOrEmpty(LanguageKey) && Application.Current?.TryFindResource(LanguageKey) is string name)
                MatName = name;
        }
    }

    public class CalibrationModel : NotifyModel
    {
        private bool _isRightHanded = true;
        private double _liftOffRange;
        private bool _daStyleCalibration;

        public ObservableCollection<IxtelinMatCalibration> GetDeviceMatCollection { get; } = new ObservableCollection<IxtelinMatCalibration>();
        public bool IsRightHanded { get => _isRightHanded; set => Set(ref _isRightHanded, value); }
        public double LiftOffRange { get => _liftOffRange; set => Set(ref _liftOffRange, value); }
        public bool DAStyleCalibration { get => _daStyleCalibration; set => Set(ref _daStyleCalibration, value); }
    }
}
