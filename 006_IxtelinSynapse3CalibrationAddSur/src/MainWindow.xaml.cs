/*
 * Runs a popup where the user picks a surface for a mouse sensor, registers it with the
 * calibration backend and follows the calibration run to success or failure. InitializeBackend
 * builds the picker from the device's surfaces that are not yet stored, plus an optional custom
 * entry, with display names mapped through an XML file. The hover, click, key and selection
 * handlers then swap the panel shown in MatStack. MatBtn_Click or addCustomMat_Click add the
 * surface through AddSurface and start calibration. After that, Dec_OnCalibrationStatusChanged
 * drives the panels, using previousstatus as the memory of the last status and two one-second
 * timers as timeouts, while the CalibrationModel in DataContext mirrors adds, deletes and
 * selections.
 */
using Contract.SensorCalibrationLib;
using Contract.SwapMouseButtonsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using _Timer = System.Timers.Timer;


namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private System.Windows.Input.Cursor objCursor;
        /// <summary>
        /// True only when the two-argument constructor opened the window for an existing mat. It
        /// makes AddSurface reuse that surface and keeps failure paths from deleting it or calling
        /// StopCalibration.
        /// </summary>
        bool isRecalibrationCall = false;
        /// <summary>
        /// Mat passed for recalibration. Its MatID finds the stored surface, and its date and
        /// selection are updated on completion.
        /// </summary>
        private IxtelinMatCalibration recalibratematitem;
        /// <summary>
        /// XML mat list loaded in InitializeBackend. MOUSEMAT elements are queried by name to get
        /// display keys, and by key to find the learn-more url.
        /// </summary>
        private XmlDocument document;
        /// <summary>
        /// Start timeout, armed by addCustomMat_Click for pixer sensors and stopped as soon as a
        /// status moves the run into progress.
        /// </summary>
        private _Timer pixerTimerStart;
        /// <summary>
        /// Ticks of pixerTimerStart, reset to 0 whenever a status stops that timer.
        /// </summary>
        private int timerCounter;
        /// <summary>
        /// Ticks of pixerTimer, zeroed whenever a status starts or stops that timer.
        /// </summary>
        private int pixerTimerCounter;
        /// <summary>
        /// Second timeout, started on the first Perfect status for pixer sensors. At 60 ticks the
        /// run is declared failed.
        /// </summary>
        private _Timer pixerTimer;
        private DeviceInfo objDevice;
        /// <summary>
        /// Backend clients are created here and again in Loaded if Unloaded disposed them.
        /// </summary>
        private SensorCalibrationClient _sensorCalibrationClient;
        private SwapMouseButtonsClient _swapMouseButtonsClient;
        /// <summary>
        /// Calibration record read once in InitializeBackend. AddSurface, SetPreviousMatSelected
        /// and ShowCompletionWindow change its active surface and state, then push it back with
        /// Set.
        /// </summary>
        private SensorCalibration _sensorCalibration;
        /// <summary>
        /// Picker entries bound to SurfaceList: each surface not yet stored plus the optional
        /// custom entry, sorted by display name with the custom entry last.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<IxtelinMatCalibration> matcollection;
        /// <summary>
        /// Surfaces offered for adding, each sharing its Id with one picker entry. AddSurface
        /// copies the SurfaceID from here into a new surface with a fresh Id.
        /// </summary>
        private List<Surface> surfaceCollection;
        /// <summary>
        /// Device event source obtained as a shared instance. Its status event is hooked in Loaded
        /// and unhooked in Unloaded.
        /// </summary>
        private DeviceEventsClient dec;
        private DeviceInstance _deviceInstance;
        /// <summary>
        /// Last calibration status seen, with -1 meaning no status yet. Every picker interaction
        /// resets it so that a new run is judged from scratch.
        /// </summary>
        CalibrationStatus previousstatus = (CalibrationStatus)(-1);
        /// <summary>
        /// Border looked up by name on the application's main window when this object is created.
        /// It is shown while this popup is active, and a click on it can close the popup.
        /// </summary>
        private System.Windows.Controls.Border overlayBorder = System.Windows.Application.Current.MainWindow.FindName("overlayBorder") as System.Windows.Controls.Border;
        /// <summary>
        /// Panel owned by the creator. AddSurface and RemoveMat collapse it when the model
        /// collection holds exactly two entries and show it otherwise, so it must be assigned
        /// before either runs.
        /// </summary>
        public StackPanel GetSetLiffOffStackPanel { get; set; }

        /// <summary>
        /// Common constructor
        /// </summary>
        public MainWindow(DeviceInfo device)
        {
            InitializeComponent();
            timerCounter = 0;
            // Both timers tick once a second but are only started later: pixerTimerStart from
            // addCustomMat_Click, and pixerTimer from the first Perfect status.
            pixerTimerStart = new _Timer();
            pixerTimerStart.Interval = 1000;
            pixerTimerStart.Elapsed += ATimer_Elapsed1;
            pixerTimerCounter = 0;
            pixerTimer = new _Timer();
            pixerTimer.Interval = 1000;
            pixerTimer.Elapsed += PixerTimer_Elapsed;

            // Set the Device
            objDevice = device;
            _sensorCalibrationClient = new SensorCalibrationClient();
            _swapMouseButtonsClient = new SwapMouseButtonsClient();
            matcollection = new System.Collections.ObjectModel.ObservableCollection<IxtelinMatCalibration>();
            surfaceCollection = new List<Surface>();
            // InitializeBackend replaces matcollection with a sorted instance, which is why
            // ItemsSource is assigned only afterwards.
            InitializeBackend();
            SurfaceList.ItemsSource = matcollection;
            // Selecting index 0 gives Loaded a mat to describe. The recalibration constructor
            // overrides this selection afterwards.
            SurfaceList.SelectedIndex = 0;
            dec = DeviceEventsClient.getInstance();
            Loaded += MainWindow_Loaded;
            Unloaded += MainWindow_Unloaded;
            objCursor = Cursor;
            // Language switches re-translate the entries. Unloaded removes this hook.
            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChange;
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so UI work is marshalled with Dispatcher.Invoke.
        /// The counter is compared with ==, so the failure fires once, at the 60th tick or about a
        /// minute, even though the handler leaves the timer running.
        /// </summary>
        private void PixerTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            pixerTimerCounter++;
            if (pixerTimerCounter == 60)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    btnClose.IsEnabled = true;

                    if (!isRecalibrationCall)
                    {
                        // StopCalibration runs on a background task so the UI thread does not wait
                        // on the backend. Recalibration runs skip it.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            _sensorCalibrationClient.StopCalibration(objDevice.Handle);
                        });
                    }
                    ShowCalibrationFailed();

                });
            }
        }

        /// <summary>
        /// Same timeout pattern as PixerTimer_Elapsed, but at 35 ticks of pixerTimerStart. A custom
        /// run on a pixer sensor that gets no starting status within about 35 seconds is shown as
        /// failed.
        /// </summary>
        private void ATimer_Elapsed1(object sender, ElapsedEventArgs e)
        {
            timerCounter++;
            if (timerCounter == 35)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    btnClose.IsEnabled = true;
                    if (!isRecalibrationCall)
                    {
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            _sensorCalibrationClient.StopCalibration(objDevice.Handle);
                        });
                    }
                    ShowCalibrationFailed();

                });
            }
        }

        /// <summary>
        /// Method to update language resources at runtime 
        /// </summary>
        void UtilityFunctions_LanguageChange()
        {

            // Each entry refreshes its own translated text.
            foreach (IxtelinMatCalibration item in matcollection)
            {
                item.UpdateTranslations();
            }

            // When the custom add panel is on screen, its proposed name is regenerated in the new
            // language. The count output is discarded.
            DependencyObject customAddSurfaceStack = UtilityFunctions.FindChild(MatStack, "CustomAddSurfaceStack");
            if (customAddSurfaceStack != null)
            {
                DependencyObject customMatName = UtilityFunctions.FindChild(customAddSurfaceStack, "customMatName");
                var customcollection = ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Where(p => p.MatType == MatType.Custom.ToString());
                int count = 0;
                (customMatName as TextBlock).Text = CalibrationHelper.GenerateNextCustomMatName(customcollection, out count);
            }
        }

        /// <summary>
        /// Handles key presses on the popup
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Method to perform task on unloading the form
        /// </summary>
        private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloaded restores the cursor, removes every event hook added in Loaded and the
            // constructor, stops the timeouts and disposes the backend clients.
            Mouse.OverrideCursor = Cursors.Arrow;
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
            dec.OnCalibrationStatusChanged -= Dec_OnCalibrationStatusChanged;
            this.PreviewKeyDown -= this.MainWindow_KeyDown;

            overlayBorder.PreviewMouseLeftButtonDown -= OverlayBorder_PreviewMouseLeftButtonDown;

            pixerTimerStart.Stop();
            pixerTimer.Stop();
            _sensorCalibrationClient?.Dispose();
            _sensorCalibrationClient = null;
            _swapMouseButtonsClient?.Dispose();
            _swapMouseButtonsClient = null;
        }

        /// <summary>
        /// Fills surfaceCollection and matcollection from the device record. The XML file and the
        /// synchronous backend read both run during construction, so a missing file or failing call
        /// stops the window from being built.
        /// </summary>
        private void InitializeBackend()
        {
            // Logs the request and its execution time before the backend is contacted.
            RzLogger.WriteLogs("RequestToBackend, " + objDevice.Name + ", Calibration, SetAndLoadDevice");
            RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Calibration, SetAndLoadDevice");
            _deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));

            _deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));
            document = new XmlDocument();
            using (StreamReader mousematFile = new StreamReader(UtilityFunctions.GetUISettingsPath() + "\\MouseMatsURLs.xml"))
            {
                document.Load(mousematFile);
            }
            _sensorCalibration = _sensorCalibrationClient.GetByDeviceHandleSync(objDevice.Handle);
            // Only surfaces the device lists but the stored Surfaces lack are offered. Each
            // becomes a new uncalibrated entry, and the Surface and its picker item share one
            // fresh Guid.
            foreach (SurfaceID surfaceInfo in _sensorCalibration.IxtelinSurfaces)
            {
                if (!_sensorCalibration.Surfaces.Exists(p => p.SurfaceID == surfaceInfo))
                {
                    var res = SurfaceID.None;
                    // The value is round-tripped through its name and kept only when it parses and
                    // is above zero.
                    if (Enum.TryParse(surfaceInfo.ToString(), out res) && res > 0)
                    {
                        Surface surface = new Surface { Id = Guid.NewGuid(), SurfaceID = res, Name = res.ToString(), IsCalibrated = false };
                        surfaceCollection.Add(surface);
                        IxtelinMatCalibration matitem = new IxtelinMatCalibration();
                        matitem.MatName = surface.Name;
                        matitem.MatID = surface.Id;
                        matitem.MatNameID = surface.SurfaceID.ToString();
                        matitem.IsCalibrated = surface.IsCalibrated;
                        // The image path is derived from the enum name. If creating the picture
                        // later throws, Loaded and ShowIxtelinMatStack fall back to
                        // default-mat.png.
                        matitem.MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/" + matitem.MatNameID + ".png";
                        matitem.MatLink = "http://www.mousemats.example/gaming-mouse-mats";
                        matcollection.Add(matitem);
                    }
                }

            }

            // A custom entry is offered only when the instance supports custom calibration and
            // Product_ID is none of the six listed values. Its Surface gets no name, and its
            // picker item carries LanguageKey so translations can find it.
            if (objDevice.Product_ID != 90 && objDevice.Product_ID != 99 && objDevice.Product_ID != 97 && objDevice.Product_ID != 98 && objDevice.Product_ID != 106 && ((objDevice.Product_ID != 107)) && _deviceInstance.SupportsCustomCalibration)
            {
                Surface surface = new Surface { Id = Guid.NewGuid(), IsCalibrated = false, SurfaceID = SurfaceID.Surface_Custom };
                surfaceCollection.Add(surface);
                matcollection.Add(new IxtelinMatCalibration()
                {
                    MatName = Application.Current.TryFindResource("customMAT").ToString(),
                    LanguageKey = "customMAT",//Use this information to find language resource
                    MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/default-mat.png",
                    MatType = MatType.Custom.ToString(),
                    MatNameID = SurfaceID.None.ToString(),
                    MatID = surface.Id
                });
            }
            // Display names are uppercased and then stripped of underscores, so an enum name such
            // as Abc_Def becomes ABCDEF before the XML lookup.
            matcollection.ToList().ForEach(p =>
            {
                p.MatName = p.MatName.ToUpper(CultureInfo.InvariantCulture);
                return;
            });

            matcollection.ToList().ForEach(p =>
            {
                p.MatName = p.MatName.Replace("_", "");
                return;
            });
            foreach (var item in matcollection)
            {
                // The normalised name is matched against the name attribute. On a hit, the key
                // attribute becomes the display name, which is also what btnLearnMore_Click
                // searches by. Unmatched names keep their normalised form.
                XmlNode nodes = document.SelectSingleNode("//MOUSEMAT[@name=" + "'" + item.MatName + "'" + "]");
                if (nodes != null)
                {
                    item.MatName = nodes.Attributes["key"].Value;
                }
            }
            // Sorting by display name produces a new collection instance.
            matcollection = new System.Collections.ObjectModel.ObservableCollection<IxtelinMatCalibration>(matcollection.OrderBy(x => x.MatName));

            // The custom entry, recognised by its uppercased resource text, is moved to the end.
            // The recalibration constructor relies on this when it selects the last index.
            if (matcollection.Where(x => x.MatName.ToUpper(CultureInfo.InvariantCulture) == Application.Current.TryFindResource("customMAT").ToString().ToUpper(CultureInfo.InvariantCulture)).FirstOrDefault() != null)
            {
                IxtelinMatCalibration item = matcollection.Where(x => x.MatName.ToUpper(CultureInfo.InvariantCulture) == Application.Current.TryFindResource("customMAT").ToString().ToUpper(CultureInfo.InvariantCulture)).FirstOrDefault();
                matcollection.Remove(item);
                matcollection.Add(item);
            }
        }
        private void SetLanguageDictionary()
        {
        }
        /// <summary>
        /// Recalibration entry point. The common constructor first builds everything; then the
        /// picker is pinned to its last entry and disabled so the mat cannot be switched.
        /// </summary>
        public MainWindow(IxtelinMatCalibration custommat, DeviceInfo device) : this(device)
        {
            isRecalibrationCall = true;
            recalibratematitem = custommat;
            SurfaceList.SelectedIndex = SurfaceList.ItemsSource.Cast<IxtelinMatCalibration>().Count() - 1;
            SurfaceList.IsEnabled = false;

            // The custom add panel replaces the mat panel and shows the recalibrated mat's own
            // name instead of a generated one.
            StackPanel customAddSurfaceStack = (StackPanel)FindResource("CustomAddSurfaceStack");
            MatStack.Children.Clear();
            DependencyObject customMatName = UtilityFunctions.FindChild(customAddSurfaceStack, "customMatName");
            (customMatName as TextBlock).Text = custommat.MatName;
            MatStack.Children.Add(customAddSurfaceStack);
        }

        /// <summary>
        /// Common Window loaded event
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscriptions are made here and removed in Unloaded, so a window loaded again does
            // not stack handlers.
            overlayBorder.PreviewMouseLeftButtonDown += OverlayBorder_PreviewMouseLeftButtonDown;
            if (_sensorCalibrationClient == null)
            {
                _sensorCalibrationClient = new SensorCalibrationClient();
            }

            if (_swapMouseButtonsClient == null)
            {
                _swapMouseButtonsClient = new SwapMouseButtonsClient();
            }

            PreviewKeyDown += MainWindow_KeyDown;
            dec.OnCalibrationStatusChanged += Dec_OnCalibrationStatusChanged;

            // The panel is filled for the entry selected in the constructor. With nothing
            // selected, the rest is skipped.
            IxtelinMatCalibration selectedMat = SurfaceList.SelectedItem as IxtelinMatCalibration;
            if (selectedMat != null)
            {
                MatBtn.SetResourceReference(ContentProperty, "Calibrate");

                MatDescription1.SetResourceReference(TextBlock.TextProperty, "MatDescription1");
                MatDescription2.SetResourceReference(TextBlock.TextProperty, "MatDescription2");

                MatName.Text = selectedMat.MatName;
                try
                {
                    // A bad or missing image URI falls back to the default mat picture.
                    MatImage.Source = new BitmapImage(new Uri(selectedMat.MatImage.ToString()));
                }
                catch (Exception)
                {
                    MatImage.Source = new BitmapImage(new Uri("pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/default-mat.png"));
                }
                // The device's button-swap setting is copied into the model as IsRightHanded when
                // both it and DataContext exist.
                SwapMouseButtons swapMouse = _swapMouseButtonsClient.GetByDeviceHandle(objDevice.Handle);
                if (swapMouse != null && this.DataContext != null)
                {
                    ((CalibrationModel)this.DataContext).IsRightHanded = swapMouse.RightHandedMouse;
                }
                // When the only choice is the custom entry, the custom add panel is shown straight
                // away.
                if (matcollection.Count == 1)
                {
                    if (matcollection[0].MatType == MatType.Custom.ToString())
                    {
                        ShowCustomStack();
                    }
                }
            }
        }

        /// <summary>
        /// Outside clicks close the popup only while Close is enabled, so they are ignored while
        /// MatBtn_Click or addCustomMat_Click has disabled it.
        /// </summary>
        private void OverlayBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (btnClose.IsEnabled)
            {
                CLosePopUp();
            }
        }
        /// <summary>
        /// Handles calibration status changes reported by the device
        /// </summary>
        private void Dec_OnCalibrationStatusChanged(CalibrationStatus status)
        {
            // Dispatcher.Invoke runs all of this on the UI thread. Each status first closes the
            // overspeed message and hides the cursor; the failure and completion views later show
            // the arrow again.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                messageOverspeed.IsOpen = false;
                Mouse.OverrideCursor = Cursors.None;
                if (status == CalibrationStatus.Perfect)
                {
                    // A second Perfect in a row is treated as a failure: the pixer timeout stops
                    // and the added surface is removed.
                    if (previousstatus == CalibrationStatus.Perfect)
                    {
                        pixerTimerCounter = 0;
                        pixerTimer.Stop();
                        btnClose.IsEnabled = true;
                        previousstatus = status;

                        if (!isRecalibrationCall)
                        {
                            RemoveMat();
                        }
                        ShowCalibrationFailed();
                    }
                    else
                    {
                        // For a first Perfect, the progress view starts, the start timeout stops,
                        // and pixer sensors get the 60-tick pixerTimer. For example, Perfect then
                        // Low runs this branch and then the completion branch below.
                        Start();
                        pixerTimerStart.Stop();
                        timerCounter = 0;
                        if (DeviceHelper.GetDeviceInstance(objDevice).IsPixerSensor)
                        {
                            pixerTimer.Start();
                            pixerTimerCounter = 0;
                        }
                    }
                    previousstatus = status;
                }
                else
                {
                    // Low as the very first status fails the run before any progress is shown. The
                    // model's selected mat is made the active surface again.
                    if (previousstatus == (CalibrationStatus)(-1) && status == CalibrationStatus.Low)
                    {
                        btnClose.IsEnabled = true;
                        previousstatus = status;
                        ShowCalibrationFailed();
                        if (!isRecalibrationCall)
                        {
                            RemoveMat();
                        }
                        SetPreviousMatSelected();
                    }
                    else if (previousstatus == (CalibrationStatus)(-1) && (status == CalibrationStatus.Success || status == CalibrationStatus.Overspeed))
                    {
                        // A first Success or Overspeed starts the progress view like a first
                        // Perfect, but without pixerTimer.
                        previousstatus = status;
                        Start();
                        pixerTimerStart.Stop();
                        timerCounter = 0;
                    }
                    else if ((previousstatus == CalibrationStatus.Perfect || previousstatus == CalibrationStatus.Success || previousstatus == CalibrationStatus.Overspeed) && status == CalibrationStatus.Low)
                    {
                        // Low after a running status means the run finished: the completion view
                        // replaces the progress view and the pixer timeout stops.
                        btnClose.IsEnabled = true;
                        previousstatus = status;
                        ShowCompletionWindow();
                        pixerTimerCounter = 0;
                        pixerTimer.Stop();
                    }
                    else if ((previousstatus == CalibrationStatus.Perfect || previousstatus == CalibrationStatus.Success || previousstatus == CalibrationStatus.Overspeed) && (int)status == -1)
                    {
                        #region OldLogic
                        // A status of -1 after a running status ends the run as failed.
                        pixerTimerCounter = 0;
                        pixerTimer.Stop();
                        btnClose.IsEnabled = true;
                        previousstatus = status;

                        ShowCalibrationFailed();
                        if (!isRecalibrationCall)
                        {
                            RemoveMat();
                        }
                        SetPreviousMatSelected();
                        #endregion OldLogic
                    }
                    else if (status == CalibrationStatus.Halt)
                    {
                        // Halt fails the run from any state not matched by an earlier branch.
                        pixerTimerCounter = 0;
                        pixerTimer.Stop();
                        btnClose.IsEnabled = true;
                        previousstatus = status;

                        ShowCalibrationFailed();
                        SetPreviousMatSelected();
                        if (!isRecalibrationCall)
                        {
                            RemoveMat();
                        }
                    }
                    else if (status == CalibrationStatus.Overspeed)
                    {
                        // A later Overspeed only opens the warning; the top of this handler closes
                        // it again on the next status.
                        previousstatus = status;
                        messageOverspeed.IsOpen = true;
                        Mouse.OverrideCursor = Cursors.None;
                    }
                    else if (previousstatus == CalibrationStatus.Overspeed && status == CalibrationStatus.Success)
                    {
                        // Success after Overspeed records the recovery and closes the warning.
                        previousstatus = status;
                        messageOverspeed.IsOpen = false;
                        Mouse.OverrideCursor = Cursors.None;
                    }
                    else if (status == CalibrationStatus.Invalid)
                    {
                        // Invalid stops the run and closes the popup without showing a failure
                        // view.
                        pixerTimerCounter = 0;
                        pixerTimer.Stop();
                        previousstatus = status;
                        SetPreviousMatSelected();
                        if (!isRecalibrationCall)
                        {
                            RemoveMat();
                        }
                        CLosePopUp();
                    }
                }
            });
        }

        /// <summary>
        /// Makes the mat selected in the model the backend's active surface again. State becomes 0
        /// when that mat's MatID is Guid.Empty and 1 otherwise, then the record is pushed with Set.
        /// A selected model entry must exist, since the FirstOrDefault result is dereferenced.
        /// </summary>
        private void SetPreviousMatSelected()
        {
            _sensorCalibration.ActiveSurfaceGuid = ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Where(p => p.IsSelected == true).FirstOrDefault().MatID;

            if (_sensorCalibration.ActiveSurfaceGuid == Guid.Empty)
            {
                _sensorCalibration.State = 0;
            }
            else
            {
                _sensorCalibration.State = 1;
            }
            _sensorCalibrationClient.Set(_sensorCalibration);
        }
        /// <summary>
        /// Shows the overlay border whenever this popup is activated; OnClosing hides it.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            overlayBorder.Visibility = Visibility.Visible;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            overlayBorder.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Close the window if open
        /// </summary>
        private void CLosePopUp()
        {
            // Runs hide the cursor through OverrideCursor, which would otherwise outlive the
            // popup, so it is reset before closing.
            Mouse.OverrideCursor = Cursors.Arrow;
            this.Close();
        }

        /// <summary>
        /// Method to set the Default Mat
        /// </summary>
        private void SelectDefault()
        {
            ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().ForEach(p => p.IsSelected = false);
            ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().Where(p => p.IsDefault == true).First().IsSelected = true;
        }

        /// <summary>
        /// Method to show the calibration fail UI
        /// </summary>
        private void ShowCalibrationFailed()
        {
            // Shows the failure panel from resources, restores the arrow cursor and re-enables the
            // picker so the user can retry or pick another mat.
            Mouse.OverrideCursor = Cursors.Arrow;
            StackPanel calibrationFail = (StackPanel)FindResource("ClaibrationFailedStack");
            MatStack.Children.Clear();
            MatStack.Children.Add(calibrationFail);
            SurfaceList.IsEnabled = true;
        }

        /// <summary>
        /// Close Button Logic
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CLosePopUp();
        }

        /// <summary>
        /// Learn More Button Logic
        /// </summary>
        private void btnLearnMore_Click(object sender, RoutedEventArgs e)
        {
            // The XML is searched by key because InitializeBackend replaced matched display names
            // with their key. Process.Start opens the url attribute, and any failure, including a
            // null selection, is only logged.
            try
            {
                var item = (IxtelinMatCalibration)SurfaceList.SelectedItem;
                XmlNode nodes = document.SelectSingleNode("//MOUSEMAT[@key=" + "'" + item.MatName + "'" + "]");
                if (nodes != null)
                {
                    Process.Start(nodes.Attributes["url"].Value);
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Mat URL:" + Environment.NewLine + ex.ToString());
            }

        }

        /// <summary>
        /// Add Surface Method
        /// </summary>
        private void MatBtn_Click(object sender, RoutedEventArgs e)
        {
            // Close stays disabled while the surface is added. Here it comes back only when
            // AddSurface returns null; otherwise a status, a timeout or closing handles it.
            btnClose.IsEnabled = false;
            var currentSurface = AddSurface();
            
                if (currentSurface != null)
                {
                    // A surface reporting itself uncalibrated gets a run started and the
                    // left-click prompt. A calibrated one, as a recalibrated surface can be, only
                    // becomes the selected model entry before the popup closes.
                    if (!currentSurface.IsCalibrated)
                    {
                        _sensorCalibrationClient.StartCalibration(objDevice.Handle, currentSurface);
                        Mouse.OverrideCursor = Cursors.None;
                        SurfaceList.IsEnabled = false;
                        StackPanel IxtelinLeftClickStack = (StackPanel)FindResource("IxtelinLeftClickStack");
                        MatStack.Children.Clear();
                        MatStack.Children.Add(IxtelinLeftClickStack);
                    }
                    else
                    {
                        ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().ForEach(p => p.IsSelected = false);
                        ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().Where(p => p.MatID == _sensorCalibration.ActiveSurfaceGuid).First().IsSelected = true;
                        this.Close();
                    }
                }
                else
                {
                    btnClose.IsEnabled = true;
                }
            
            // Afterwards, if the picker held a single entry, any add-button entry is removed from
            // the model collection.
            if (matcollection.Count == 1)
            {
                if (((CalibrationModel)this.DataContext).GetDeviceMatCollection.Any(p => p.IsAddButton == true))
                {
                    IxtelinMatCalibration item = ((CalibrationModel)this.DataContext).GetDeviceMatCollection.First(p => p.IsAddButton == true);
                    ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Remove(item);
                }
            }
        }
        /// <summary>
        /// Adds a surface to Backend
        /// </summary>
        /// <returns></returns>
        private Surface AddSurface()
        {
            // Recalibration reuses the stored surface with the mat's MatID. First throws if the
            // backend record no longer holds it.
            if (isRecalibrationCall)
            {
                return _sensorCalibration.Surfaces.Where(p => p.Id == recalibratematitem.MatID).First();
            }
            // For a new mat, the picker entry is marked selected and its surfaceCollection partner
            // supplies the SurfaceID. The new Surface and model item share a fresh Guid, so later
            // lookups by MatID match both.
            IxtelinMatCalibration item = SurfaceList.SelectedItem as IxtelinMatCalibration;
            item.IsSelected = true;
            var selectedSurface = surfaceCollection.Where(p => p.Id == item.MatID).FirstOrDefault();
            Surface surface = new Surface { Id = Guid.NewGuid(), SurfaceID = selectedSurface.SurfaceID, Name = selectedSurface.SurfaceID.ToString(), IsCalibrated = false };
            IxtelinMatCalibration addedItem = new IxtelinMatCalibration()
            {
                MatImage = item.MatImage,
                IsSelected = true,
                MatName = item.MatName.ToUpper(CultureInfo.InvariantCulture),
                MatType = item.MatType,
                MatID = surface.Id,
                MatNameID = item.MatNameID
            };

            // Custom mats get the next free name and index from the existing custom entries, plus
            // a calibration date. GetTempSurface uses CalibrationDateOrignal to find this entry
            // again if the run fails.
            if (item.MatType == MatType.Custom.ToString())
            {
                //Two Custom mats cannot have the same name
                var customcollection = ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Where(p => p.MatType == MatType.Custom.ToString());
                var tup = CalibrationHelper.GetNextCustomMatName(customcollection);
                addedItem.MatName = tup.Key;
                addedItem.MatIndex = tup.Value;
                surface.Name = addedItem.MatName;
                // The date text has a two-digit day, an English abbreviated month and a four-digit
                // year.
                surface.CalibrationDate = DateTime.Now.ToString("dd MMM yyyy", CultureInfo.CreateSpecificCulture("en-US"));
                addedItem.CalibrationDateOrignal = DateTime.Now;
                addedItem.CalibrationDate = surface.CalibrationDate;
            }
            // The backend may replace the surface through ref. Only on success is the model
            // updated and the returned surface made active.
            if(_sensorCalibrationClient.AddSurface(objDevice.Handle, ref surface))
            {
                ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Add(addedItem);
                // The lift-off panel is hidden when the model holds exactly two entries and shown
                // otherwise; RemoveMat applies the same rule.
                if (((CalibrationModel)this.DataContext).GetDeviceMatCollection.Count == 2)
                {
                    GetSetLiffOffStackPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    GetSetLiffOffStackPanel.Visibility = Visibility.Visible;
                }
                // The new surface becomes active with State 1 and is pushed with Set.
                // Move(count-2, count-1) then swaps the new last item with the one before it, so
                // [A, B, X] plus N becomes [A, B, N, X].
                _sensorCalibration.ActiveSurfaceGuid = surface.Id;
                _sensorCalibration.State = 1;
                _sensorCalibrationClient.Set(_sensorCalibration);
                /*This needs to happen only after the surface is added to surface collection of Calibration Backend Clas*/
                ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Move(((CalibrationModel)this.DataContext).GetDeviceMatCollection.Count - 2, ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Count - 1);
                return surface;
            }
            // A refused surface returns null, which callers treat as no run started.
            return null;
          
        }

        /// <summary>
        /// Method to perform task on loading the progress bar
        /// </summary>
        private void ProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load of the progress bar starts its own 50 ms timer, which ATimer_Elapsed
            // advances and stops.
            _Timer aTimer = new _Timer();
            aTimer.Elapsed += ATimer_Elapsed;
            aTimer.Interval = 50;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Method to perform task on timer elapsed
        /// </summary>
        void ATimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Adds 1 per tick to the progress bar at child index 3 of the panel in MatStack. At
            // 140, which is 140 ticks of 50 ms or about 7 seconds from zero, the timer stops. If
            // that panel has no such bar, as after a view change, the timer stops at once.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                StackPanel mainChildStack = MatStack.Children[0] as StackPanel;
                if (mainChildStack.Children.Count > 3 && (mainChildStack.Children[3] as ProgressBar) != null)
                {
                    (mainChildStack.Children[3] as ProgressBar).Value += 1;
                    if ((mainChildStack.Children[3] as ProgressBar).Value == 140)
                    {
                        (sender as Timer).Stop();
                    }
                }
                else
                {
                    (sender as Timer).Stop();
                }
            });
        }

        /// <summary>
        /// Method to show calibration completion UI
        /// </summary>
        private void ShowCompletionWindow()
        {
            // For recalibration, the stored surface gets today's date in uppercase, becomes the
            // active surface and is pushed with Set. The picker item and the model entry with the
            // same MatID become the only selected ones.
            Mouse.OverrideCursor = Cursors.Arrow;
            if (isRecalibrationCall)
            {
                _sensorCalibration.Surfaces.Where(p => p.Id == recalibratematitem.MatID).First().CalibrationDate = DateTime.Now.ToString("dd MMM yyyy", CultureInfo.CreateSpecificCulture("en-US")).ToUpper(CultureInfo.InvariantCulture);
                _sensorCalibration.ActiveSurfaceGuid = _sensorCalibration.Surfaces.Where(p => p.Id == recalibratematitem.MatID).First().Id;
                _sensorCalibrationClient.Set(_sensorCalibration);
                recalibratematitem.CalibrationDate = DateTime.Now.ToString("dd MMM yyyy", CultureInfo.CreateSpecificCulture("en-US")).ToUpper(CultureInfo.InvariantCulture);
                ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().ForEach(p => p.IsSelected = false);
                ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().FirstOrDefault(o => o.MatID == recalibratematitem.MatID).IsSelected = true;
                recalibratematitem.IsSelected = true;
            }
            // The completed panel only replaces a calibration progress panel. If another panel,
            // such as the left-click prompt, is showing, the view stays as it is.
            StackPanel mainChildStack = MatStack.Children[0] as StackPanel;
            if (mainChildStack.Name == "CustomClaibrationStack" || mainChildStack.Name == "ClaibrationStack")
            {
                StackPanel completionCalibration = (StackPanel)FindResource("ClaibrationCompletedStack");
                MatStack.Children.Clear();
                MatStack.Children.Add(completionCalibration);
                SurfaceList.IsEnabled = true;
            }
        }

        /// <summary>
        /// Calibration Success Close Button logic
        /// </summary>
        private void CalCompleteClose_Click(object sender, RoutedEventArgs e)
        {
            // The model entry whose MatID is the backend's active surface becomes the only
            // selected one before closing; First requires such an entry.
            Mouse.OverrideCursor = Cursors.Arrow;
            ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().ForEach(p => p.IsSelected = false);
            ((CalibrationModel)this.DataContext).GetDeviceMatCollection.ToList().Where(p => p.MatID == _sensorCalibration.ActiveSurfaceGuid).First().IsSelected = true;
            this.Close();
        }

        /// <summary>
        /// Shows the hovered mat and selects it
        /// </summary>
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering acts as selection. The status memory is reset and the entry is looked up in
            // matcollection by display name. The custom entry, recognised by the uppercased
            // customMAT text, gets the custom panel, while others get the mat panel. Exceptions
            // are logged, not raised.
            previousstatus = (CalibrationStatus)(-1);
            try
            {
                var obj = (ListBoxItem)sender;
                string selectedMatName = ((IxtelinMatCalibration)obj.DataContext).MatName;
                IxtelinMatCalibration item = matcollection.Where(p => p.MatName == selectedMatName).FirstOrDefault();
                if (item != null)
                {
                    if (item.MatName == Application.Current.TryFindResource("customMAT").ToString().ToUpper(CultureInfo.InvariantCulture))
                    {
                        ShowCustomStack();

                    }
                    else
                    {
                        ShowIxtelinMatStack(item);
                    }
                    SurfaceList.SelectedItem = obj.DataContext;
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Mouse Calibration: " + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// Method to show a ixtelin mat
        /// </summary>
        private void ShowIxtelinMatStack(IxtelinMatCalibration selectedMat)
        {
            // Puts the standard mat panel back and words it by calibration state. Uncalibrated
            // mats offer Calibrate with two description lines; calibrated ones offer Add with one
            // line and an empty second.
            MatStack.Children.Clear();
            MatStack.Children.Add(mainMatStack);
            if (!selectedMat.IsCalibrated)
            {
                MatBtn.SetResourceReference(ContentProperty, "Calibrate");
                MatDescription1.SetResourceReference(TextBlock.TextProperty, "MatDescription1");
                MatDescription2.SetResourceReference(TextBlock.TextProperty, "MatDescription2");
            }
            else
            {
                MatBtn.SetResourceReference(ContentProperty, "AddCaps");
                MatDescription1.SetResourceReference(TextBlock.TextProperty, "MatDescription1Add");
                MatDescription2.Text = "";
            }
            MatName.Text = selectedMat.MatName;
            try
            {
                MatImage.Source = new BitmapImage(new Uri(selectedMat.MatImage.ToString()));
            }
            catch (Exception)
            {
                MatImage.Source = new BitmapImage(new Uri("pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/default-mat.png"));
            }
        }

        /// <summary>
        /// Show the UI for custom Add surface page
        /// </summary>
        private void ShowCustomStack()
        {
            // Shows the custom add panel with either the recalibrated mat's name or the next free
            // custom name, computed from the model's custom entries.
            StackPanel customAddSurfaceStack = (StackPanel)FindResource("CustomAddSurfaceStack");
            MatStack.Children.Clear();
            DependencyObject customMatName = UtilityFunctions.FindChild(customAddSurfaceStack, "customMatName");
            if (isRecalibrationCall)
            {
                (customMatName as TextBlock).Text = recalibratematitem.MatName;
            }
            else
            {
                var customcollection = ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Where(p => p.MatType == MatType.Custom.ToString());
                (customMatName as TextBlock).Text = CalibrationHelper.GetNextCustomMatName(customcollection).Key;
            }
            MatStack.Children.Add(customAddSurfaceStack);
        }

        /// <summary>
        /// Dummy collection
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<IxtelinMatCalibration> GetDummySurfaces()
        {
            // Builds a fixed list of named mats with images and links, ending with the custom
            // entry, then uppercases every name. It touches neither the backend nor the XML map.
            System.Collections.ObjectModel.ObservableCollection<IxtelinMatCalibration> matcollection = new System.Collections.ObjectModel.ObservableCollection<IxtelinMatCalibration>();

            #region New Order Of Mat Questionaire

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Destructor 2", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-destructor.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-destructor-2" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Firefly", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/rzrfirefly.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-firefly" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Firefly Cloth", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/fireflycloth.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-firefly-cloth-edition" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Goliathus Control", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-goliathus-control.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-goliathus-control" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Goliathus Speed", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-goliathus-speed.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-goliathus-speed" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Invicta Control", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-invicta.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-invicta" });
            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Invicta Speed", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-invicta.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-invicta" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Kabuto", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-kabuto.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-kabuto" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Manticor", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-manticor.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-manticor" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Megasoma 2", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-megasoma-2.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-megasoma-2" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Sphex", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-sphex.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-sphex" });

            matcollection.Add(new IxtelinMatCalibration() { MatName = "Ixtelin Vespula", MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/ixtelin-vespula.png", MatLink = "http://www.mousemats.example/gaming-mouse-mats/ixtelin-vespula" });

            // The custom entry takes its name from the customMAT resource and has no link.
            matcollection.Add(new IxtelinMatCalibration() { MatName = Application.Current.TryFindResource("customMAT").ToString(), MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/default-mat.png", MatLink = "", MatType = MatType.Custom.ToString() });

            #endregion New Order Of Mat Questionaire
            //Uppercase all the entries
            matcollection.ToList().ForEach(p =>
            {
                p.MatName = p.MatName.ToUpper(CultureInfo.InvariantCulture);
                return;
            });
            return matcollection;
        }

        /// <summary>
        /// Method to perform task on add custom mat button click
        /// </summary>
        private void addCustomMat_Click(object sender, RoutedEventArgs e)
        {
            // Locks the popup before the backend is called: the cursor is hidden, and Close and
            // the picker are disabled. For pixer sensors, the 35-tick start timeout begins now.
            Mouse.OverrideCursor = Cursors.None; ;
            btnClose.IsEnabled = false;
            SurfaceList.IsEnabled = false;
            if (DeviceHelper.GetDeviceInstance(objDevice).IsPixerSensor)
            {
                pixerTimerStart.Start();
            }
            var currentSurface = AddSurface();
            if (currentSurface != null)
            {
                // Calibration starts only for a surface the backend accepted, and the custom
                // left-click prompt is then shown.
                _sensorCalibrationClient.StartCalibration(objDevice.Handle, currentSurface);
                StackPanel CustomLeftClickStack = (StackPanel)FindResource("CustomLeftClickStack");
                MatStack.Children.Clear();
                MatStack.Children.Add(CustomLeftClickStack);
            }
            else
            {
                // The backend refused the surface, so no run starts: the popup is given back.
                pixerTimerStart.Stop();
                Mouse.OverrideCursor = Cursors.Arrow;
                btnClose.IsEnabled = true;
                SurfaceList.IsEnabled = true;
            }
        }

        /// <summary>
        /// Start button for mouse
        /// </summary>
        private void Start()
        {
            // Moves from a left-click prompt to the matching progress panel; with any other panel
            // showing, it does nothing. Any exception, such as one from an empty MatStack, is
            // discarded.
            try
            {
                StackPanel mainChildStack = MatStack.Children[0] as StackPanel;
                if (mainChildStack.Name == "IxtelinLeftClickStack")
                {
                    StackPanel claibrationStack = (StackPanel)FindResource("ClaibrationStack");
                    MatStack.Children.Clear();
                    // The progress bar at child index 3 has ProgressBar_Loaded removed, then
                    // added, so it keeps a single subscription however often this path runs.
                    MatStack.Children.Add(claibrationStack);
                    ((MatStack.Children[0] as StackPanel).Children[3] as ProgressBar).Loaded -= this.ProgressBar_Loaded;
                    ((MatStack.Children[0] as StackPanel).Children[3] as ProgressBar).Loaded += this.ProgressBar_Loaded;
                }
                else if (mainChildStack.Name == "CustomLeftClickStack")
                {
                    // The custom progress panel gets no progress bar hook here.
                    StackPanel customClaibrationStack = (StackPanel)FindResource("CustomClaibrationStack");
                    MatStack.Children.Clear();
                    MatStack.Children.Add(customClaibrationStack);
                }
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// Method to perform task on user clicking on mouse
        /// </summary>
        private void MatStack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the halted message. When the selected entry's MatType is the text Custom, the
            // same text MatType.Custom prints as, the custom add panel is rebuilt with the next
            // free name.
            messageHalted.IsOpen = false;
            if (((IxtelinMatCalibration)SurfaceList.SelectedItem).MatType == "Custom")
            {
                StackPanel customAddSurfaceStack = (StackPanel)FindResource("CustomAddSurfaceStack");
                MatStack.Children.Clear();
                DependencyObject customMatName = UtilityFunctions.FindChild(customAddSurfaceStack, "customMatName");
                var customcollection = ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Where(p => p.MatType == MatType.Custom.ToString());
                (customMatName as TextBlock).Text = CalibrationHelper.GetNextCustomMatName(customcollection).Key;
                MatStack.Children.Add(customAddSurfaceStack);
            }
        }

        /// <summary>
        /// Calibration Fail Cancel Button Logic
        /// </summary>
        private void btnCalibrationFailedCancel_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            CLosePopUp();
        }

        /// <summary>
        /// Removes MAt from DB on failure of Calibration
        /// </summary>
        private void RemoveMat()
        {
            // Deletes the surface added for the failed run. The cursor is restored even when no
            // surface is found. The model entry is removed only if the backend delete succeeds,
            // and the lift-off panel follows the same two-entry rule as AddSurface.
            IxtelinMatCalibration tempSurface = GetTempSurface();
            Mouse.OverrideCursor = Cursors.Arrow;

            if (tempSurface == null)
            {
                return;
            }
            if (_sensorCalibrationClient.Delete(objDevice.Handle, tempSurface.MatID))
            {
                ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Remove(tempSurface);
            }
           
            if (((CalibrationModel)this.DataContext).GetDeviceMatCollection.Count == 2)
            {
                GetSetLiffOffStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                GetSetLiffOffStackPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Get a temporary surface
        /// </summary>
        /// <returns></returns>
        private IxtelinMatCalibration GetTempSurface()
        {
            try
            {
                // For a custom selection, takes the model entry with the latest
                // CalibrationDateOrignal, the last one on ties, which is the entry AddSurface just
                // stamped. Otherwise takes the first model entry with the same MatNameID. A null
                // selection throws, is logged, and yields null.
                return ((IxtelinMatCalibration)SurfaceList.SelectedItem).MatType == MatType.Custom.ToString() ?
                                                            ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Where(p => p.CalibrationDateOrignal == ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Max(q => q.CalibrationDateOrignal)).LastOrDefault() :
                                                             ((CalibrationModel)this.DataContext).GetDeviceMatCollection.Where(p => p.MatNameID == ((IxtelinMatCalibration)SurfaceList.SelectedItem).MatNameID).FirstOrDefault();
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Mouse Calibration: " + Environment.NewLine + "Stack Trace: " + Environment.NewLine + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Retry button method in Calibration Fail UI
        /// </summary>
        private void btnCalibrationFailedTryAgain_Click(object sender, RoutedEventArgs e)
        {
            // Clears the status memory and redraws the add panel for the selected entry; nothing
            // reaches the backend until its button is pressed.
            previousstatus = (CalibrationStatus)(-1);
            if (((IxtelinMatCalibration)SurfaceList.SelectedItem).MatType == MatType.Custom.ToString())
            {
                ShowCustomStack();
            }
            else
            {
                ShowIxtelinMatStack((IxtelinMatCalibration)SurfaceList.SelectedItem);
            }
        }
        /// <summary>
        /// Selection change event
        /// </summary>
        private void SurfaceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Chooses the panel the same way as hovering, driven by the ListBox selection. A
            // cleared selection gives a null item, and the resulting exception is caught and
            // logged.
            previousstatus = (CalibrationStatus)(-1);
            try
            {
                var obj = (ListBox)sender;
                var obj2 = (IxtelinMatCalibration)obj.SelectedItem;
                string selectedMatName = obj2.MatName;
                IxtelinMatCalibration item = matcollection.Where(p => p.MatName == selectedMatName).FirstOrDefault();
                if (item != null)
                {
                    if (item.MatName == Application.Current.TryFindResource("customMAT").ToString().ToUpper(CultureInfo.InvariantCulture))
                    {
                        ShowCustomStack();

                    }
                    else
                    {
                        ShowIxtelinMatStack(item);
                    }
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Mouse Calibration: " + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
            }
        }
        /// <summary>
        /// Function to find visual parent
        /// </summary>
        public static T FindParent<T>(FrameworkElement child) where T : DependencyObject
        {
            // Walks up the visual tree from the child's parent and returns the nearest ancestor of
            // type T, or null at the root. The child itself is never tested.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //walk up to the root element
            while (parentObject != null)
            {
                // check if the parentObject is itemToFind
                if (parentObject is T)
                {
                    // return as itemToFind
                    return parentObject as T;
                }
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }
            return null;
        }
        /// <summary>
        /// Method to perform task on key down in the surface list box
        /// </summary>
        private void SurfaceList_KeyDown(object sender, KeyEventArgs e)
        {
            // With at least two entries, Up and Down move the current item of the Items view and
            // clamp at the ends. At the first entry, Up fails to move back and MoveCurrentToFirst
            // keeps it there. Other keys return unhandled.
            if ((SurfaceList.Items.Count > 1))
            {
                switch (e.Key)
                {
                    case Key.Up:
                        if (!SurfaceList.Items.MoveCurrentToPrevious())
                        {
                            SurfaceList.Items.MoveCurrentToFirst();
                        }
                        break;

                    case Key.Down:
                        if (!SurfaceList.Items.MoveCurrentToNext())
                        {
                            SurfaceList.Items.MoveCurrentToLast();
                        }
                        break;

                    default:
                        return;
                }

                // The key is marked handled, then focus goes to the selected item's container and
                // its panel is shown as on hover.
                e.Handled = true;
                var listBoxItem = (ListBoxItem)SurfaceList.ItemContainerGenerator.ContainerFromItem(SurfaceList.SelectedItem);
                listBoxItem.Focus();
                previousstatus = (CalibrationStatus)(-1);
                try
                {

                    var obj2 = (IxtelinMatCalibration)listBoxItem.DataContext;
                    string selectedMatName = obj2.MatName;
                    IxtelinMatCalibration item = matcollection.Where(p => p.MatName == selectedMatName).FirstOrDefault();
                    if (item != null)
                    {
                        if (item.MatName == Application.Current.TryFindResource("customMAT").ToString().ToUpper(CultureInfo.InvariantCulture))
                        {
                            ShowCustomStack();

                        }
                        else
                        {
                            ShowIxtelinMatStack(item);
                        }
                        SurfaceList.SelectedItem = obj2;
                    }
                }
                catch (Exception ex)
                {
                    RzLogger.WriteLogs("Mouse Calibration: " + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
                }
            }
        }
        /// <summary>
        /// Method to perform task on left mouse button down in the item list
        /// </summary>
        private void itemList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking an item shows its panel and selects it, using the same lookup and custom
            // check as hovering.
            previousstatus = (CalibrationStatus)(-1);
            try
            {
                var obj = (ListBoxItem)sender;
                var obj2 = (IxtelinMatCalibration)obj.DataContext;
                string selectedMatName = obj2.MatName;
                IxtelinMatCalibration item = matcollection.Where(p => p.MatName == selectedMatName).FirstOrDefault();
                if (item != null)
                {
                    if (item.MatName == Application.Current.TryFindResource("customMAT").ToString().ToUpper(CultureInfo.InvariantCulture))
                    {
                        ShowCustomStack();

                    }
                    else
                    {
                        ShowIxtelinMatStack(item);
                    }
                    SurfaceList.SelectedItem = obj.DataContext;
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Mouse Calibration: " + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
            }
        }
        /// <summary>
        /// Method to perform task on preview mouse down in the surface list box
        /// </summary>
        private void SurfaceList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs in the tunnelling phase, before the click changes the selection, so it redraws
            // the panel for the entry already selected.
            previousstatus = (CalibrationStatus)(-1);
            try
            {
                var obj = (IxtelinMatCalibration)SurfaceList.SelectedItem;
                string selectedMatName = obj.MatName;
                IxtelinMatCalibration item = matcollection.Where(p => p.MatName == selectedMatName).FirstOrDefault();
                if (item != null)
                {
                    if (item.MatName == Application.Current.TryFindResource("customMAT").ToString().ToUpper(CultureInfo.InvariantCulture))
                    {
                        ShowCustomStack();

                    }
                    else
                    {
                        ShowIxtelinMatStack(item);
                    }
                    SurfaceList.SelectedItem = obj;
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Mouse Calibration: " + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// This is bsically to make the Window Dragable
        /// </summary>
        private void AddSurfaceWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Left-button presses on the window move it with DragMove.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// On the left-click prompt, for a device whose Product_ID is 90, the click itself starts
        /// the progress view. previousstatus becomes Perfect, so a later Low completes the run
        /// while a later Perfect counts as a repeat and fails it.
        /// </summary>
        private void IxtelinLeftClickStack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StackPanel mainChildStack = MatStack.Children[0] as StackPanel;
            if (mainChildStack.Name == "IxtelinLeftClickStack" && objDevice.Product_ID == 90)
            {
                previousstatus = CalibrationStatus.Perfect;
                Start();
                pixerTimerStart.Stop();
                timerCounter = 0;
            }
        }
    }
}
