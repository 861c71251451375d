using Contract.MappingsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.DeathAdderElite.UI
{
    /// <summary>
    /// The members of MainControl that load the device's profiles, mappings and button states and
    /// that follow the button being assigned.
    /// </summary>
    public partial class MainControl
    {
        /// <summary>
        /// The buttons of this mouse, by their keys in the top view.
        /// </summary>
        static readonly string[] topViewButtonKeys = { "LeftClick", "RightClick", "ScrollClick", "ScrollUp", "ScrollDown", "MouseButton5", "MouseButton4", "SensitivityStageUp", "SensitivityStageDown" };

        /// <summary>
        /// The functions a button can be given, as the assignment panel names them.
        /// </summary>
        static readonly string[] buttonFunctionNames = { "DEFAULT", "MOUSE", "SENSITIVITY", "KEYBOARD FUNCTION", "MACRO", "SWITCH PROFILE", "LAUNCH PROGRAM", "MULTIMEDIA", "WINDOWS SHORTCUTS", "WINDOWS 8 CHARMS", "IXTELIN HYPERSHIFT", "DISABLE" };

        /// <summary>
        /// The text of each mouse function.
        /// </summary>
        static readonly Dictionary<MouseAssignment, MouseAssignmentType> mouseAssignmentTexts = new Dictionary<MouseAssignment, MouseAssignmentType>
        {
            { MouseAssignment.LEFT_CLICK, MouseAssignmentType.LEFTCLICK },
            { MouseAssignment.RIGHT_CLICK, MouseAssignmentType.RIGHTCLICK },
            { MouseAssignment.MIDDLE_CLICK, MouseAssignmentType.WHEELCLICK },
            { MouseAssignment.MIDDLE_CLICK5, MouseAssignmentType.NEXT },
            { MouseAssignment.MIDDLE_CLICK4, MouseAssignmentType.PREV },
            { MouseAssignment.SCROLL_UP, MouseAssignmentType.WHEELUP },
            { MouseAssignment.SCROLL_DOWN, MouseAssignmentType.WHEELDOWN },
            { MouseAssignment.TILT_LEFT, MouseAssignmentType.TILTLEFT },
            { MouseAssignment.TILT_RIGHT, MouseAssignmentType.TILTRIGHT },
            { MouseAssignment.MOUSE_BACKWARD, MouseAssignmentType.MOUSEBACKWARD },
        };

        /// <summary>
        /// The text of each sensitivity function.
        /// </summary>
        static readonly Dictionary<SensitivityAssignment, SensitivityAssignmentType> sensitivityAssignmentTexts = new Dictionary<SensitivityAssignment, SensitivityAssignmentType>
        {
            { SensitivityAssignment.PLUS, SensitivityAssignmentType.SENSITIVITY_PLUS },
            { SensitivityAssignment.MINUS, SensitivityAssignmentType.SENSITIVITY_MINUS },
            { SensitivityAssignment.TOGGLE, SensitivityAssignmentType.SENSITIVITY_CYCLE },
            { SensitivityAssignment.INDEPENDENT_X_PLUS, SensitivityAssignmentType.SENSITIVITY_X_PLUS },
            { SensitivityAssignment.INDEPENDENT_X_MINUS, SensitivityAssignmentType.SENSITIVITY_X_MINUS },
            { SensitivityAssignment.INDEPENDENT_Y_PLUS, SensitivityAssignmentType.SENSITIVITY_Y_PLUS },
        };

        /// <summary>
        /// The button action being edited. Setting it enables Cancel and Save while it differs
        /// from the saved one and disables them when it matches again.
        /// </summary>
        public IBaseModel GetSetObjIBaseModel
        {
            get
            {
                return getSetObjIBaseModel;
            }
            set
            {
                getSetObjIBaseModel = value;
                if (Ixtelin.Synapse3.ButtonAssignmentFunctionHelper.ButtonAssignmentFunctionHelper.IsButtonAssignmentValueChanged(getSetObjIBaseModel, oldButtonActionBaseModel))
                    EnableCancelSaveButton();
                else
                    DisableCancelSaveButton();
            }
        }

        /// <summary>
        /// Follows plugged and unplugged devices while the page is shown, so inter-device
        /// assignments are redrawn. Detaching first keeps one handler when Loaded fires again.
        /// </summary>
        private void MainControl_Loaded(object sender, RoutedEventArgs e)
        {
            ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged -= PlugedDevices_CollectionChanged;
            ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged += PlugedDevices_CollectionChanged;
        }

        /// <summary>
        /// Stops following devices and asks the tab workers that are still loading to stop.
        /// </summary>
        private void MainControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged -= PlugedDevices_CollectionChanged;
            foreach (BackgroundWorker tabWorker in new[] { worker, workerPerformance, workerLighting, workerCalibration })
            {
                if (tabWorker.IsBusy)
                    tabWorker.CancelAsync();
            }
        }

        private void EnableCancelSaveButton()
        {
            SetCancelSaveButtonsEnabled(true);
        }

        private void DisableCancelSaveButton()
        {
            SetCancelSaveButtonsEnabled(false);
        }

        /// <summary>
        /// The Cancel and Save buttons of the button assignment belong to the host window, which
        /// names them btnCancel and btnSave; a window without them is left as it is.
        /// </summary>
        private void SetCancelSaveButtonsEnabled(bool isEnabled)
        {
            Window mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
                return;
            foreach (string name in new[] { "btnCancel", "btnSave" })
            {
                Button button = UtilityFunctions.FindElementByName<Button>(mainWindow, name);
                if (button != null)
                    button.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// The service changed this device's active profile: it is selected here too, which
        /// reloads its mappings and buttons through GetDeathAdderElite_PropertyChanged.
        /// </summary>
        private void Dec_OnProfileChanged(Contract.Common.Profile profile)
        {
            if (profile == null || !IsCurrentDevice(profile.Device))
                return;
            Dispatcher.Invoke(() =>
            {
                if (objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile?.DeviceProfile?.ProfileId == profile.ProfileId)
                    return;
                if (!objDeathAdderEliteVM.GetDeathAdderElite.GetProfileList.Any(p => p.DeviceProfile.ProfileId == profile.ProfileId))
                    objDivaTopViewControl.AddProfileInProfileList(profile, objDeathAdderEliteVM);
                objDivaTopViewControl.SetProfileOnProfileChangeMapping(profile.ProfileId, objDeathAdderEliteVM);
            });
        }

        /// <summary>
        /// The device's on-board memory was reset, so its profiles and mappings are read again and
        /// the buttons redrawn, off the UI thread like the customize load.
        /// </summary>
        private void Dec_OnEventResetOnboardMemChanged(Contract.Common.Device device)
        {
            if (!IsCurrentDevice(device))
                return;
            Task.Run(() =>
            {
                try
                {
                    LoadProfiles();
                    LoadMappings();
                    Dispatcher.Invoke(() =>
                    {
                        SetIsRightHanded();
                        LoadKeysStatus(objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile?.IsDualMode == true);
                        objDivaTopViewControl.AssignmentBinding();
                    });
                }
                catch (Exception err)
                {
                    RzLogger.WriteLine("Exception:" + err);
                }
            });
        }

        private bool IsCurrentDevice(Contract.Common.Device device)
        {
            DeviceInfo currentDevice = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;
            return device != null && currentDevice != null && device.Handle == currentDevice.Handle;
        }

        /// <summary>
        /// Builds this mouse's button group, the "TOP VIEW" that the top view draws, and keeps it as
        /// JSON, so every profile gets its own copy from CreateButtonGroups.
        /// </summary>
        private void LoadButtonGroups()
        {
            ButtonGroup topView = new ButtonGroup() { GroupName = "TOP VIEW" };
            foreach (string buttonKey in topViewButtonKeys)
            {
                ButtonModel button = new ButtonModel() { ButtonKey = buttonKey, AssignmentValue = Application.Current?.TryFindResource(buttonKey) as string ?? buttonKey };
                foreach (string functionName in buttonFunctionNames)
                {
                    button.FunctionList.Add(new FunctionModel() { FunctionName = functionName });
                }
                topView.ButtonList.Add(button);
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(ObservableCollection<ButtonGroup>)).WriteObject(stream, new ObservableCollection<ButtonGroup>() { topView });
                btnGroupListJson = Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private ObservableCollection<ButtonGroup> CreateButtonGroups()
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(btnGroupListJson)))
            {
                return (ObservableCollection<ButtonGroup>)new DataContractJsonSerializer(typeof(ObservableCollection<ButtonGroup>)).ReadObject(stream);
            }
        }

        /// <summary>
        /// Shows on every button of the selected profile what it does in the given layer: the
        /// Hypershift layer in dual mode, the normal one otherwise. A button without a mapping in
        /// that layer, or with a default one, gets its own function back and is not mapped.
        /// </summary>
        private void LoadKeysStatus(bool isDualMode)
        {
            DeathAdderEliteProfile profile = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile;
            if (profile == null)
                return;
            // Profiles made elsewhere (a profile change, a new profile) come without buttons.
            if (profile.GetSetButtonGroup == null || profile.GetSetButtonGroup.Count == 0)
                profile.GetSetButtonGroup = CreateButtonGroups();
            List<Mapping> mappings = objKeyMappingList?.MappingList.Where(p => p.IsHyperShift == isDualMode).ToList() ?? new List<Mapping>();
            foreach (ButtonGroup bg in profile.GetSetButtonGroup)
            {
                foreach (ButtonModel button in bg.ButtonList)
                {
                    Mapping mapping = mappings.FirstOrDefault(p => GetButtonKey(p) == button.ButtonKey);
                    button.IsInterDeviceNotConnected = false;
                    if (mapping == null || mapping.IsDefault)
                    {
                        SetButtonFunction(button, "DEFAULT", NewDefaultModel(button.ButtonKey), AssignmentType.DEFAULT);
                        button.AssignmentValue = Application.Current?.TryFindResource(button.ButtonKey) as string ?? button.ButtonKey;
                        button.IsMapped = false;
                        continue;
                    }
                    switch (mapping.MappingGroup)
                    {
                        case MappingGroup.MOUSE:
                            SetButtonFunction(button, "MOUSE", null, AssignmentType.MOUSE);
                            string mouseText = UtilityFunctions.GetStringValue(mouseAssignmentTexts[mapping.MouseGroup.MouseAssignment]);
                            button.AssignmentValue = Application.Current?.TryFindResource(mouseText.Replace(" ", "")) as string ?? mouseText;
                            button.TurboMode.IsEnabled = mapping.MouseGroup.TurboMode.IsTurbo;
                            button.TurboMode.TurboSpeed = mapping.MouseGroup.TurboMode.KeysPerSecond;
                            break;
                        case MappingGroup.KEY:
                            SetButtonFunction(button, "KEYBOARD FUNCTION", new KeyboardFunctionModel(), AssignmentType.KEYBOARDFUNCTION);
                            button.AssignmentValue = _keyHelper.GetAssignmentText(Convert.ToUInt16(mapping.KeyGroup.KeyAssignment.Scancode));
                            button.TurboMode.IsEnabled = mapping.KeyGroup.TurboMode.IsTurbo;
                            button.TurboMode.TurboSpeed = mapping.KeyGroup.TurboMode.KeysPerSecond;
                            break;
                        case MappingGroup.SENSITIVITY:
                            SensitivityModel sensitivityModel = new SensitivityModel(mapping.SensitivityGroup.Independent);
                            sensitivityModel.Stage.XValue = Convert.ToInt32(mapping.SensitivityGroup.X);
                            sensitivityModel.Stage.YValue = Convert.ToInt32(mapping.SensitivityGroup.Y);
                            SetButtonFunction(button, "SENSITIVITY", sensitivityModel, AssignmentType.SENSITIVITY);
                            button.AssignmentValue = UtilityFunctions.GetStringValue(sensitivityAssignmentTexts[mapping.SensitivityGroup.SensitivityAssignment]);
                            break;
                        case MappingGroup.MACRO:
                            SetButtonFunction(button, "MACRO", new MacrosConfigrationModel() { RepeatCount = mapping.MacroGroup.RepeatCount }, AssignmentType.MACROS);
                            button.AssignmentValue = objMacroClient.GetAllNameAndIdOnly().Find(p => p.Guid == mapping.MacroGroup.Id)?.Name ?? string.Empty;
                            break;
                        case MappingGroup.Multimedia:
                            SetButtonFunction(button, "MULTIMEDIA", new WindowsShortcutsModel(), AssignmentType.MULTIMEDIA);
                            button.AssignmentValue = GetStringValue<MultimediaAssignmentType>(mapping.MultimediaGroup.MultimediaAssignment.ToString());
                            break;
                        case MappingGroup.Windows8Charms:
                            SetButtonFunction(button, "WINDOWS 8 CHARMS", new Windows8CharmsModel(), AssignmentType.WINDOWS8CHARMS);
                            button.AssignmentValue = GetStringValue<Windows8CharmsAssignmentType>(mapping.Windows8CharmsGroup.Windows8CharmsAssignment.ToString());
                            break;
                        case MappingGroup.WindowShortcut:
                            SetButtonFunction(button, "WINDOWS SHORTCUTS", new WindowsShortcutsModel(), AssignmentType.WINDOWSSHORTCUTS);
                            button.AssignmentValue = GetStringValue<WindowsShortcutAssignmentType>(mapping.WindowsShortcutGroup.WindowsShortcutAssignment.ToString());
                            break;
                        case MappingGroup.ProfileSwitch:
                            SetButtonFunction(button, "SWITCH PROFILE", new SwitchProfileModel(), AssignmentType.SWITCHPROFILE);
                            button.AssignmentValue = mapping.ProfileGroup.Name ?? string.Empty;
                            break;
                        case MappingGroup.LAUNCHPROGRAM:
                            bool isProgram = !string.IsNullOrEmpty(mapping.LaunchGroup.Path);
                            SetButtonFunction(button, "LAUNCH PROGRAM", new LaunchProgramsModel() { SelectedProgram = isProgram, SelectedWebsite = !isProgram }, AssignmentType.LAUNCHPROGRAM);
                            button.AssignmentValue = isProgram ? mapping.LaunchGroup.Path.Split('\\').Last() : mapping.LaunchGroup.Url ?? string.Empty;
                            break;
                        case MappingGroup.DISABLE:
                            SetButtonFunction(button, "DISABLE", new DisableModel(), AssignmentType.DISABLE);
                            button.AssignmentValue = "Disable";
                            break;
                        case MappingGroup.HYPERSHIFT:
                            SetButtonFunction(button, "IXTELIN HYPERSHIFT", new HypershiftModel(), AssignmentType.RAZERHYPERSHIFT);
                            button.AssignmentValue = UtilityFunctions.GetStringValue(HyperShiftAssignmentType.IXTELIN_HYPERSHIFT);
                            break;
                    }
                    button.IsMapped = true;
                }
            }
        }

        /// <summary>
        /// Selects one entry of the button's function list and sets the matching assignment.
        /// </summary>
        private void SetButtonFunction(ButtonModel button, string functionName, IBaseModel assignmentModel, AssignmentType assignment)
        {
            foreach (FunctionModel function in button.FunctionList)
            {
                function.IsSelected = function.FunctionName == functionName;
            }
            button.ButtonAssignmentModel = assignmentModel;
            button.Assignment = UtilityFunctions.GetStringValue(assignment);
        }

        private static DefaultModel NewDefaultModel(string buttonKey)
        {
            DefaultModel defaultModel = new DefaultModel();
            defaultModel.UpdateTranslations(buttonKey);
            return defaultModel;
        }

        private static string GetStringValue<T>(string name) where T : struct
        {
            return Enum.IsDefined(typeof(T), name) ? UtilityFunctions.GetStringValue((Enum)Enum.Parse(typeof(T), name)) : name;
        }

        /// <summary>
        /// The key of the button a mapping is for: its mouse input if it has one, else its key
        /// input, named as the hardware keys are (MIDDLECLICK5 and MIDDLECLICK4 are the side
        /// buttons).
        /// </summary>
        private static string GetButtonKey(Mapping mapping)
        {
            string input = mapping.MouseInput != MouseInput.NONE ? mapping.MouseInput.ToString() : mapping.DKMInput.ToString();
            if (input == UtilityFunctions.GetStringValue(HardwareKeyType.MIDDLECLICK5))
                return UtilityFunctions.GetStringValue(ButtonKeyType.NEXT);
            if (input == UtilityFunctions.GetStringValue(HardwareKeyType.MIDDLECLICK4))
                return UtilityFunctions.GetStringValue(ButtonKeyType.PREV);
            return Enum.IsDefined(typeof(ButtonKeyType), input) ? GetStringValue<ButtonKeyType>(input) : string.Empty;
        }

        /// <summary>
        /// Runs on a worker thread. Reads the current device's profiles and selects the active one
        /// (the first when none of them is active); the view models change on the UI thread. With
        /// no profile, SelectedProfile is left null.
        /// </summary>
        private void LoadProfiles()
        {
            DeviceInfo currentDevice = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;
            List<Contract.Common.Profile> profiles = objProfileControllerClient.GetByDeviceHandle(currentDevice.Handle);
            Guid? activeProfileId = ApplicationSetting.GetApplicationSettingInstance().ActiveProfile?.ProfileId;
            Contract.Common.Profile activeProfile = profiles.FirstOrDefault(p => p.ProfileId == activeProfileId) ?? profiles.FirstOrDefault();
            Dispatcher.Invoke(() =>
            {
                objProfileList = profiles;
                objDeathAdderEliteVM.GetProfileList.Clear();
                DeathAdderEliteProfile selectedProfile = null;
                foreach (Contract.Common.Profile profile in profiles)
                {
                    DeathAdderEliteProfile model = new DeathAdderEliteProfile()
                    {
                        DeviceProfile = profile,
                        ProfileNameLocal = profile.Name,
                        GetSetButtonGroup = CreateButtonGroups()
                    };
                    objDeathAdderEliteVM.GetProfileList.Add(model);
                    if (profile == activeProfile)
                        selectedProfile = model;
                }
                objCurrentSelectedProfile = activeProfile ?? new Contract.Common.Profile();
                objDeathAdderEliteVM.SelectedProfile = selectedProfile;
                objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile = selectedProfile;
            });
        }

        /// <summary>
        /// Runs on a worker thread. Reads the mappings of the selected profile.
        /// </summary>
        private void LoadMappings()
        {
            Contract.Common.Profile profile = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile?.DeviceProfile;
            if (profile == null)
                return;
            objKeyMappingList = objMappingClient.Get(profile);
        }

        /// <summary>
        /// Keeps the device's current default mappings.
        /// </summary>
        private async Task SetDefaultMappings()
        {
            _defaultMappings = await _defaultMappingsClient.GetAsync(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
        }

        /// <summary>
        /// Reads whether the device is set up for the right hand, as the macro-mode load does.
        /// </summary>
        private void SetIsRightHanded()
        {
            var swapMouse = _swapMouseButtonsClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
            if (swapMouse != null)
            {
                objDeathAdderEliteVM.GetDeathAdderElite.IsRightHanded = swapMouse.RightHandedMouse;
            }
        }

        /// <summary>
        /// Asks whether to keep the button action that was changed but not saved. Save makes it
        /// the button's saved action, Discard goes back to the saved one, and Cancel leaves both
        /// as they are. Returns "Save", "Discard" or "Cancel".
        /// </summary>
        private string ShowSaveRemappedWindow()
        {
            MessageBoxResult result = MessageBox.Show("Save the changes to this button?", ApplicationSetting.GetApplicationSettingInstance().CurrentDevice?.Name ?? string.Empty, MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                if (lastSelectedButtonModel != null)
                    lastSelectedButtonModel.ButtonAssignmentModel = getSetObjIBaseModel;
                oldButtonActionBaseModel = getSetObjIBaseModel;
                DisableCancelSaveButton();
                return "Save";
            }
            if (result == MessageBoxResult.No)
            {
                GetSetObjIBaseModel = oldButtonActionBaseModel;
                return "Discard";
            }
            return "Cancel";
        }

        /// <summary>
        /// A button picked in the top view becomes the one being assigned, unless an unsaved
        /// action is pending: then the dirty check that the click runs next asks first. A new
        /// selected profile is loaded, and a change of hand redraws the labels.
        /// </summary>
        private void GetDeathAdderElite_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(DeathAdderEliteModel.ButtonActionName))
                {
                    if (!Ixtelin.Synapse3.ButtonAssignmentFunctionHelper.ButtonAssignmentFunctionHelper.IsButtonAssignmentValueChanged(getSetObjIBaseModel, oldButtonActionBaseModel))
                        SelectButton(objDeathAdderEliteVM.GetDeathAdderElite.ButtonActionName);
                }
                else if (e.PropertyName == nameof(DeathAdderEliteModel.SelectedProfile))
                {
                    DeathAdderEliteProfile profile = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile;
                    objDeathAdderEliteVM.SelectedProfile = profile;
                    if (profile == null)
                        return;
                    ApplicationSetting._instance.ActiveProfile = profile.DeviceProfile;
                    lastSelectedButtonModel = null;
                    getSetObjIBaseModel = null;
                    oldButtonActionBaseModel = null;
                    LoadMappings();
                    LoadKeysStatus(profile.IsDualMode);
                    objDivaTopViewControl.AssignmentBinding();
                }
                else if (e.PropertyName == nameof(DeathAdderEliteModel.IsRightHanded))
                {
                    objDivaTopViewControl.AssignmentBinding();
                }
            }
            catch (Exception err)
            {
                RzLogger.WriteLine("Exception:" + err);
            }
        }

        /// <summary>
        /// Makes the button with the given key the focused one and its action both the saved and
        /// the edited one. Keys that match no button (such as "dummy") change nothing.
        /// </summary>
        private void SelectButton(string buttonKey)
        {
            DeathAdderEliteProfile profile = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile;
            ButtonModel button = profile?.GetSetButtonGroup.SelectMany(p => p.ButtonList).FirstOrDefault(p => string.Equals(p.ButtonKey, buttonKey, StringComparison.OrdinalIgnoreCase));
            if (button == null)
                return;
            foreach (ButtonGroup bg in profile.GetSetButtonGroup)
            {
                bg.ButtonList.ToList().ForEach(p => p.IsFocused = false);
            }
            button.IsFocused = true;
            lastSelectedButtonModel = button;
            if (button.ButtonAssignmentModel == null)
                button.ButtonAssignmentModel = NewDefaultModel(button.ButtonKey);
            oldButtonActionBaseModel = button.ButtonAssignmentModel;
            GetSetObjIBaseModel = button.ButtonAssignmentModel;
        }

        /// <summary>
        /// The top view asks before it highlights a clicked button. Returns true when the user keeps
        /// an unsaved action (Cancel); otherwise the clicked button becomes the one being assigned.
        /// </summary>
        private bool ObjDivaTopViewControl_CheckDirtyChanges()
        {
            bool isDirtyChange = CheckForDirtyChange();
            if (!isDirtyChange)
                SelectButton(objDeathAdderEliteVM.GetDeathAdderElite.ButtonActionName);
            return isDirtyChange;
        }
    }
}
