/*
 * Hosts the device's plugin view. It builds the view model and service clients, then loads device
 * data in stages on background workers so the tabs fill in without blocking the UI thread.
 * InitializePlugin starts the customize worker, which loads profiles and mappings. That worker's
 * completion handler binds the top view and only then starts the performance, lighting and
 * calibration workers; the performance and lighting workers hide their tab's busy animation when
 * done. The string constructor loads the same profile and mapping data on a one-off worker and
 * raises a macro-data-loaded event. Language, theme and plugged-device changes refresh key status
 * and the top view bindings.
 */
using Gma.System.MouseKeyHook;
using Ixtelin.Synapse3.ButtonAssignment;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.DeathAdderElite;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixtelin.DeathAdderElite.UI
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl, CommonNavigationalPropertiesInterface, IMacro
    {
        #region Native functions

        /// <summary>
        /// Win32 call that returns the handle of the window currently in the foreground.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Win32 call that returns the id of the thread that created the window and writes the
        /// owning process id to processId.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);

        #endregion
        /// <summary>
        /// Both are reset by InitializePlugin, which sets isBackForward to -1.
        /// </summary>
        bool selectedTabIndexInitialized = false;
        int isBackForward;

        private bool isMouseUp = false;
        private bool isMouseDown = false;
        private ushort scanCode = 0;
        private ushort virtualKey = 0;
        private Contract.MappingsLib.ExtendedKey extendedKey = 0;
        private Contract.MappingsLib.Modifier modifier = 0;
        private string originalCombination;
        private bool IsFromRemap = false;

        private KeyboardFunctionCommon _keyboardFunctionCommon;

        private string pressedKeyName = string.Empty;
        bool isCancelRemap = false;
        BrushConverter converter;
        UserNavigationHistory objUserNavigationHistory;

        Contract.Common.Profile objCurrentSelectedProfile;
        List<Contract.Common.Profile> objProfileList = new List<Contract.Common.Profile>();
        /// <summary>
        /// The button action currently being edited. CheckForDirtyChange compares it with
        /// oldButtonActionBaseModel, and UtilityFunctions_LanguageChanged retranslates both.
        /// </summary>
        IBaseModel getSetObjIBaseModel;
        IBaseModel oldButtonActionBaseModel;
        DeviceEventsClient dec;

        private bool bCustomizeTab = false;
        private bool bPerformanceTab = false;
        private bool bLightingTab = false;

        #region Clients

        ProfileControllerClient objProfileControllerClient;
        MappingClient objMappingClient;

        Contract.MappingsLib.Mappings objKeyMappingList;

        MacroClient objMacroClient;

        #endregion


        /// <summary>
        /// To detect the keyboard and mouse keys
        /// </summary>
        IKeyboardMouseEvents globalHook;

        /// <summary>
        /// stores upto date default mappings for all bonds
        /// </summary>
        private Contract.DefaultMappingsLib.DefaultMappings _defaultMappings;
        private DefaultMappingClient _defaultMappingsClient;
        private KeyHelper _keyHelper;
        List<Contract.LightingEffectsLib.LightingEffects> objLightPacks;

        Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM objDeathAdderEliteVM;
        TurboModeModel objLocalMouseModel;
        TurboModeModel objLocalKeyboardModel;
        OnBoardMemClient objOnBoardMemClient;
        SwapMouseButtonsClient _swapMouseButtonsClient;
        KeyboardKeysClient _keyLib;
        DeathAdderEliteTopViewControl objDivaTopViewControl;
        /// <summary>
        /// Pack URI naming an image resource inside the CommonResources assembly.
        /// </summary>
        const string topViewImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/Diva_normal_top_view.png";
        string btnGroupListJson;

        #region streamSetting

        LightingEffectsClient effectsClient;
        #endregion

        private bool _isLoading;
        private ButtonModel lastSelectedButtonModel;
        private System.Timers.Timer _timer;
        private bool isFromTabItemClick;

        /// <summary>
        /// WorkerSupportsCancellation is set so CancelAsync may be called; without it CancelAsync
        /// throws InvalidOperationException. Each DoWork handler polls CancellationPending between
        /// its steps.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker() { WorkerSupportsCancellation = true };
        private BackgroundWorker workerPerformance = new BackgroundWorker() { WorkerSupportsCancellation = true };
        private BackgroundWorker workerLighting = new BackgroundWorker() { WorkerSupportsCancellation = true };
        private BackgroundWorker workerCalibration = new BackgroundWorker() { WorkerSupportsCancellation = true };

        public bool IsFirstRun { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainControl()
        {
            // Creates the named XAML elements, such as the busy animations and tab controls, that
            // the worker handlers use.
            InitializeComponent();
            this.Loaded += MainControl_Loaded;
            this.Unloaded += MainControl_Unloaded;
            // Handlers are wired once here. The workers are started only by InitializePlugin and
            // by the customize worker's completion handler.
            worker.DoWork += Worker_DoWork;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            workerPerformance.DoWork += WorkerPerformance_DoWork;
            workerPerformance.RunWorkerCompleted += WorkerPerformance_RunWorkerCompleted;
            workerLighting.DoWork += WorkerLighting_DoWork;
            workerLighting.RunWorkerCompleted += WorkerLighting_RunWorkerCompleted;
            workerCalibration.DoWork += WorkerCalibration_DoWork;
            workerCalibration.RunWorkerCompleted += WorkerCalibration_RunWorkerCompleted;
        }

        public void InitializePlugin()
        {
            _keyboardFunctionCommon = new KeyboardFunctionCommon(EnableCancelSaveButton, DisableCancelSaveButton);
            // Resets per-load state, so this method sets up a fresh session each time it is
            // called.
            _isLoading = true;
            selectedTabIndexInitialized = false;
            isBackForward = -1;
            isMouseUp = false;
            isMouseDown = false;
            IsFromRemap = false;
            lastSelectedButtonModel = null;
            // The view model receives the customize tab's busy animation control.
            objDeathAdderEliteVM = new Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM(customizeTabBusyAnimation);
            // Uses the shared instance from getInstance and subscribes to its profile-changed and
            // onboard-memory-reset events.
            dec = DeviceEventsClient.getInstance();
            dec.OnProfileChanged += Dec_OnProfileChanged;
            dec.OnEventResetOnboardMemChanged += Dec_OnEventResetOnboardMemChanged;
            DataContext = objDeathAdderEliteVM;
            objLightPacks = new List<Contract.LightingEffectsLib.LightingEffects>();
            converter = new BrushConverter();
            objUserNavigationHistory = UserNavigationHistory.GetInstance();
            objProfileControllerClient = new ProfileControllerClient();
            objDivaTopViewControl = new DeathAdderEliteTopViewControl();
            objMappingClient = new MappingClient();
            objKeyMappingList = new Contract.MappingsLib.Mappings();
            objCurrentSelectedProfile = new Contract.Common.Profile();
            objMacroClient = new MacroClient();
            objLocalMouseModel = new TurboModeModel();
            objLocalKeyboardModel = new TurboModeModel();
            objOnBoardMemClient = new OnBoardMemClient();
            _swapMouseButtonsClient = new SwapMouseButtonsClient();
            _keyLib = new KeyboardKeysClient();
            _keyHelper = new KeyHelper();
            _defaultMappingsClient = new DefaultMappingClient();

            effectsClient = new LightingEffectsClient();

            // Runs synchronously on the UI thread, before any worker starts.
            LoadButtonGroups();

            PluginViewContent.Content = objDivaTopViewControl;
            objDivaTopViewControl.DataContext = objDeathAdderEliteVM;
            // Any failure locating or resizing bottomProductCover in the main window is logged
            // with the current device name and does not stop initialization.
            try
            {
                Grid bottomProductCover = UtilityFunctions.FindElementByName<Grid>(Application.Current.MainWindow, "bottomProductCover");
                bottomProductCover.Margin = (new Thickness(0, 0, 0, 0));
            }
            catch (Exception err)
            {
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception: " + Environment.NewLine + err.ToString()
              );
            }

            // Fires on every view-model property change but acts only while UpdateBindings is
            // true. It then clears the flag, so each raise of the flag triggers one refresh of key
            // status and the top view bindings.
            objDeathAdderEliteVM.PropertyChanged += (sender, e) =>
            {
                if (((Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM)sender).UpdateBindings == true)
                {
                    // Passes true or false to match IsDualMode on the selected profile.
                    if (objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.IsDualMode)
                        LoadKeysStatus(true);
                    else
                        LoadKeysStatus(false);
                    objDivaTopViewControl.AssignmentBinding();
                    objDeathAdderEliteVM.UpdateBindings = false;
                }
            };

            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChanged;
            UtilityFunctions.ThemeChange += UtilityFunctions_ThemeChange;
            // RunWorkerAsync throws InvalidOperationException on a busy worker, so this method
            // must not run again before the previous customize load has completed.
            worker.RunWorkerAsync();
            // All three animations are shown here. Worker_RunWorkerCompleted hides the customize
            // one, and the performance and lighting completion handlers hide theirs.
            customizeTabBusyAnimation.Visibility = Visibility.Visible;
            performanceTabBusyAnimation.Visibility = Visibility.Visible;
            lightingTabBusyAnimation.Visibility = Visibility.Visible;
            // Registers CheckForDirtyChange as the plugin callback; the object argument is
            // ignored.
            UtilityFunctions.SetCurrentPluginCallBack(0, (object func) => CheckForDirtyChange());
        }

        /// <summary>
        /// Returns true only when the edited assignment differs from the saved one and the
        /// save-remapped prompt returns "Cancel". Any other answer, or no change at all, returns
        /// false.
        /// </summary>
        private bool CheckForDirtyChange()
        {
            bool isDirtyChange = false;
            if (Ixtelin.Synapse3.ButtonAssignmentFunctionHelper.ButtonAssignmentFunctionHelper.IsButtonAssignmentValueChanged(getSetObjIBaseModel, oldButtonActionBaseModel))
            {
                if (this.ShowSaveRemappedWindow() == "Cancel")
                {
                    isDirtyChange = true;
                }
                else
                {
                    isDirtyChange = false;
                }
            }

            return isDirtyChange;
        }

        private void WorkerCalibration_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            RzLogger.UIPerformanceTimeLog("calibration worker thread completed");
        }

        /// <summary>
        /// Checks for cancellation once, before SetAndLoadDevice; once the device load starts it is
        /// not interrupted.
        /// </summary>
        private void WorkerCalibration_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            RzLogger.UIPerformanceTimeLog("calibration worker thread started");
            if (workerCalibration.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            calibrationControl.SetAndLoadDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
        }

        private void WorkerLighting_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            RzLogger.UIPerformanceTimeLog("lighting worker thread started");
            // DataContext is set inside Dispatcher.Invoke because the controls belong to the UI
            // thread. The worker blocks until this delegate finishes.
            Dispatcher.Invoke(() =>
            {
                // This return leaves only the lambda, so the OnLoad calls below still run when
                // there is no selected profile.
                if (objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile == null)
                    return;
                BrightnessControl.DataContext = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.GetBrightness;
                LightingControl.DataContext = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.GetLighting;
                LightingEffects.DataContext = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.GetLighting;
            });
            // Checking between each OnLoad lets a CancelAsync take effect at the next step
            // boundary.
            if (workerLighting.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            // The OnLoad calls run on the worker thread, not through the dispatcher.
            BrightnessControl.OnLoad();
            if (workerLighting.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            LightingControl.OnLoad();
            if (workerLighting.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            LightingEffects.OnLoad();
        }

        private void WorkerPerformance_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            RzLogger.UIPerformanceTimeLog("performance worker thread started");
            Dispatcher.Invoke(() =>
            {
                // e.Cancel is set here, but the return leaves only the lambda. The check after
                // Invoke sees the same pending flag and ends DoWork.
                if (workerPerformance.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // These handlers are subscribed on the UI thread and only once the customize load
                // has completed.
                objDeathAdderEliteVM.GetDeathAdderElite.PropertyChanged += GetDeathAdderElite_PropertyChanged;
                objDivaTopViewControl.CheckDirtyChanges += ObjDivaTopViewControl_CheckDirtyChanges;
                if (objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile == null)
                    return;
                PollingControl.DataContext = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.GetSensitivityPollingRate;
            });
            if (workerPerformance.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            // Runs on the worker thread after PollingControl's DataContext is set and before
            // PollingControl.OnLoad.
            objDeathAdderEliteVM.LoadNewMouseSensitivityStage();
            if (workerPerformance.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            PollingControl.OnLoad();
        }

        /// <summary>
        /// Runs on the UI thread because the worker was started from it. Worker_DoWork catches its
        /// own exceptions, so a failed customize load still reaches the code below and starts the
        /// other workers.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The animation is hidden before the cancellation check, so it disappears even on
                // cancel. On cancel the other three workers are not started, and the performance
                // and lighting animations stay visible.
                customizeTabBusyAnimation.Visibility = Visibility.Hidden;
                if (e.Cancelled)
                    return;
                objDivaTopViewControl.AssignmentBinding();
                RzLogger.UIPerformanceTimeLog("Customize worker thread completed");

                if (e.Cancelled)
                    return;
                // The three workers run concurrently with each other.
                workerPerformance.RunWorkerAsync();
                workerLighting.RunWorkerAsync();
                workerCalibration.RunWorkerAsync();
            }
            catch (Exception err)
            {
                RzLogger.WriteLine("Exception:" + err);
            }
        }

        private void WorkerLighting_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            RzLogger.UIPerformanceTimeLog("lighting worker thread completed");
            lightingTabBusyAnimation.Visibility = Visibility.Collapsed;
        }

        private void WorkerPerformance_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            RzLogger.UIPerformanceTimeLog("performance worker thread completed");
            performanceTabBusyAnimation.Visibility = Visibility.Collapsed;
        }

        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                RzLogger.UIPerformanceTimeLog("Customize worker thread started");
                // LoadProfiles runs on the worker thread. If no profile is selected afterwards,
                // DoWork returns without setting e.Cancel, so the completion handler still binds
                // the view and starts the other workers.
                LoadProfiles();
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile == null)
                    return;
                objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.GetBrightness.IsAnimation = true;
                if (objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile == null)
                    return;
                ApplicationSetting._instance.ActiveProfile = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.DeviceProfile;
                objLightPacks = effectsClient.LoadLightPacsSync();
                // SetDefaultMappings is started on the thread pool and not awaited. LoadMappings
                // and the completion handler do not wait for it.
                _ = Task.Run(async () => await SetDefaultMappings());

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                LoadMappings();

                // SetIsRightHanded and LoadKeysStatus run on the UI thread. Invoke blocks this
                // worker until they finish, so completion fires only after they have run.
                Dispatcher.Invoke(() =>
                {
                    SetIsRightHanded();
                    LoadKeysStatus(objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.IsDualMode);
                });
            }
            catch (Exception err)
            {
                RzLogger.WriteLine("Exception:" + err);
            }
        }

        /// <summary>
        /// A theme change only rebinds the top view's assignments.
        /// </summary>
        private void UtilityFunctions_ThemeChange(SynapseUiTheme obj)
        {
            objDivaTopViewControl.AssignmentBinding();
        }

        private void UtilityFunctions_LanguageChanged()
        {
            LoadKeysStatus(objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.IsDualMode);
            objDivaTopViewControl.AssignmentBinding();

            if (GetSetObjIBaseModel != null)
            {
                // The exact type comparison sends any subclass of DefaultModel to this first
                // branch. Only a plain DefaultModel takes the else branch.
                if (GetSetObjIBaseModel.GetType() != typeof(DefaultModel))
                {
                    GetSetObjIBaseModel.UpdateTranslations();
                    oldButtonActionBaseModel.UpdateTranslations();
                }
                else if (GetSetObjIBaseModel is DefaultModel)
                {
                    // A default action's label is rebuilt from the view model's ButtonActionName
                    // rather than from the model itself.
                    string defaultName = ((Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM)DataContext).GetDeathAdderElite.ButtonActionName;
                    (GetSetObjIBaseModel as DefaultModel).UpdateTranslations(defaultName);
                    // The saved action can be another model when the edit changed it to the default.
                    if (oldButtonActionBaseModel is DefaultModel)
                        (oldButtonActionBaseModel as DefaultModel).UpdateTranslations(defaultName);
                    else
                        oldButtonActionBaseModel.UpdateTranslations();
                }
            }
            // The lighting effects control is refreshed after the button translations.
            LightingEffects.UtilityFunctions_LanguageChanged();
        }
        /// <summary>
        /// The macro-mode counterpart of Worker_DoWork. It loads profiles and mappings, then copies
        /// the stored handedness into the view model. Exceptions are logged, so
        /// Worker_MacroDataLoaded still runs after a failure.
        /// </summary>
        private void Worker_LoadMacroData(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                LoadProfiles();
                if (objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile == null)
                    return;
                // Removes this control's plugged-device handler from the shared collection before
                // loading.
                ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged -= PlugedDevices_CollectionChanged;
                ApplicationSetting._instance.ActiveProfile = objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.DeviceProfile;

                _ = Task.Run(async () => await SetDefaultMappings());

                LoadMappings();

                // The swap-mouse record is looked up by the current device's handle. A null result
                // leaves IsRightHanded unchanged.
                var swapMouse = _swapMouseButtonsClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
                if (swapMouse != null)
                {
                    objDeathAdderEliteVM.GetDeathAdderElite.IsRightHanded = swapMouse.RightHandedMouse;
                }
            }
            catch (Exception err)
            {
                RzLogger.WriteLine("exception:" + err);
            }
        }

        /// <summary>
        /// Raised on every completion, including after a logged exception in Worker_LoadMacroData.
        /// </summary>
        private void Worker_MacroDataLoaded(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            UtilityFunctions.RaiseMacroDataLoadedEvent();
        }

        /// <summary>
        /// This constructor is called by launch in macro. Data context has to be set.
        /// </summary>
        /// <param name="forMacro"></param>
        public MainControl(string forMacro)
        {
            // Builds the view model and the clients needed for data loading. Unlike the
            // parameterless constructor with InitializePlugin, this path does not call
            // InitializeComponent or subscribe to device, language or theme events.
            _keyboardFunctionCommon = new KeyboardFunctionCommon(EnableCancelSaveButton, DisableCancelSaveButton);
            lastSelectedButtonModel = null;
            objDeathAdderEliteVM = new Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM(customizeTabBusyAnimation);
            objLightPacks = new List<Contract.LightingEffectsLib.LightingEffects>();
            DataContext = objDeathAdderEliteVM;
            objProfileControllerClient = new ProfileControllerClient();
            objDivaTopViewControl = new DeathAdderEliteTopViewControl();
            objMappingClient = new MappingClient();
            objKeyMappingList = new Contract.MappingsLib.Mappings();
            objCurrentSelectedProfile = new Contract.Common.Profile();
            objMacroClient = new MacroClient();
            objLocalMouseModel = new TurboModeModel();
            objLocalKeyboardModel = new TurboModeModel();
            _swapMouseButtonsClient = new SwapMouseButtonsClient();
            _keyLib = new KeyboardKeysClient();
            _keyHelper = new KeyHelper();
            _defaultMappingsClient = new DefaultMappingClient();

            LoadButtonGroups();
            // A local worker without cancellation support. Its completion handler raises the
            // macro-data-loaded event.
            BackgroundWorker workerLoadMacroData = new BackgroundWorker();
            workerLoadMacroData.DoWork += Worker_LoadMacroData;
            workerLoadMacroData.RunWorkerCompleted += Worker_MacroDataLoaded;
            workerLoadMacroData.RunWorkerAsync();

        }

        /// <summary>
        /// Returns the same top view control that InitializePlugin places in PluginViewContent.
        /// </summary>
        public Ixtelin.Synapse3.Common.ICustomizeView GetCustomizeView
        {
            get
            {
                return objDivaTopViewControl;
            }
        }

        /// <summary>
        /// Refreshes key status and the top view bindings when a device change can affect
        /// inter-device assignments. It does nothing when DataContext is null.
        /// </summary>
        void PlugedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }
            // On Add, only buttons flagged IsInterDeviceNotConnected trigger a refresh. For every
            // other action, such as Remove, Replace or Reset, any button with an InterdeviceModel
            // assignment does.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ButtonGroup bg in ((Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM)DataContext).GetDeathAdderElite.SelectedProfile.GetSetButtonGroup)
                {
                    foreach (ButtonModel button in bg.ButtonList)
                    {
                        if (button.IsInterDeviceNotConnected)
                        {
                            LoadKeysStatus(objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.IsDualMode);
                            objDivaTopViewControl.AssignmentBinding();
                            // Returns after the first match, so one collection change causes at
                            // most one refresh.
                            return;
                        }
                    }
                }
            }
            else
            {
                foreach (ButtonGroup bg in ((Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM)DataContext).GetDeathAdderElite.SelectedProfile.GetSetButtonGroup)
                {
                    foreach (ButtonModel button in bg.ButtonList)
                    {
                        if (button.ButtonAssignmentModel is InterdeviceModel)
                        {
                            LoadKeysStatus(objDeathAdderEliteVM.GetDeathAdderElite.SelectedProfile.IsDualMode);
                            objDivaTopViewControl.AssignmentBinding();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The setter discards the value.
        /// </summary>
        public string SelectedGrid { set { } }
    }
}
