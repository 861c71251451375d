/*
 * A WPF user control shows a mouse's calibration surfaces as a list of tiles and writes selection
 * and lift-off changes through a sensor calibration client. SetAndLoadDevice reads the device's
 * SensorCalibration synchronously and builds a fresh CalibrationModel with a default tile and an
 * add tile. It inserts each stored surface ahead of the add tile and then binds the list. Tile
 * clicks, tile removal, the lift-off slider and a backend Reset event all edit the shared
 * _sensorCalibration and the model's mat collection, then send the result back through the client.
 * Loaded subscribes to device-plug, language and calibration-status events, and those
 * subscriptions stay in place until Unload removes them and disposes the client.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;
using Contract.Common;
using Contract.SensorCalibrationLib;
using Ixtelin.Synapse3.CalibrationAddSurfacePopUp;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.MouseCalibrationControl
{
	public partial class CalibrationControl : UserControl
	{
		/// <summary>
		/// Device given to SetAndLoadDevice. It is cast to Device for its Handle, Name and
		/// Product_ID, and compared against devices that are unplugged.
		/// </summary>
		private DeviceInfo objDevice;

		/// <summary>
		/// Created in the constructor and again in Loaded if Unload has disposed it and set it to
		/// null.
		/// </summary>
		private SensorCalibrationClient _sensorCalibrationClient;

		/// <summary>
		/// Cached calibration state. Here State 0 goes with the default tile, and State 1 goes with
		/// ActiveSurfaceGuid naming the selected surface. It is re-read from the client on load, on
		/// mat collection changes and before a removal.
		/// </summary>
		private SensorCalibration _sensorCalibration;

		/// <summary>
		/// Singleton event source. Loaded attaches Dec_OnCalibrationStatusChanged to it and Unload
		/// detaches it.
		/// </summary>
		private DeviceEventsClient dec;

		/// <summary>
		/// Mat name lookup loaded by SetAndLoadDevice. Its MOUSEMAT nodes map a displayed name
		/// attribute to a key.
		/// </summary>
		private XmlDocument document;

		private DeviceInstance _deviceInstance;

		/// <summary>
		/// Popup window opened by OpenPopUpWindow. PlugedDevices_CollectionChanged closes it when
		/// this device is unplugged.
		/// </summary>
		private MainWindow objWindow;

		/// <summary>
		/// True between DragStarted and DragCompleted. During that time Slider_ValueChanged skips
		/// writing, so a drag sends one rounded value instead of every step.
		/// </summary>
		private bool isDragging;

		/// <summary>
		/// Set to false around code-side LiftOffRange assignments. Slider_ValueChanged only writes
		/// to the client while it is true.
		/// </summary>
		private bool isUiCall;

		public CalibrationControl()
		{
			InitializeComponent();
			SetLanguageDictionary();
			_sensorCalibrationClient = new SensorCalibrationClient();
			dec = DeviceEventsClient.getInstance();
			base.Loaded += CalibrationControl_Loaded;
			base.Unloaded += CalibrationControl_Unloaded;
			isDragging = false;
			// Starts true so that slider moves made by the user are written back.
			isUiCall = true;
		}

		/// <summary>
		/// Refreshes each tile's translated text. Nothing happens unless DataContext is a
		/// CalibrationModel.
		/// </summary>
		private void UtilityFunctions_LanguageChanged()
		{
			if (base.DataContext != null && base.DataContext is CalibrationModel)
			{
				foreach (IxtelinMatCalibration getDeviceMat in ((CalibrationModel)base.DataContext).GetDeviceMatCollection)
				{
					getDeviceMat.UpdateTranslations();
				}
			}
		}

		private void PlugedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Runs on the control's dispatcher because it may close a window. Only the first
			// removed item is compared, and only against this control's device.
			Dispatcher.Invoke(delegate
			{
				if (e.OldItems != null && (e.OldItems[0] as Device).Equals(UtilityFunctions.ConvertDevice(objDevice)))
				{
					objWindow?.Close();
				}
			});
		}

		/// <summary>
		/// Reverses the subscriptions made by Loaded and the collection handler attached by
		/// SetAndLoadDevice. It then disposes the client, which Loaded recreates if the control is
		/// shown again.
		/// </summary>
		public void Unload()
		{
			UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChanged;
			((ObservableCollection<Device>)ApplicationSetting._instance.PlugedDevices).CollectionChanged -= PlugedDevices_CollectionChanged;
			dec.OnCalibrationStatusChanged -= Dec_OnCalibrationStatusChanged;
			if (base.DataContext != null && base.DataContext.GetType() == typeof(CalibrationModel))
			{
				((CalibrationModel)base.DataContext).GetDeviceMatCollection.CollectionChanged -= GetDeviceMatCollection_CollectionChanged;
			}
			_sensorCalibrationClient?.Dispose();
			_sensorCalibrationClient = null;
		}

		private void CalibrationControl_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Each handler is removed before it is added, so repeated Loaded events leave exactly one
		/// subscription per event.
		/// </summary>
		private void CalibrationControl_Loaded(object sender, RoutedEventArgs e)
		{
			((ObservableCollection<Device>)ApplicationSetting._instance.PlugedDevices).CollectionChanged -= PlugedDevices_CollectionChanged;
			((ObservableCollection<Device>)ApplicationSetting._instance.PlugedDevices).CollectionChanged += PlugedDevices_CollectionChanged;
			UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChanged;
			UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChanged;
			dec.OnCalibrationStatusChanged -= Dec_OnCalibrationStatusChanged;
			dec.OnCalibrationStatusChanged += Dec_OnCalibrationStatusChanged;
			// The value "1" is stored by btnDismiss_Click, so the welcome panel stays hidden on
			// later loads.
			if (ApplicationSetting.GetApplicationSettingInstance().CalibrationDismiss == "1")
			{
				WelcomCalibration.Visibility = Visibility.Collapsed;
			}
			if (_sensorCalibrationClient == null)
			{
				_sensorCalibrationClient = new SensorCalibrationClient();
			}
		}

		private void GetDeviceMatCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Re-reads calibration from the backend on every add, remove, move or clear of the
			// tile collection.
			_sensorCalibration = _sensorCalibrationClient.GetByDeviceHandleSync(((Device)objDevice).Handle);
			// A count of 2 means only the default and add tiles remain, so the lift-off panel is
			// hidden.
			if (((CalibrationModel)base.DataContext).GetDeviceMatCollection.Count == 2)
			{
				stkLiftOffRange.Visibility = Visibility.Collapsed;
			}
			else
			{
				stkLiftOffRange.Visibility = Visibility.Visible;
			}
			// The slider is enabled only while a non-default state is stored.
			if (_sensorCalibration.State != 0)
			{
				liftOffSlider.IsEnabled = true;
			}
			else
			{
				liftOffSlider.IsEnabled = false;
			}
		}

		private void Dec_OnCalibrationStatusChanged(CalibrationStatus status)
		{
			// A Reset selects the default tile and deletes every stored surface on the backend. It
			// sets lift-off to 3.0 and rebuilds the list with just a selected default tile and an
			// add tile. The tile loop runs on the application dispatcher.
			Application.Current.Dispatcher.Invoke(delegate
			{
				if (status == CalibrationStatus.Reset)
				{
					RzLogger.WriteLogs("CalibrationStatus Reset Received");
					foreach (IxtelinMatCalibration getDeviceMat in ((CalibrationModel)base.DataContext).GetDeviceMatCollection)
					{
						if (!getDeviceMat.IsDefault)
						{
							getDeviceMat.IsSelected = false;
						}
						else
						{
							getDeviceMat.IsSelected = true;
						}
						// The default and add tiles are UI-only entries, so only the other tiles
						// are deleted by MatID.
						if (!getDeviceMat.IsDefault && !getDeviceMat.IsAddButton)
						{
							_sensorCalibrationClient.Delete(((Device)objDevice).Handle, getDeviceMat.MatID);
							RzLogger.WriteLogs("MatID: " + getDeviceMat.MatID + Environment.NewLine + "Mat Name: " + getDeviceMat.MatName + Environment.NewLine + "----------------------------------------------");
						}
					}
					// isUiCall is cleared so that any slider change caused by the 3.0 reset is not
					// written back by Slider_ValueChanged.
					isUiCall = false;
					((CalibrationModel)base.DataContext).LiftOffRange = 3.0;
					liftOffSlider.IsEnabled = false;
					isUiCall = true;
					stkLiftOffRange.Visibility = Visibility.Collapsed;
					// Clear and the two Adds each raise CollectionChanged. Once SetAndLoadDevice
					// has attached its handler, each of them triggers another backend read.
					if (((CalibrationModel)base.DataContext).GetDeviceMatCollection.Count > 0)
					{
						((CalibrationModel)base.DataContext).GetDeviceMatCollection.Clear();
					}
					((CalibrationModel)base.DataContext).GetDeviceMatCollection.Add(new IxtelinMatCalibration
					{
						MatName = Application.Current.TryFindResource("calibrationDefault").ToString(),
						MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/default-mat_new.png",
						IsDefault = true,
						IsSelected = true,
						LanguageKey = "calibrationDefault"
					});
					((CalibrationModel)base.DataContext).GetDeviceMatCollection.Add(new IxtelinMatCalibration
					{
						MatName = Application.Current.TryFindResource("AddSurface").ToString(),
						MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/add.png",
						IsAddButton = true,
						LanguageKey = "AddSurface"
					});
					RzLogger.WriteLogs("CalibrationStatus Reset Completed");
				}
			});
		}

		/// <summary>
		/// Can be called from any thread, since all UI and model work goes through
		/// Dispatcher.Invoke. Any exception is logged and not rethrown, which leaves whatever model
		/// was built so far in place.
		/// </summary>
		public void SetAndLoadDevice(DeviceInfo objDevice)
		{
			try
			{
				this.objDevice = objDevice;
				RzLogger.WriteLogs("RequestToBackend, " + ((Device)objDevice).Name + ", Calibration, SetAndLoadDevice");
				RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + ((Device)objDevice).Name + ", Calibration, SetAndLoadDevice");
				_deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));
				_deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));
				document = new XmlDocument();
				// The XML is re-read from the UI settings folder on every call.
				using (StreamReader reader = new StreamReader(UtilityFunctions.GetUISettingsPath() + "\\MouseMatsURLs.xml"))
				{
					document.Load(reader);
				}
				// This synchronous read supplies LiftOff, State, ActiveSurfaceGuid and Surfaces
				// for every later step.
				_sensorCalibration = _sensorCalibrationClient.GetByDeviceHandleSync(((Device)objDevice).Handle);
				base.Dispatcher.Invoke(delegate
				{
					base.DataContext = null;
					// Each load replaces the model, so tiles from an earlier device or load are
					// discarded.
					base.DataContext = new CalibrationModel();
					DeviceInstance deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));
					((CalibrationModel)base.DataContext).DAStyleCalibration = deviceInstance.DAStyleCalibration;
					((CalibrationModel)base.DataContext).GetDeviceMatCollection.Add(new IxtelinMatCalibration
					{
						MatName = Application.Current.TryFindResource("calibrationDefault").ToString(),
						MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/default-mat_new.png",
						IsDefault = true,
						LanguageKey = "calibrationDefault"
					});
					((CalibrationModel)base.DataContext).GetDeviceMatCollection.Add(new IxtelinMatCalibration
					{
						MatName = Application.Current.TryFindResource("AddSurface").ToString(),
						MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/add.png",
						IsAddButton = true,
						LanguageKey = "AddSurface"
					});
					isUiCall = false;
					((CalibrationModel)base.DataContext).LiftOffRange = _sensorCalibration.LiftOff;
					isUiCall = true;
					// First cannot fail here because the default tile was added just above.
					IxtelinMatCalibration ixtelinMatCalibration = ((CalibrationModel)base.DataContext).GetDeviceMatCollection.ToList().Where((IxtelinMatCalibration p) => p.IsDefault).First();
					if (_sensorCalibration.State == 0u)
					{
						ixtelinMatCalibration.IsSelected = true;
					}
				});
				// Each stored surface becomes a tile. A SurfaceID of Surface_Custom marks the tile
				// with MatType "Custom".
				foreach (Surface item in _sensorCalibration.Surfaces)
				{
					IxtelinMatCalibration surface = new IxtelinMatCalibration();
					surface.MatName = item.Name;
					surface.MatID = item.Id;
					surface.MatNameID = item.SurfaceID.ToString();
					surface.IsCalibrated = item.IsCalibrated;
					surface.MatType = ((item.SurfaceID == SurfaceID.Surface_Custom) ? "Custom" : "");
					// Only when State is 1 does a surface get selected, by matching
					// ActiveSurfaceGuid.
					if (_sensorCalibration.State == 1u)
					{
						surface.IsSelected = _sensorCalibration.ActiveSurfaceGuid == item.Id;
					}
					if (surface.MatType == "Custom")
					{
						surface.MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/default-mat.png";
						// The date is parsed with the invariant culture. If parsing fails, the
						// current date is formatted as "dd MMM yyyy" in en-US, stored back on the
						// Surface as well as the tile, and parsed again.
						if (!string.IsNullOrEmpty(item.CalibrationDate))
						{
							try
							{
								surface.CalibrationDate = item.CalibrationDate;
								surface.CalibrationDateOrignal = Convert.ToDateTime(item.CalibrationDate, CultureInfo.InvariantCulture);
							}
							catch (Exception ex)
							{
								RzLogger.Error("error while converting calibration date to datetime" + ex);
								surface.CalibrationDate = (item.CalibrationDate = DateTime.Now.ToString("dd MMM yyyy", CultureInfo.CreateSpecificCulture("en-US")));
								surface.CalibrationDateOrignal = Convert.ToDateTime(item.CalibrationDate, CultureInfo.InvariantCulture);
							}
						}
					}
					else
					{
						// A non-custom tile's image file is named after its SurfaceID string.
						surface.MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/" + surface.MatNameID + ".png";
					}
					// Add followed by Move(Count-2, Count-1) keeps the add tile last. For example,
					// [default, add] plus X becomes [default, add, X], and moving index 1 to 2
					// gives [default, X, add].
					base.Dispatcher.Invoke(delegate
					{
						((CalibrationModel)base.DataContext).GetDeviceMatCollection.Add(surface);
						((CalibrationModel)base.DataContext).GetDeviceMatCollection.Move(((CalibrationModel)base.DataContext).GetDeviceMatCollection.Count - 2, ((CalibrationModel)base.DataContext).GetDeviceMatCollection.Count - 1);
					});
				}
				base.Dispatcher.Invoke(delegate
				{
					MatList.ItemsSource = ((CalibrationModel)base.DataContext).GetDeviceMatCollection;
					if (_sensorCalibration.State == 0u)
					{
						liftOffSlider.IsEnabled = false;
					}
					else
					{
						liftOffSlider.IsEnabled = true;
					}
					// For product 90 with no stored surfaces, the add tile is removed.
					if (((Device)objDevice).Product_ID == 90)
					{
						if (((CalibrationModel)base.DataContext).GetDeviceMatCollection.Where((IxtelinMatCalibration p) => !p.IsAddButton && !p.IsDefault).Count() == 0)
						{
							IxtelinMatCalibration ixtelinMatCalibration2 = ((CalibrationModel)base.DataContext).GetDeviceMatCollection.Where((IxtelinMatCalibration p) => p.IsAddButton).FirstOrDefault();
							if (ixtelinMatCalibration2 != null)
							{
								((CalibrationModel)base.DataContext).GetDeviceMatCollection.Remove(ixtelinMatCalibration2);
							}
						}
					}
					((CalibrationModel)base.DataContext).GetDeviceMatCollection.ToList().ForEach(delegate(IxtelinMatCalibration p)
					{
						// Every name, including the default and add tile names, is upper-cased and
						// then has its underscores removed. For example, "my_mat" becomes "MYMAT".
						p.MatName = p.MatName.ToUpper(CultureInfo.InvariantCulture);
					});
					((CalibrationModel)base.DataContext).GetDeviceMatCollection.ToList().ForEach(delegate(IxtelinMatCalibration p)
					{
						p.MatName = p.MatName.Replace("_", "");
					});
					foreach (IxtelinMatCalibration item2 in ((CalibrationModel)base.DataContext).GetDeviceMatCollection)
					{
						// The lookup matches the normalized name against the name attribute and
						// replaces MatName with the node's key attribute.
						XmlNode xmlNode = document.SelectNodes("//MOUSEMAT").Cast<XmlNode>().FirstOrDefault((XmlNode n) => n.Attributes?["name"]?.Value == item2.MatName);
						if (xmlNode != null)
						{
							item2.MatName = xmlNode.Attributes["key"].Value;
						}
					}
					// For the listed product IDs, or a device without custom calibration, the add
					// tile is removed once every IxtelinSurfaces entry is already shown. The count
					// check is that number plus 2, for the default tile and the add tile.
					if ((((Device)objDevice).Product_ID == 90 || ((Device)objDevice).Product_ID == 99 || ((Device)objDevice).Product_ID == 97 || ((Device)objDevice).Product_ID == 98 || ((Device)objDevice).Product_ID == 106 || !_deviceInstance.SupportsCustomCalibration) && ((CalibrationModel)base.DataContext).GetDeviceMatCollection.Count == _sensorCalibration.IxtelinSurfaces.Count + 2 && ((CalibrationModel)base.DataContext).GetDeviceMatCollection.Any((IxtelinMatCalibration p) => p.IsAddButton))
					{
						// First cannot fail because Any in the condition has already confirmed an
						// add tile exists.
						IxtelinMatCalibration item3 = ((CalibrationModel)base.DataContext).GetDeviceMatCollection.First((IxtelinMatCalibration p) => p.IsAddButton);
						((CalibrationModel)base.DataContext).GetDeviceMatCollection.Remove(item3);
					}
					// The collection handler is attached only after the list is built, so the Adds
					// above do not trigger backend reads.
					if (base.DataContext != null && base.DataContext.GetType() == typeof(CalibrationModel))
					{
						((CalibrationModel)base.DataContext).GetDeviceMatCollection.CollectionChanged -= GetDeviceMatCollection_CollectionChanged;
						((CalibrationModel)base.DataContext).GetDeviceMatCollection.CollectionChanged += GetDeviceMatCollection_CollectionChanged;
						if (((CalibrationModel)base.DataContext).GetDeviceMatCollection.Count <= 2)
						{
							stkLiftOffRange.Visibility = Visibility.Collapsed;
						}
						else
						{
							stkLiftOffRange.Visibility = Visibility.Visible;
						}
						// Selects the first tile marked IsSelected, or nothing if there is none.
						MatList.SelectedItem = ((CalibrationModel)base.DataContext).GetDeviceMatCollection.Where((IxtelinMatCalibration x) => x.IsSelected).FirstOrDefault();
					}
				});
			}
			catch (Exception ex2)
			{
				// The log uses the application's current device name, not objDevice.
				RzLogger.WriteLogs("Device Name: " + ((Device)ApplicationSetting.GetApplicationSettingInstance().CurrentDevice).Name + Environment.NewLine + "Exception: " + Environment.NewLine + ex2.ToString());
			}
		}

		private void SetLanguageDictionary()
		{
		}

		private void btnDismiss_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The setting is saved by UpdateSetting, so the dismissal persists across
				// sessions.
				ApplicationSetting.GetApplicationSettingInstance().CalibrationDismiss = "1";
				WelcomCalibration.Visibility = Visibility.Collapsed;
				UtilityFunctions.UpdateSetting();
			}
			catch (Exception ex)
			{
				RzLogger.WriteLogs("Device Name: CtlDashboard" + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
			}
		}

		private void SetPositionOnScreen(Window window)
		{
			// PointToScreen returns device pixels, and TransformFromDevice converts them to DIPs
			// to match the window sizes.
			Point point = Application.Current.MainWindow.PointToScreen(new Point(0.0, 0.0));
			Point point2 = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformFromDevice.Transform(point);
			// This centres the window over the main window. For example, a 1000x600 main window at
			// DIP origin (200,100) with a 400x300 popup gives Top = 300-150+100 = 250 and Left =
			// 500-200+200 = 500.
			window.Top = Application.Current.MainWindow.ActualHeight / 2.0 - window.Height / 2.0 + point2.Y;
			window.Left = Application.Current.MainWindow.ActualWidth / 2.0 - window.Width / 2.0 + point2.X;
		}

		private void OpenPopUpWindow(IxtelinMatCalibration recalibratemat)
		{
			try
			{
				Window mainWindow = Application.Current.MainWindow;
				// A null mat opens the add-surface flow, and a non-null mat opens recalibration of
				// that mat.
				if (recalibratemat == null)
				{
					objWindow = new MainWindow(objDevice);
				}
				else
				{
					objWindow = new MainWindow(recalibratemat, objDevice);
				}
				objWindow.Owner = mainWindow;
				objWindow.GetSetLiffOffStackPanel = stkLiftOffRange;
				// The device is reloaded from ApplicationSetting's current device before the popup
				// shares this control's newly built model as its DataContext.
				SetAndLoadDevice(ApplicationSetting._instance.CurrentDevice);
				objWindow.DataContext = base.DataContext;
				SetPositionOnScreen(objWindow);
				// Show is non-modal and returns immediately, so callers continue while the popup
				// is still open.
				objWindow.Show();
			}
			catch (Exception ex)
			{
				RzLogger.WriteLogs("Device Name: " + Environment.NewLine + "Stack Trace: " + Environment.NewLine + ex.ToString());
			}
		}

		private void GridTile_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if ((IxtelinMatCalibration)MatList.SelectedItem == null)
			{
				return;
			}
			if (((IxtelinMatCalibration)MatList.SelectedItem).IsAddButton)
			{
				// The code after this call runs right after the popup opens, against the model
				// that OpenPopUpWindow rebuilt.
				OpenPopUpWindow(null);
				// If this device is no longer plugged in, selection is left as it is.
				if (((ApplicationSetting)ApplicationSetting._instance).PlugedDevices.FirstOrDefault((Device x) => x.Equals(UtilityFunctions.ConvertDevice(objDevice))) == null)
				{
					return;
				}
				MatList.SelectedItem = MatList.Items.Cast<IxtelinMatCalibration>().FirstOrDefault((IxtelinMatCalibration x) => x.IsSelected);
				if (MatList.SelectedItem == null)
				{
					// The fallback picks the second-to-last item, which is the last surface when
					// the add tile sits at the end.
					MatList.SelectedItem = MatList.Items[MatList.Items.Count - 2];
				}
				// In this branch State and ActiveSurfaceGuid are changed only on the local copy.
				// No Set call is made here.
				if (((IxtelinMatCalibration)MatList.SelectedItem).IsDefault)
				{
					_sensorCalibration.State = 0u;
					liftOffSlider.IsEnabled = false;
				}
				else
				{
					_sensorCalibration.State = 1u;
					_sensorCalibration.ActiveSurfaceGuid = ((IxtelinMatCalibration)MatList.SelectedItem).MatID;
					liftOffSlider.IsEnabled = true;
				}
			}
			else
			{
				// The ViewToggle toggle inside the clicked grid is flipped after every tile's
				// IsSelected is cleared, so at most one tile ends up selected.
				ToggleButton toggleButton = UtilityFunctions.FindElementByName<Viewbox>(sender as Grid, "ViewToggle").Child as ToggleButton;
				if (!((IxtelinMatCalibration)toggleButton.DataContext).IsAddButton)
				{
					foreach (IxtelinMatCalibration getDeviceMat in ((CalibrationModel)base.DataContext).GetDeviceMatCollection)
					{
						getDeviceMat.IsSelected = false;
					}
					if (toggleButton != null)
					{
						toggleButton.IsChecked = toggleButton.IsChecked != true;
					}
				}
				if (((IxtelinMatCalibration)MatList.SelectedItem).IsDefault)
				{
					_sensorCalibration.State = 0u;
					liftOffSlider.IsEnabled = false;
				}
				else
				{
					_sensorCalibration.State = 1u;
					_sensorCalibration.ActiveSurfaceGuid = ((IxtelinMatCalibration)MatList.SelectedItem).MatID;
					liftOffSlider.IsEnabled = true;
				}
				// Sends the new state, and for a surface its GUID, to the backend.
				_sensorCalibrationClient.Set(_sensorCalibration);
			}
		}

		private void btnMatActions_Click(object sender, RoutedEventArgs e)
		{
			// Looks for the actions popup among the children of the clicked button's parent grid.
			Popup popup = UtilityFunctions.FindElementByName<Popup>(((Button)sender).Parent as Grid, "rzMatActionsPop");
			if (popup != null)
			{
				popup.IsOpen = true;
			}
		}

		private void btnRemoveMat_Click(object sender, RoutedEventArgs e)
		{
			Button button = sender as Button;
			IxtelinMatCalibration ixtelinMatCalibration = (IxtelinMatCalibration)button.DataContext;
			// Calibration is re-read so that the surface lookup uses the backend's current list.
			_sensorCalibration = _sensorCalibrationClient.GetByDeviceHandleSync(((Device)objDevice).Handle);
			int index = _sensorCalibration.Surfaces.FindIndex((Surface p) => p.Id == ixtelinMatCalibration.MatID);
			Surface surface = index >= 0 ? _sensorCalibration.Surfaces[index] : null;
			// The tile is removed only if the backend reports a successful delete.
			if (surface != null && _sensorCalibrationClient.Delete(((Device)objDevice).Handle, surface.Id))
			{
				((CalibrationModel)base.DataContext).GetDeviceMatCollection.Remove(ixtelinMatCalibration);
			}
			if (((CalibrationModel)base.DataContext).GetDeviceMatCollection.Count == 2)
			{
				stkLiftOffRange.Visibility = Visibility.Collapsed;
			}
			else
			{
				stkLiftOffRange.Visibility = Visibility.Visible;
			}
			// If the removed tile was selected, the default tile is selected and State is set to 0
			// on the local copy.
			if (ixtelinMatCalibration.IsSelected)
			{
				foreach (IxtelinMatCalibration getDeviceMat in ((CalibrationModel)base.DataContext).GetDeviceMatCollection)
				{
					if (getDeviceMat.IsDefault)
					{
						getDeviceMat.IsSelected = true;
						_sensorCalibration.State = 0u;
						liftOffSlider.IsEnabled = false;
						break;
					}
				}
			}
			if (((Device)objDevice).Product_ID == 90 && ((CalibrationModel)base.DataContext).GetDeviceMatCollection.Where((IxtelinMatCalibration p) => !p.IsAddButton && p.MatType != MatType.Custom.ToString() && !p.IsDefault).Count() == 0)
			{
				IxtelinMatCalibration ixtelinMatCalibration2 = ((CalibrationModel)base.DataContext).GetDeviceMatCollection.Where((IxtelinMatCalibration p) => p.IsAddButton).FirstOrDefault();
				if (ixtelinMatCalibration2 != null)
				{
					((CalibrationModel)base.DataContext).GetDeviceMatCollection.Remove(ixtelinMatCalibration2);
				}
			}
			// If no add tile is left, a new one is appended at the end of the list.
			if (!((CalibrationModel)base.DataContext).GetDeviceMatCollection.Any((IxtelinMatCalibration p) => p.IsAddButton))
			{
				((CalibrationModel)base.DataContext).GetDeviceMatCollection.Add(new IxtelinMatCalibration
				{
					MatName = Application.Current.TryFindResource("AddSurface").ToString(),
					MatImage = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/IxtelinMats/add.png",
					IsAddButton = true,
					LanguageKey = "AddSurface"
				});
			}
		}

		private void btnRecalibrateMat_Click(object sender, RoutedEventArgs e)
		{
			// Walks up from the button through StackPanel and Border to the Popup, and closes the
			// action menu before the window opens.
			Popup popup = ((Border)((StackPanel)((Button)sender).Parent).Parent).Parent as Popup;
			if (popup != null)
			{
				popup.IsOpen = false;
			}
			OpenPopUpWindow((IxtelinMatCalibration)((Button)sender).DataContext);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
		}

		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Writes only when the change is not part of a drag, did not come from code, and both
			// model and calibration exist.
			if (!isDragging && isUiCall && base.DataContext != null && _sensorCalibration != null)
			{
				// The cast truncates, so 2.7 becomes 2. DragCompleted rounds instead, so 2.5
				// becomes 3.
				_sensorCalibration.LiftOff = (uint)((Slider)sender).Value;
				_sensorCalibrationClient.Set(_sensorCalibration);
			}
		}

		private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
		}

		private void liftOffSlider_DragCompleted(object sender, RoutedEventArgs e)
		{
			// Rounds away from zero, writes once, and then clears isDragging.
			_sensorCalibration.LiftOff = (uint)Math.Round(((Slider)sender).Value, 0, MidpointRounding.AwayFromZero);
			_sensorCalibrationClient.Set(_sensorCalibration);
			isDragging = false;
		}

		private void helpBtn_MouseEnter(object sender, MouseEventArgs e)
		{
			// The tooltip is placed to the right of the help button on hover, and the same is done
			// on click below.
			HelpBtnTooltip.IsOpen = true;
			HelpBtnTooltip.PlacementTarget = helpBtn;
			HelpBtnTooltip.Placement = PlacementMode.Right;
		}

		private void helpBtn_MouseLeave(object sender, MouseEventArgs e)
		{
			HelpBtnTooltip.IsOpen = false;
		}

		private void helpBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			HelpBtnTooltip.IsOpen = true;
			HelpBtnTooltip.PlacementTarget = helpBtn;
			HelpBtnTooltip.Placement = PlacementMode.Right;
		}

		private void liftOffSlider_DragStarted(object sender, RoutedEventArgs e)
		{
			isDragging = true;
		}
	}
}
