/*
 * Drives a WPF map of a mouse's top-view buttons: nine named Borders, each holding a label
 * TextBlock, show and select the assignment of the matching button in the "TOP VIEW" group of the
 * profile that the view model in DataContext holds. AssignmentBinding rewrites labels, tooltips,
 * enabled state and highlight from that model, and mouse handlers then hover, select and publish
 * the clicked key as the device model's ButtonActionName. Styling shares one rule: a Border whose
 * background is the "solidTileBackground" brush is the selected one, and selectedCircle names the
 * callout circle kept lit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Linq;
using Contract.MappingsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.Advanced.ViewModel;
using Ixtelin.Synapse3.Configurator.Plugins;
using ButtonModel = Ixtelin.Synapse3.Model.ButtonModel;
using Mappings = Contract.MappingsLib.Mappings;



namespace Ixtelin.Synapse3.DeathAdderElite
{
    /// <summary>
    /// Interaction logic for DeathAdderEliteTopViewControl.xaml
    /// </summary>
    public partial class DeathAdderEliteTopViewControl : System.Windows.Controls.UserControl, ICustomizeView
    {
        public delegate bool CheckDirtyChangesEvent();
        /// <summary>
        /// Raised by the click handler to ask the host whether unsaved changes exist; only a
        /// handler answering false lets a click apply selection styling outside macro mode. With no
        /// subscriber the null-conditional call yields null, which is not equal to false, so no
        /// styling comes from that branch.
        /// </summary>
        public event CheckDirtyChangesEvent CheckDirtyChanges;
        BrushConverter converter;
        /// <summary>
        /// Name of the callout circle that UpdateSelectionStyle last lit; UpdateCircleColors keeps
        /// this circle lit while clearing the others, and AssignmentBinding sets it to null for
        /// each unmapped button it resets.
        /// </summary>
        string selectedCircle;
        /// <summary>
        /// True while the control is used for macro assignment; SetIsFromMacro sets it together
        /// with the device model's own flag, and the click handler then treats buttons already
        /// holding MacroName differently and always applies selection styling.
        /// </summary>
        public bool IsFromMacro = false;
        /// <summary>
        /// Macro name compared exactly with a button's AssignmentValue in macro mode; a mapped
        /// button whose value differs is only reported, while any other button first becomes the
        /// single focused button.
        /// </summary>
        public string MacroName = string.Empty;
        /// <summary>
        /// Created anew inside GetKeyMappings each time a macro mapping is read, to look up macro
        /// names by their ids.
        /// </summary>
        MacroClient objMacroClient;
        /// <summary>
        /// Mapping set that GetKeyMappings enumerates; its MappingList is read directly there, so
        /// it must hold a value before that method runs.
        /// </summary>
        Mappings objKeyMappingList;
        MappingClient objMappingClient;
        #region Constructors

        /// <summary>
        /// Starts outside macro mode with an empty macro name; the Loaded handler it attaches has
        /// an empty body.
        /// </summary>
        public DeathAdderEliteTopViewControl()
        {

            // Must run first: it creates the named Borders, TextBlocks and line shapes that every
            // later method reads and writes.
            InitializeComponent();
            converter = new BrushConverter();
            this.Loaded += new RoutedEventHandler(DivaTopViewControl_Loaded);
            IsFromMacro = false;
            MacroName = string.Empty;
        }
        /// <summary>
        /// Locks the only button that still holds the left-click assignment. It scans every button
        /// group of the selected profile for an AssignmentValue equal to the "LeftClick" resource
        /// text; exactly one match disables that button's model and Border, while zero or several
        /// matches re-enable all nine Borders. Example: if only RightClick shows left click,
        /// RightClickBorder is disabled; once MouseButton4 also shows it, the count is two and
        /// every Border is enabled again.
        /// </summary>
        public void SetDisabledState()
        {
            // Keys are gathered from all groups, not only the top view, so a left-click holder
            // elsewhere also counts toward the total.
            List<string> buttonKeys = new List<string>();
            // Without a data context nothing is collected, the count stays zero and the method
            // falls through to re-enabling every Border.
            if (DataContext != null)
            {
                // The cast throws InvalidCastException if DataContext holds any other type; every
                // DataContext-based method in this control shares that rule.
                foreach (var currentbtnGroupInfo in ((DeathAdderEliteVM)DataContext).GetDeathAdderElite.SelectedProfile.GetSetButtonGroup)
                {
                    foreach (var btnModel in currentbtnGroupInfo.ButtonList)
                    {
                        // Both sides are trimmed and compared ignoring case under the current
                        // culture, so surrounding spaces and letter case do not prevent a match;
                        // the resource result goes through ToString, so the "LeftClick" resource
                        // must exist.
                        if (btnModel.AssignmentValue.Trim().Equals(Application.Current.TryFindResource("LeftClick").ToString().Trim(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            buttonKeys.Add(btnModel.ButtonKey);
                        }
                    }
                }
            }
            // The lock applies only when the count is exactly one. A count of zero or of two and
            // more takes the else branch, which enables all nine Borders unconditionally,
            // including any that DisableHyperShiftButton disabled earlier.
            if (buttonKeys.Count == 1)
            {
                // With exactly one match, the first group containing any left-click button is the
                // group that holds that button, so the nested lookup by ButtonKey returns the same
                // model found by the scan; the null check guards the chained lookup.
                var btnModel = ((DeathAdderEliteVM)DataContext).GetDeathAdderElite.SelectedProfile.GetSetButtonGroup.Where(p => p.ButtonList.Any(q => q.AssignmentValue.Trim().Equals(Application.Current.TryFindResource("LeftClick").ToString().Trim(), StringComparison.CurrentCultureIgnoreCase))).FirstOrDefault().ButtonList.Where(p => p.ButtonKey == buttonKeys[0]).FirstOrDefault();
                if (btnModel != null)
                {
                    btnModel.IsDisabled = true;
                }
                // Maps the ButtonKey to its Border. removeStyles runs before disabling so a hover
                // background is dropped, though a selected tile background stays. A key outside
                // these nine cases matches nothing and no Border changes.
                switch (buttonKeys[0])
                {

                    case "LeftClick":
                        removeStyles(LeftClickBorder);
                        LeftClickBorder.IsEnabled = false;
                        break;
                    case "ScrollClick":
                        removeStyles(ScrollClickBorder);
                        ScrollClickBorder.IsEnabled = false;
                        break;
                    case "SensitivityStageUp":
                        removeStyles(SensitivityStageUpBorder);
                        SensitivityStageUpBorder.IsEnabled = false;
                        break;
                    case "MouseButton5":
                        removeStyles(MouseButton5Border);
                        MouseButton5Border.IsEnabled = false;
                        break;
                    case "MouseButton4":
                        removeStyles(MouseButton4Border);
                        MouseButton4Border.IsEnabled = false;
                        break;
                    case "SensitivityStageDown":
                        removeStyles(SensitivityStageDownBorder);
                        SensitivityStageDownBorder.IsEnabled = false;
                        break;
                    case "RightClick":
                        removeStyles(RightClickBorder);
                        RightClickBorder.IsEnabled = false;
                        break;
                    case "ScrollUp":
                        removeStyles(ScrollUpBorder);
                        ScrollUpBorder.IsEnabled = false;
                        break;
                    case "ScrollDown":
                        removeStyles(ScrollDownBorder);
                        ScrollDownBorder.IsEnabled = false;
                        break;

                }


            }
            else
            {

                #region Reset Enabled State
                // Reset Enabled State
                LeftClickBorder.IsEnabled = true;
                ScrollClickBorder.IsEnabled = true;
                SensitivityStageUpBorder.IsEnabled = true;
                MouseButton5Border.IsEnabled = true;
                MouseButton4Border.IsEnabled = true;
                SensitivityStageDownBorder.IsEnabled = true;
                RightClickBorder.IsEnabled = true;
                ScrollUpBorder.IsEnabled = true;
                ScrollDownBorder.IsEnabled = true;
                #endregion
            }
        }
        #endregion

        #region Private Functions

        private void DivaTopViewControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Redraws every top-view Border from the "TOP VIEW" group of the selected profile.
        /// Tooltips are cleared first; each mapped button then gets its stored label, a colour and,
        /// for an inter-device assignment, a device tooltip, while each unmapped button falls back
        /// to the default label and enabled state. The focused model is captured before the loop
        /// and styled after it, because the loop's own styling calls leave a temporary selection
        /// behind. Does nothing while DataContext is null.
        /// </summary>
        public void AssignmentBinding()
        {
            if (DataContext != null)
            {
                // The group named exactly "TOP VIEW" must exist: FirstOrDefault returns null
                // otherwise, and the loop below reads its ButtonList directly.
                var currentScrollModels = ((DeathAdderEliteVM)DataContext).GetDeathAdderElite.SelectedProfile.GetSetButtonGroup.Where(a => a.GroupName.Equals("TOP VIEW")).FirstOrDefault();
                // Only the first button with IsFocused true is kept, so at most one Border ends up
                // selected after the loop.
                var focusedButtonModel = currentScrollModels.ButtonList.Where(obj => obj.IsFocused == true).FirstOrDefault();
                var currentMouseData = ((DeathAdderEliteVM)DataContext).GetDeathAdderElite;
                // Need to reset the stored value of tootip if setting back to default
                ResetTooltips();
                // Every button in the group is visited, including any whose key matches none of
                // the nine cases; such a key changes no label, and SetEnableState ignores it too.
                foreach (var button in currentScrollModels.ButtonList)
                {

                    // IsMapped decides the path: mapped buttons show their stored assignment, and
                    // unmapped ones are reset to the default label for their position.
                    if (button.IsMapped == true)
                    {
                        // The tooltip is written only for an InterdeviceModel; any other
                        // assignment keeps the empty string from ResetTooltips, which
                        // ScrollClickBorder_ToolTipOpening then suppresses. Each case repeats the
                        // same three steps for its own Border and TextBlock.
                        switch (button.ButtonKey)
                        {

                            case "LeftClick":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        
                                        // SelectedDevice is read directly, so an InterdeviceModel
                                        // must carry a selected device; the disconnected flag is
                                        // passed along so the tooltip can reflect it.
                                        LeftClickBorder.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                // The label is AssignmentValue exactly as stored, with no
                                // title-casing, unlike the default labels written by
                                // updateStyleOnProfileChange.
                                LeftClicktxt.Text = button.AssignmentValue;
                                // The colour depends on dual mode, the label text and whether the
                                // inter-device target is disconnected, all passed on to
                                // UtilityFunctions.
                                LeftClicktxt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                            case "ScrollClick":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        ScrollClickBorder.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                ScrollClicktxt.Text = button.AssignmentValue;
                                ScrollClicktxt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                            case "SensitivityStageUp":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        SensitivityStageUpBorder.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                SensitivityStageUptxt.Text = button.AssignmentValue;
                                SensitivityStageUptxt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                            case "MouseButton5":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        MouseButton5Border.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                MouseButton5txt.Text = button.AssignmentValue;
                                MouseButton5txt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                            case "MouseButton4":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        MouseButton4Border.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                MouseButton4txt.Text = button.AssignmentValue;
                                MouseButton4txt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);

                                break;
                            case "SensitivityStageDown":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        SensitivityStageDownBorder.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                SensitivityStageDowntxt.Text = button.AssignmentValue;
                                SensitivityStageDowntxt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                            case "RightClick":

                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        RightClickBorder.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                RightClicktxt.Text = button.AssignmentValue;
                                RightClicktxt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                            case "ScrollUp":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        ScrollUpBorder.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                ScrollUptxt.Text = button.AssignmentValue;
                                ScrollUptxt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                            case "ScrollDown":
                                if (button.ButtonAssignmentModel != null)
                                {
                                    if (button.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        ScrollDownBorder.ToolTip = UtilityFunctions.GetInterDeviceTooltip(((InterdeviceModel)button.ButtonAssignmentModel).SelectedDevice.Device, button.IsInterDeviceNotConnected);
                                    }
                                }
                                ScrollDowntxt.Text = button.AssignmentValue;
                                ScrollDowntxt.Foreground = UtilityFunctions.SetMouseButtonAssignmentColor(currentMouseData.SelectedProfile.IsDualMode, button.AssignmentValue, button.IsInterDeviceNotConnected);
                                break;
                        }

                        // Runs for each mapped button after its label is set: in dual mode a
                        // button labelled with the hypershift assignment is disabled, and any
                        // other button is re-enabled through SetEnableState.
                        DisableHyperShiftButton(button, button.ButtonKey);
                    }
                    else
                    {
                        // Restores the default label and colour and, as a side effect, gives this
                        // Border the selected tile background while stripping it from all others;
                        // the step after the loop overwrites that selection.
                        updateStyleOnProfileChange(button);
                        // Passing null clears every callout line and circle stroke without
                        // lighting any, so an earlier selection highlight is gone until the
                        // focused button is restyled below.
                        UpdateSelectionStyle(null);

                        // Re-enables this Border; outside dual mode SetEnableState then reruns
                        // SetDisabledState, so a sole left-click holder is locked again.
                        SetEnableState(button.ButtonKey);
                        // Forgets the kept circle, since UpdateSelectionStyle(null) has just
                        // cleared it and hover handling should no longer preserve it.
                        selectedCircle = null;
                    }
                }
             
                // Must follow the loop: the loop's removeStyles, updateSelectedStyle and
                // UpdateSelectionStyle(null) calls leave some Border selected and no callout lit.
                // Here the focused button's Border is re-selected and its callout lit; with no
                // focused button every Border background is cleared instead.
                if (focusedButtonModel != null)
                {
                    switch (focusedButtonModel.ButtonKey)
                    {

                        // Order within each case: removeStyles drops hover styling unless the
                        // Border is selected, UpdateHoverStyle applies hover styling only if it is
                        // not the selected tile, updateSelectedStyle makes it the selected tile
                        // and clears the others, and UpdateSelectionStyle lights its callout by
                        // Border name.
                        case "LeftClick":
                            removeStyles(LeftClickBorder);
                            UpdateHoverStyle(LeftClickBorder);
                            updateSelectedStyle(LeftClickBorder);
                            UpdateSelectionStyle(LeftClickBorder.Name);
                            break;
                        case "ScrollClick":
                            removeStyles(ScrollClickBorder);
                            UpdateHoverStyle(ScrollClickBorder);
                            updateSelectedStyle(ScrollClickBorder);
                            UpdateSelectionStyle(ScrollClickBorder.Name);
                            break;
                        case "SensitivityStageUp":
                            removeStyles(SensitivityStageUpBorder);
                            UpdateHoverStyle(SensitivityStageUpBorder);
                            updateSelectedStyle(SensitivityStageUpBorder);
                            UpdateSelectionStyle(SensitivityStageUpBorder.Name);
                            break;
                        case "MouseButton5":
                            removeStyles(MouseButton5Border);
                            UpdateHoverStyle(MouseButton5Border);
                            updateSelectedStyle(MouseButton5Border);
                            UpdateSelectionStyle(MouseButton5Border.Name);
                            break;
                        case "MouseButton4":
                            removeStyles(MouseButton4Border);
                            UpdateHoverStyle(MouseButton4Border);
                            updateSelectedStyle(MouseButton4Border);
                            UpdateSelectionStyle(MouseButton4Border.Name);
                            break;
                        case "SensitivityStageDown":
                            removeStyles(SensitivityStageDownBorder);
                            UpdateHoverStyle(SensitivityStageDownBorder);
                            updateSelectedStyle(SensitivityStageDownBorder);
                            UpdateSelectionStyle(SensitivityStageDownBorder.Name);
                            break;
                        case "RightClick":
                            removeStyles(RightClickBorder);
                            UpdateHoverStyle(RightClickBorder);
                            updateSelectedStyle(RightClickBorder);
                            UpdateSelectionStyle(RightClickBorder.Name);
                            break;
                        case "ScrollUp":
                            removeStyles(ScrollUpBorder);
                            UpdateHoverStyle(ScrollUpBorder);
                            updateSelectedStyle(ScrollUpBorder);
                            UpdateSelectionStyle(ScrollUpBorder.Name);
                            break;
                        case "ScrollDown":
                            removeStyles(ScrollDownBorder);
                            UpdateHoverStyle(ScrollDownBorder);
                            updateSelectedStyle(ScrollDownBorder);
                            UpdateSelectionStyle(ScrollDownBorder.Name);
                            break;
                    }
                }
                else
                {
                    // No focused button means nothing is selected, so all nine Borders lose
                    // background and effect, including the tile background the loop left behind.
                    updateStylesOnLoad();
                }
            }
        }

        /// <summary>
        /// Sets all nine tooltips to the empty string rather than null, so tooltips from a previous
        /// profile's inter-device assignments do not survive a rebind; the tooltip-opening handler
        /// treats an empty tooltip as nothing to show.
        /// </summary>
        private void ResetTooltips()
        {
            LeftClickBorder.ToolTip = string.Empty;
            ScrollClickBorder.ToolTip = string.Empty;
            SensitivityStageUpBorder.ToolTip = string.Empty;
            MouseButton5Border.ToolTip = string.Empty;
            MouseButton4Border.ToolTip = string.Empty;
            SensitivityStageDownBorder.ToolTip = string.Empty;
            RightClickBorder.ToolTip = string.Empty;
            ScrollUpBorder.ToolTip = string.Empty;
            ScrollDownBorder.ToolTip = string.Empty;
        }

        /// <summary>
        /// Locks a Border whose button holds the hypershift assignment while the profile is in dual
        /// mode; both sides of the label comparison are upper-cased, so letter case does not
        /// matter. In every other situation, including dual mode off, the button is re-enabled
        /// through SetEnableState, which also reapplies the single-left-click lock outside dual
        /// mode. btnKey picks the Border, and the model supplies only the label.
        /// </summary>
        private void DisableHyperShiftButton(Ixtelin.Synapse3.Model.ButtonModel objButtonModel, string btnKey)
        {

            if (((DeathAdderEliteVM)DataContext).SelectedProfile.IsDualMode == true)
            {
                if (objButtonModel.AssignmentValue.ToUpper() == UtilityFunctions.GetStringValue(HyperShiftAssignmentType.IXTELIN_HYPERSHIFT).ToUpper())
                {
                    // Same key-to-Border mapping as SetDisabledState; an unknown key leaves every
                    // Border unchanged.
                    switch (btnKey)
                    {

                        case "LeftClick":
                            removeStyles(LeftClickBorder);
                            LeftClickBorder.IsEnabled = false;
                            break;
                        case "ScrollClick":
                            removeStyles(ScrollClickBorder);
                            ScrollClickBorder.IsEnabled = false;
                            break;
                        case "SensitivityStageUp":
                            removeStyles(SensitivityStageUpBorder);
                            SensitivityStageUpBorder.IsEnabled = false;
                            break;
                        case "MouseButton5":
                            removeStyles(MouseButton5Border);
                            MouseButton5Border.IsEnabled = false;
                            break;
                        case "MouseButton4":
                            removeStyles(MouseButton4Border);
                            MouseButton4Border.IsEnabled = false;
                            break;
                        case "SensitivityStageDown":
                            removeStyles(SensitivityStageDownBorder);
                            SensitivityStageDownBorder.IsEnabled = false;
                            break;
                        case "RightClick":
                            removeStyles(RightClickBorder);
                            RightClickBorder.IsEnabled = false;
                            break;
                        case "ScrollUp":
                            removeStyles(ScrollUpBorder);
                            ScrollUpBorder.IsEnabled = false;
                            break;
                        case "ScrollDown":
                            removeStyles(ScrollDownBorder);
                            ScrollDownBorder.IsEnabled = false;
                            break;
                    }
                }
                else
                {
                    SetEnableState(btnKey);
                }
            }
            else
            {
                SetEnableState(btnKey);
            }
        }

        /// <summary>
        /// Enables the Border for one key and then, outside dual mode, calls SetDisabledState to
        /// recount left-click holders across all groups. That call may disable the Border just
        /// enabled, or re-enable all nine; in dual mode only the one Border changes.
        /// AssignmentBinding calls this once per button, so the recount is repeated for each of
        /// them.
        /// </summary>
        private void SetEnableState(string key)
        {
            switch (key)
            {

                case "LeftClick":
                    LeftClickBorder.IsEnabled = true;
                    break;
                case "ScrollClick":
                    ScrollClickBorder.IsEnabled = true;
                    break;
                case "SensitivityStageUp":
                    SensitivityStageUpBorder.IsEnabled = true;
                    break;
                case "MouseButton5":
                    MouseButton5Border.IsEnabled = true;
                    break;
                case "MouseButton4":
                    MouseButton4Border.IsEnabled = true;
                    break;
                case "SensitivityStageDown":
                    SensitivityStageDownBorder.IsEnabled = true;
                    break;
                case "RightClick":
                    RightClickBorder.IsEnabled = true;
                    break;
                case "ScrollUp":
                    ScrollUpBorder.IsEnabled = true;
                    break;
                case "ScrollDown":
                    ScrollDownBorder.IsEnabled = true;
                    break;
            }

            #region Reset Enabled State
            // Reset Enabled State
            if (((DeathAdderEliteVM)DataContext).SelectedProfile.IsDualMode != true)
            {
                SetDisabledState();
            }
            #endregion
        }

        /// <summary>
        /// Writes the default label for an unmapped button's position, sets the standard text brush
        /// and gives the Border selected styling. When the device model is not right-handed, the
        /// two click positions swap labels, so LeftClicktxt shows the "Right_Click" text and
        /// RightClicktxt shows "Left_Click"; all other positions get the same label in both
        /// branches. Click and scroll labels are lower-cased and then title-cased with the current
        /// culture, so "LEFT CLICK" becomes "Left Click", while sensitivity and mouse-button labels
        /// are shown as stored.
        /// </summary>
        private void updateStyleOnProfileChange(ButtonModel objFocusedButton)
        {
            // Handedness is read from the device model in DataContext; only the LeftClick and
            // RightClick positions depend on it.
            if (!((DeathAdderEliteVM)DataContext).GetDeathAdderElite.IsRightHanded)
            {
                switch (objFocusedButton.ButtonKey)
                {
                    case "LeftClick":
                        // TryFindResource returns an object; the cast needs a string or null, and
                        // ToLower on a null result throws, so each resource key used here must
                        // exist.
                        LeftClicktxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Right_Click")).ToLower());

                        LeftClicktxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(LeftClickBorder);
                        UpdateHoverStyle(LeftClickBorder);
                        updateSelectedStyle(LeftClickBorder);

                        break;
                    case "ScrollClick":

                        ScrollClicktxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Scroll_Click")).ToLower());
                        ScrollClicktxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(ScrollClickBorder);
                        UpdateHoverStyle(ScrollClickBorder);
                        updateSelectedStyle(ScrollClickBorder);
                        break;
                    case "SensitivityStageUp":

                        // No title-casing here: the sensitivity and mouse-button resource text is
                        // shown exactly as stored.
                        SensitivityStageUptxt.Text = (string)Application.Current.TryFindResource("Sensitivity_Stage_Up");
                        SensitivityStageUptxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(SensitivityStageUpBorder);
                        UpdateHoverStyle(SensitivityStageUpBorder);
                        updateSelectedStyle(SensitivityStageUpBorder);
                        break;
                    case "MouseButton5":

                        MouseButton5txt.Text = (string)Application.Current.TryFindResource("Mouse_Button_5");
                        MouseButton5txt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(MouseButton5Border);
                        UpdateHoverStyle(MouseButton5Border);
                        updateSelectedStyle(MouseButton5Border);
                        break;
                    case "MouseButton4":

                        MouseButton4txt.Text = (string)Application.Current.TryFindResource("Mouse_Button_4");
                        MouseButton4txt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(MouseButton4Border);
                        UpdateHoverStyle(MouseButton4Border);
                        updateSelectedStyle(MouseButton4Border);
                        break;
                    case "SensitivityStageDown":

                        SensitivityStageDowntxt.Text = (string)Application.Current.TryFindResource("Sensitivity_Stage_Down");
                        SensitivityStageDowntxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(SensitivityStageDownBorder);
                        UpdateHoverStyle(SensitivityStageDownBorder);
                        updateSelectedStyle(SensitivityStageDownBorder);
                        break;
                    case "RightClick":

                        // In this branch the right-click position shows the left-click label,
                        // mirroring the swap applied to LeftClicktxt above.
                        RightClicktxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Left_Click")).ToLower());
                        RightClicktxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(RightClickBorder);
                        UpdateHoverStyle(RightClickBorder);
                        updateSelectedStyle(RightClickBorder);
                        break;
                    case "ScrollUp":

                        ScrollUptxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Scroll_Up")).ToLower());
                        ScrollUptxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(ScrollUpBorder);
                        UpdateHoverStyle(ScrollUpBorder);
                        updateSelectedStyle(ScrollUpBorder);
                        break;
                    case "ScrollDown":

                        ScrollDowntxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Scroll_Down")).ToLower());
                        ScrollDowntxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(ScrollDownBorder);
                        UpdateHoverStyle(ScrollDownBorder);
                        updateSelectedStyle(ScrollDownBorder);
                        break;
                }
            }
            else
            {
                // Right-handed branch: each position keeps the label that matches its own name.
                switch (objFocusedButton.ButtonKey)
                {
                    case "LeftClick":
                        LeftClicktxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Left_Click")).ToLower());
                        LeftClicktxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(LeftClickBorder);
                        UpdateHoverStyle(LeftClickBorder);
                        updateSelectedStyle(LeftClickBorder);
                        break;
                    case "ScrollClick":

                        ScrollClicktxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Scroll_Click")).ToLower());
                        ScrollClicktxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(ScrollClickBorder);
                        UpdateHoverStyle(ScrollClickBorder);
                        updateSelectedStyle(ScrollClickBorder);
                        break;
                    case "SensitivityStageUp":

                        SensitivityStageUptxt.Text = (string)Application.Current.TryFindResource("Sensitivity_Stage_Up");
                        SensitivityStageUptxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(SensitivityStageUpBorder);
                        UpdateHoverStyle(SensitivityStageUpBorder);
                        updateSelectedStyle(SensitivityStageUpBorder);
                        break;
                    case "MouseButton5":

                        MouseButton5txt.Text = (string)Application.Current.TryFindResource("Mouse_Button_5");
                        MouseButton5txt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(MouseButton5Border);
                        UpdateHoverStyle(MouseButton5Border);
                        updateSelectedStyle(MouseButton5Border);
                        break;
                    case "MouseButton4":

                        MouseButton4txt.Text = (string)Application.Current.TryFindResource("Mouse_Button_4");
                        MouseButton4txt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(MouseButton4Border);
                        UpdateHoverStyle(MouseButton4Border);
                        updateSelectedStyle(MouseButton4Border);
                        break;
                    case "SensitivityStageDown":

                        SensitivityStageDowntxt.Text = (string)Application.Current.TryFindResource("Sensitivity_Stage_Down");
                        SensitivityStageDowntxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(SensitivityStageDownBorder);
                        UpdateHoverStyle(SensitivityStageDownBorder);
                        updateSelectedStyle(SensitivityStageDownBorder);
                        break;
                    case "RightClick":

                        RightClicktxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Right_Click")).ToLower());
                        RightClicktxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(RightClickBorder);
                        UpdateHoverStyle(RightClickBorder);
                        updateSelectedStyle(RightClickBorder);
                        break;
                    case "ScrollUp":

                        ScrollUptxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Scroll_Up")).ToLower());
                        ScrollUptxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(ScrollUpBorder);
                        UpdateHoverStyle(ScrollUpBorder);
                        updateSelectedStyle(ScrollUpBorder);
                        break;
                    case "ScrollDown":

                        ScrollDowntxt.Text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(((string)Application.Current.TryFindResource("Scroll_Down")).ToLower());
                        ScrollDowntxt.Foreground = Application.Current.TryFindResource("solidStandardText") as Brush;
                        removeStyles(ScrollDownBorder);
                        UpdateHoverStyle(ScrollDownBorder);
                        updateSelectedStyle(ScrollDownBorder);
                        break;
                }
            }
        }

        private void BtnAssignment1txt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Lights the callout drawn from the chosen Border. All nine callouts first have Stroke
        /// cleared, and each main line also has Opacity cleared; then the set named by text gets
        /// the highlight brush and opacity 1, and selectedCircle records its circle. A null or
        /// unmatched text leaves every callout cleared and selectedCircle unchanged.
        /// </summary>
        private void UpdateSelectionStyle(string text)
        {
            bool isDual = false;
            // ClearValue removes the locally set value, so each shape falls back to the stroke
            // from its markup or style rather than to a fixed colour; the same holds for Opacity
            // on each main line.
            Line1.ClearValue(Shape.StrokeProperty);
            Line1.ClearValue(OpacityProperty);
            Line1Pointer2.ClearValue(Shape.StrokeProperty);
            Line1Pointer1.ClearValue(Shape.StrokeProperty);
            Line1Pointercircle.ClearValue(Shape.StrokeProperty);

            ScrollClickLine.ClearValue(Shape.StrokeProperty);
            ScrollClickLine.ClearValue(OpacityProperty);
            ScrollClickLinePointer2.ClearValue(Shape.StrokeProperty);
            ScrollClickLinePointer1.ClearValue(Shape.StrokeProperty);
            ScrollClickLineCircle.ClearValue(Shape.StrokeProperty);

            SensitivityStageUpLine.ClearValue(Shape.StrokeProperty);
            SensitivityStageUpLine.ClearValue(OpacityProperty);
            SensitivityStageUpPointer2.ClearValue(Shape.StrokeProperty);
            SensitivityStageUpLinePointer1.ClearValue(Shape.StrokeProperty);
            SensitivityStageUpCircle.ClearValue(Shape.StrokeProperty);

            MouseButton5Line.ClearValue(Shape.StrokeProperty);
            MouseButton5Line.ClearValue(OpacityProperty);
            MouseButton5Pointer2.ClearValue(Shape.StrokeProperty);
            MouseButton5LinePointer1.ClearValue(Shape.StrokeProperty);
            MouseButton5Circle.ClearValue(Shape.StrokeProperty);

            MouseButton4Line.ClearValue(Shape.StrokeProperty);
            MouseButton4Line.ClearValue(OpacityProperty);
            MouseButton4Pointer2.ClearValue(Shape.StrokeProperty);
            MouseButton4LinePointer1.ClearValue(Shape.StrokeProperty);
            MouseButton4Circle.ClearValue(Shape.StrokeProperty);

            SensitivityStageDownLine.ClearValue(Shape.StrokeProperty);
            SensitivityStageDownLine.ClearValue(OpacityProperty);
            SensitivityStageDownLinePointer1.ClearValue(Shape.StrokeProperty);
            SensitivityStageDownPointer2.ClearValue(Shape.StrokeProperty);
            SensitivityStageDownLineCircle.ClearValue(Shape.StrokeProperty);

            RightClickLine.ClearValue(Shape.StrokeProperty);
            RightClickLine.ClearValue(OpacityProperty);
            RightClickLinePointer1.ClearValue(Shape.StrokeProperty);
            RightClickLinePointer2.ClearValue(Shape.StrokeProperty);
            RightClickLinePointerCircle.ClearValue(Shape.StrokeProperty);

            ScrollUpLine.ClearValue(Shape.StrokeProperty);
            ScrollUpLine.ClearValue(OpacityProperty);
            ScrollUpLinePointer1.ClearValue(Shape.StrokeProperty);
            ScrollUpPointer2.ClearValue(Shape.StrokeProperty);
            ScrollUpLinePointerCircle.ClearValue(Shape.StrokeProperty);

            ScrollDownLine.ClearValue(Shape.StrokeProperty);
            ScrollDownLine.ClearValue(OpacityProperty);
            ScrollDownLinePointer1.ClearValue(Shape.StrokeProperty);
            ScrollDownPointer2.ClearValue(Shape.StrokeProperty);
            ScrollDownLinePointerCircle.ClearValue(Shape.StrokeProperty);

            // Dual mode changes two things: which of two fixed colour strings becomes the
            // highlight brush, and whether one pointer segment of the callout is lit.
            if (((DeathAdderEliteVM)DataContext).SelectedProfile.IsDualMode == true)
            {
                isDual = true;
            }

            // A new brush is built on every call; strokes are only assigned, never compared, so no
            // later test depends on this instance.
            SolidColorBrush highlightColor = isDual ? new SolidColorBrush(UtilityFunctions.ConvertStringToColor("e59400")) : new SolidColorBrush(UtilityFunctions.ConvertStringToColor("73bb00"));

            if (text != null)
            {
                // The separate if blocks for LeftClickBorder, ScrollLeftBorder and
                // ScrollRightBorder all light the Line1 set; the final if/else-if chain then
                // handles each of the other Border names.
                if (text == "LeftClickBorder")
                {
                    Line1.Stroke = highlightColor;
                    Line1.Opacity = 1;
                    Line1Pointer2.Stroke = highlightColor;
                    Line1Pointercircle.Stroke = highlightColor;
                    selectedCircle = "Line1Pointercircle";
                    // In dual mode this pointer segment keeps its default stroke, so the callout
                    // is drawn only partly in the highlight colour.
                    if (!isDual)
                    {
                        Line1Pointer1.Stroke = highlightColor;
                    }
                }
                if (text == "ScrollLeftBorder")
                {
                    Line1.Stroke = highlightColor;
                    Line1.Opacity = 1;
                    Line1Pointer2.Stroke = highlightColor;
                    Line1Pointercircle.Stroke = highlightColor;
                    selectedCircle = "Line1Pointercircle";
                    if (!isDual)
                    {
                        Line1Pointer1.Stroke = highlightColor;
                    }
                }
                if (text == "ScrollRightBorder")
                {
                    Line1.Stroke = highlightColor;
                    Line1.Opacity = 1;
                    Line1Pointer2.Stroke = highlightColor;
                    Line1Pointercircle.Stroke = highlightColor;
                    selectedCircle = "Line1Pointercircle";
                    if (!isDual)
                    {
                        Line1Pointer1.Stroke = highlightColor;
                    }
                }
                if (text == "LeftClickBorder")
                {
                    Line1.Stroke = highlightColor;
                    Line1.Opacity = 1;
                    Line1Pointer2.Stroke = highlightColor;
                    Line1Pointercircle.Stroke = highlightColor;
                    selectedCircle = "Line1Pointercircle";
                    if (!isDual)
                    {
                        Line1Pointer1.Stroke = highlightColor;
                    }
                }
                else if (text == "ScrollClickBorder")
                {
                    ScrollClickLine.Stroke = highlightColor;
                    ScrollClickLine.Opacity = 1;
                    ScrollClickLinePointer2.Stroke = highlightColor;
                    ScrollClickLineCircle.Stroke = highlightColor;
                    selectedCircle = "ScrollClickLineCircle";
                    if (!isDual)
                    {
                        ScrollClickLinePointer1.Stroke = highlightColor;
                    }
                }
                else if (text == "SensitivityStageUpBorder")
                {
                    SensitivityStageUpLine.Stroke = highlightColor;
                    SensitivityStageUpLine.Opacity = 1;
                    SensitivityStageUpPointer2.Stroke = highlightColor;
                    SensitivityStageUpCircle.Stroke = highlightColor;
                    selectedCircle = "SensitivityStageUpCircle";
                    if (!isDual)
                    {
                        SensitivityStageUpLinePointer1.Stroke = highlightColor;
                    }
                }
                else if (text == "MouseButton5Border")
                {
                    MouseButton5Line.Stroke = highlightColor;
                    MouseButton5Line.Opacity = 1;
                    MouseButton5Pointer2.Stroke = highlightColor;
                    MouseButton5Circle.Stroke = highlightColor;
                    selectedCircle = "MouseButton5Circle";
                    if (!isDual)
                    {
                        MouseButton5LinePointer1.Stroke = highlightColor;
                    }
                }
                else if (text == "MouseButton4Border")
                {
                    MouseButton4Line.Stroke = highlightColor;
                    MouseButton4Line.Opacity = 1;
                    MouseButton4Pointer2.Stroke = highlightColor;
                    MouseButton4Circle.Stroke = highlightColor;
                    selectedCircle = "MouseButton4Circle";
                    if (!isDual)
                    {
                        MouseButton4LinePointer1.Stroke = highlightColor;
                    }
                }
                else if (text == "SensitivityStageDownBorder")
                {
                    // From this callout on, the roles swap: LinePointer1 is lit in both modes and
                    // Pointer2 is lit only outside dual mode.
                    SensitivityStageDownLine.Stroke = highlightColor;
                    SensitivityStageDownLine.Opacity = 1;
                    SensitivityStageDownLinePointer1.Stroke = highlightColor;
                    SensitivityStageDownLineCircle.Stroke = highlightColor;
                    selectedCircle = "SensitivityStageDownLineCircle";
                    if (!isDual)
                    {
                        SensitivityStageDownPointer2.Stroke = highlightColor;
                    }
                }
                else if (text == "RightClickBorder")
                {
                    RightClickLine.Stroke = highlightColor;
                    RightClickLine.Opacity = 1;
                    RightClickLinePointer1.Stroke = highlightColor;
                    RightClickLinePointerCircle.Stroke = highlightColor;
                    selectedCircle = "RightClickLinePointerCircle";
                    if (!isDual)
                    {
                        RightClickLinePointer2.Stroke = highlightColor;
                    }
                }
                else if (text == "ScrollUpBorder")
                {
                    ScrollUpLine.Stroke = highlightColor;
                    ScrollUpLine.Opacity = 1;
                    ScrollUpLinePointer1.Stroke = highlightColor;
                    ScrollUpLinePointerCircle.Stroke = highlightColor;
                    selectedCircle = "ScrollUpLinePointerCircle";
                    if (!isDual)
                    {
                        ScrollUpPointer2.Stroke = highlightColor;
                    }
                }
                else if (text == "ScrollDownBorder")
                {
                    ScrollDownLine.Stroke = highlightColor;
                    ScrollDownLine.Opacity = 1;
                    ScrollDownLinePointer1.Stroke = highlightColor;
                    ScrollDownLinePointerCircle.Stroke = highlightColor;
                    selectedCircle = "ScrollDownLinePointerCircle";
                    if (!isDual)
                    {
                        ScrollDownPointer2.Stroke = highlightColor;
                    }

                }
            }
        }

        /// <summary>
        /// Turns the name of a label TextBlock into the ButtonKey the button models use; for most
        /// entries that is the name without its "txt" suffix. "Nexttxt" and "Previoustxt" map to
        /// "Button5" and "Button4" instead, and any name not listed yields the empty string.
        /// </summary>
        public string GetButtonActionName(string ButtonName)
        {
            string selectedActionName = "";
            switch (ButtonName)
            {
                case "LeftClicktxt":
                    selectedActionName = "LeftClick";
                    break;
                case "ScrollLefttxt":
                    selectedActionName = "ScrollLeft";
                    break;
                case "ScrollRighttxt":
                    selectedActionName = "ScrollRight";
                    break;
                case "ScrollClicktxt":
                    selectedActionName = "ScrollClick";
                    break;
                case "SensitivityStageUptxt":
                    selectedActionName = "SensitivityStageUp";
                    break;
                case "MouseButton5txt":
                    selectedActionName = "MouseButton5";
                    break;
                case "MouseButton4txt":
                    selectedActionName = "MouseButton4";
                    break;
                case "SensitivityStageDowntxt":
                    selectedActionName = "SensitivityStageDown";
                    break;
                case "RightClicktxt":
                    selectedActionName = "RightClick";
                    break;
                case "ScrollUptxt":
                    selectedActionName = "ScrollUp";
                    break;
                case "ScrollDowntxt":
                    selectedActionName = "ScrollDown";
                    break;
                case "Nexttxt":
                    selectedActionName = "Button5";
                    break;
                case "Previoustxt":
                    selectedActionName = "Button4";
                    break;
            }
            return selectedActionName;
        }
        /// <summary>
        /// Selects the clicked top-view button: the name of the Border's child TextBlock gives the
        /// ButtonKey, which is matched against the "TOP VIEW" group and published through the
        /// device model's ButtonActionName. Selection styling follows only when the dirty-check
        /// handler returns false, or in macro mode; when both hold, the same styling runs twice
        /// with the same result. The Border's child must be a TextBlock, since its Name is read
        /// directly.
        /// </summary>
        private void LeftClickborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (((DeathAdderEliteVM)DataContext).SelectedProfile != null)
            {
                var currentBorder = (Border)sender;
                TextBlock currentTxt = currentBorder.Child as TextBlock;
                string selectedActionName = GetButtonActionName(currentTxt.Name);
                // The match ignores case, so a ButtonKey stored with any capitalisation is found;
                // the "TOP VIEW" group must exist for the chained lookup to reach its ButtonList.
                var currentScrollModel = ((DeathAdderEliteVM)DataContext).GetDeathAdderElite.SelectedProfile.GetSetButtonGroup.Where(a => a.GroupName.Equals("TOP VIEW")).FirstOrDefault().ButtonList.Where(u => u.ButtonKey.ToLower() == selectedActionName.ToLower()).FirstOrDefault();

                if (currentScrollModel != null)
                {
                    // Writing "dummy" first means the second write always differs from the value
                    // just before it, so the property changes to selectedActionName on every
                    // click, including a repeat click on the same button.
                    if (IsFromMacro == false)
                    {
                        ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.ButtonActionName = "dummy";
                        ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.ButtonActionName = selectedActionName;
                    }
                    else
                    {
                        // In macro mode, a button mapped to something other than the current macro
                        // is only reported. A button that is unmapped, or already holds this
                        // macro, becomes the only focused button across all groups before it is
                        // reported.
                        if (currentScrollModel.IsMapped == true && currentScrollModel.AssignmentValue != MacroName)
                        {
                            ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.ButtonActionName = "dummy";
                            ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.ButtonActionName = selectedActionName;
                        }
                        else
                        {
                            foreach (var group in ((DeathAdderEliteVM)DataContext).SelectedProfile.GetSetButtonGroup)
                            {
                                // ToList copies the list so ForEach can be used; IsFocused is
                                // cleared on every button in every group, which keeps at most one
                                // focused.
                                group.ButtonList.ToList().ForEach(c => c.IsFocused = false);
                            }
                            currentScrollModel.IsFocused = true;
                            ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.ButtonActionName = "dummy";
                            ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.ButtonActionName = selectedActionName;
                        }
                    }
                }

                // The null-conditional call yields true, false or null; only an explicit false
                // applies styling, so with no subscriber or a true answer the Border is not
                // selected here.
                if (CheckDirtyChanges?.Invoke() == false)
                {
                    UpdateHoverStyle(currentBorder);
                    updateSelectedStyle(currentBorder);
                    UpdateSelectionStyle(currentBorder.Name);
                }
                if (IsFromMacro)
                {
                    UpdateHoverStyle(currentBorder);
                    updateSelectedStyle(currentBorder);
                    UpdateSelectionStyle(currentBorder.Name);
                }
            }
        }

        /// <summary>
        /// Hover applies the hover background unless the Border is the selected tile, and lights
        /// this Border's callout circle while the selected circle stays lit.
        /// </summary>
        private void LeftClickBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if (((DeathAdderEliteVM)DataContext).SelectedProfile != null)
            {
                var currentBorder = (Border)sender;
                UpdateHoverStyle(currentBorder);
                UpdateCircleColors(currentBorder.Name);

            }
        }

        /// <summary>
        /// Clears the stroke of every callout circle except the one named by selectedCircle, then
        /// lights the circle of the Border named by text. Example: with selectedCircle
        /// "ScrollClickLineCircle" and a hover over RightClickBorder, both the ScrollClick and
        /// RightClick circles are lit; on mouse leave text is null, so only the RightClick circle
        /// is cleared. Shapes are compared by Name, matching the strings UpdateSelectionStyle
        /// stores.
        /// </summary>
        private void UpdateCircleColors(string text)
        {
            bool isDual = false;
            // A circle is cleared unless its Name equals selectedCircle; a null selectedCircle
            // therefore clears all nine.
            if (selectedCircle != Line1Pointercircle.Name)
            {
                Line1Pointercircle.ClearValue(Shape.StrokeProperty);
            }
            if (selectedCircle != ScrollClickLineCircle.Name)
            {
                ScrollClickLineCircle.ClearValue(Shape.StrokeProperty);
            }
            if (selectedCircle != SensitivityStageUpCircle.Name)
            {
                SensitivityStageUpCircle.ClearValue(Shape.StrokeProperty);
            }
            if (selectedCircle != MouseButton5Circle.Name)
            {
                MouseButton5Circle.ClearValue(Shape.StrokeProperty);
            }
            if (selectedCircle != MouseButton4Circle.Name)
            {
                MouseButton4Circle.ClearValue(Shape.StrokeProperty);
            }
            if (selectedCircle != SensitivityStageDownLineCircle.Name)
            {
                SensitivityStageDownLineCircle.ClearValue(Shape.StrokeProperty);
            }
            if (selectedCircle != RightClickLinePointerCircle.Name)
            {
                RightClickLinePointerCircle.ClearValue(Shape.StrokeProperty);
            }
            if (selectedCircle != ScrollUpLinePointerCircle.Name)
            {
                ScrollUpLinePointerCircle.ClearValue(Shape.StrokeProperty);
            }

            if (selectedCircle != ScrollDownLinePointerCircle.Name)
            {
                ScrollDownLinePointerCircle.ClearValue(Shape.StrokeProperty);
            }

            // Same colour choice as UpdateSelectionStyle, so hover and selection use the same
            // colour in each mode.
            if (((DeathAdderEliteVM)DataContext).SelectedProfile.IsDualMode == true)
            {
                isDual = true;
            }

            SolidColorBrush highlightColor = isDual ? new SolidColorBrush(UtilityFunctions.ConvertStringToColor("e59400")) : new SolidColorBrush(UtilityFunctions.ConvertStringToColor("73bb00"));

            // Null text, passed on mouse leave, skips highlighting, so only the clearing above
            // takes effect.
            if (text != null)
            {
                if (text == "LeftClickBorder")
                {
                    Line1Pointercircle.Stroke = highlightColor;
                }
                else if (text == "ScrollClickBorder")
                {
                    ScrollClickLineCircle.Stroke = highlightColor;
                }
                else if (text == "SensitivityStageUpBorder")
                {
                    SensitivityStageUpCircle.Stroke = highlightColor;
                }
                else if (text == "MouseButton5Border")
                {
                    MouseButton5Circle.Stroke = highlightColor;
                }
                else if (text == "MouseButton4Border")
                {
                    MouseButton4Circle.Stroke = highlightColor;
                }
                else if (text == "SensitivityStageDownBorder")
                {
                    SensitivityStageDownLineCircle.Stroke = highlightColor;
                }
                else if (text == "RightClickBorder")
                {
                    RightClickLinePointerCircle.Stroke = highlightColor;
                }
                else if (text == "ScrollUpBorder")
                {
                    ScrollUpLinePointerCircle.Stroke = highlightColor;
                }
                else if (text == "ScrollDownBorder")
                {
                    ScrollDownLinePointerCircle.Stroke = highlightColor;
                }


            }
        }
        /// <summary>
        /// Makes one Border the selected tile: every other named Border gets a transparent
        /// background and no effect, and this one gets the "solidTileBackground" brush. That brush
        /// is what removeStyles and UpdateHoverStyle test for, so the Border keeps its selection
        /// through later hover and leave events. Borders are matched by Name; an argument that is
        /// none of the nine clears all nine and styles only itself.
        /// </summary>
        private void updateSelectedStyle(Border currentElement)
        {
            if (currentElement.Name != LeftClickBorder.Name)
            {
                LeftClickBorder.Background = Brushes.Transparent;
                LeftClickBorder.Effect = null;
            }
            if (currentElement.Name != ScrollClickBorder.Name)
            {
                ScrollClickBorder.Background = Brushes.Transparent;
                ScrollClickBorder.Effect = null;
            }
            if (currentElement.Name != SensitivityStageUpBorder.Name)
            {
                SensitivityStageUpBorder.Background = Brushes.Transparent;
                SensitivityStageUpBorder.Effect = null;
            }
            if (currentElement.Name != MouseButton5Border.Name)
            {
                MouseButton5Border.Background = Brushes.Transparent;
                MouseButton5Border.Effect = null;
            }
            if (currentElement.Name != MouseButton4Border.Name)
            {
                MouseButton4Border.Background = Brushes.Transparent;
                MouseButton4Border.Effect = null;
            }
            if (currentElement.Name != SensitivityStageDownBorder.Name)
            {
                SensitivityStageDownBorder.Background = Brushes.Transparent;
                SensitivityStageDownBorder.Effect = null;
            }
            if (currentElement.Name != RightClickBorder.Name)
            {
                RightClickBorder.Background = Brushes.Transparent;
                RightClickBorder.Effect = null;
            }
            if (currentElement.Name != ScrollUpBorder.Name)
            {
                ScrollUpBorder.Background = Brushes.Transparent;
                ScrollUpBorder.Effect = null;
            }
            if (currentElement.Name != ScrollDownBorder.Name)
            {
                ScrollDownBorder.Background = Brushes.Transparent;
                ScrollDownBorder.Effect = null;
            }
            // The brush is the instance returned by the resource lookup, which is what the
            // reference comparisons in removeStyles and UpdateHoverStyle test against.
            currentElement.Background = Application.Current.TryFindResource("solidTileBackground") as Brush;
        }

        /// <summary>
        /// Applies hover styling only to a Border that is not the selected tile: it first calls
        /// removeStyles, then, if the background is not the "solidTileBackground" brush, sets the
        /// hover brush and a corner radius of 5. The != between brushes compares references, so the
        /// test depends on the lookup returning the same instance that updateSelectedStyle
        /// assigned.
        /// </summary>
        private void UpdateHoverStyle(Border currentElement)
        {
            this.removeStyles(currentElement);
            if (currentElement.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
            {
                currentElement.Background = Application.Current.TryFindResource("solidCustomizedControlBackground") as Brush;
                // No method in this control resets the corner radius, so it stays at 5 after the
                // first hover.
                currentElement.CornerRadius = new CornerRadius(5);
            }
        }

        /// <summary>
        /// Drops the hover background unless this Border is selected, and turns off every callout
        /// circle except selectedCircle.
        /// </summary>
        private void LeftClickBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (((DeathAdderEliteVM)DataContext).SelectedProfile != null)
            {
                var currentBorder = (Border)sender;
                removeStyles(currentBorder);
                UpdateCircleColors(null);
            }
        }
        /// <summary>
        /// Removes hover styling from one Border: if it is one of the nine and its background is
        /// not the selected tile brush, the background becomes transparent and the effect null. The
        /// selected Border is left untouched, so deselection happens only in updateSelectedStyle
        /// and updateStylesOnLoad. Each check compares by Name, so a Border outside the nine is
        /// ignored.
        /// </summary>
        private void removeStyles(Border currentElement)
        {
            if (currentElement.Name == LeftClickBorder.Name)
            {
                if (LeftClickBorder.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    LeftClickBorder.Background = Brushes.Transparent;
                    LeftClickBorder.Effect = null;
                }
            }
            if (currentElement.Name == ScrollClickBorder.Name)
            {
                if (ScrollClickBorder.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    ScrollClickBorder.Background = Brushes.Transparent;
                    ScrollClickBorder.Effect = null;
                }

            }
            if (currentElement.Name == SensitivityStageUpBorder.Name)
            {
                if (SensitivityStageUpBorder.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    SensitivityStageUpBorder.Background = Brushes.Transparent;
                    SensitivityStageUpBorder.Effect = null;
                }

            }
            if (currentElement.Name == MouseButton5Border.Name)
            {
                if (MouseButton5Border.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    MouseButton5Border.Background = Brushes.Transparent;
                    MouseButton5Border.Effect = null;
                }

            }
            if (currentElement.Name == MouseButton4Border.Name)
            {
                if (MouseButton4Border.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    MouseButton4Border.Background = Brushes.Transparent;
                    MouseButton4Border.Effect = null;
                }
            }
            if (currentElement.Name == SensitivityStageDownBorder.Name)
            {
                if (SensitivityStageDownBorder.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    SensitivityStageDownBorder.Background = Brushes.Transparent;
                    SensitivityStageDownBorder.Effect = null;
                }

            }
            if (currentElement.Name == RightClickBorder.Name)
            {
                if (RightClickBorder.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    RightClickBorder.Background = Brushes.Transparent;
                    RightClickBorder.Effect = null;
                }
            }
            if (currentElement.Name == ScrollUpBorder.Name)
            {
                if (ScrollUpBorder.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    ScrollUpBorder.Background = Brushes.Transparent;
                    ScrollUpBorder.Effect = null;
                }
            }

            if (currentElement.Name == ScrollDownBorder.Name)
            {
                if (ScrollDownBorder.Background != (Application.Current.TryFindResource("solidTileBackground") as Brush))
                {
                    ScrollDownBorder.Background = Brushes.Transparent;
                    ScrollDownBorder.Effect = null;
                }

            }
        }

        /// <summary>
        /// Clears background and effect on all nine Borders, including the selected tile, so
        /// afterward no Border counts as selected and removeStyles and UpdateHoverStyle treat each
        /// one as unselected.
        /// </summary>
        private void updateStylesOnLoad()
        {
            LeftClickBorder.Background = Brushes.Transparent;
            LeftClickBorder.Effect = null;
            ScrollClickBorder.Background = Brushes.Transparent;
            ScrollClickBorder.Effect = null;
            SensitivityStageUpBorder.Background = Brushes.Transparent;
            SensitivityStageUpBorder.Effect = null;
            MouseButton5Border.Background = Brushes.Transparent;
            MouseButton5Border.Effect = null;
            MouseButton4Border.Background = Brushes.Transparent;
            MouseButton4Border.Effect = null;
            SensitivityStageDownBorder.Background = Brushes.Transparent;
            SensitivityStageDownBorder.Effect = null;
            RightClickBorder.Background = Brushes.Transparent;
            RightClickBorder.Effect = null;
            ScrollUpBorder.Background = Brushes.Transparent;
            ScrollUpBorder.Effect = null;
            ScrollDownBorder.Background = Brushes.Transparent;
            ScrollDownBorder.Effect = null;
        }

        private void btnCacelConfirmation_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnSaveConfirmation_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Public Function
        /// <summary>
        /// Sets macro mode on this control and copies the same flag onto the device model of the
        /// given data context, where GetIsFromMacro later reads it; the argument need not be this
        /// control's DataContext.
        /// </summary>
        public void SetIsFromMacro(bool isFromMacro, object datacontext)
        {
            IsFromMacro = isFromMacro;
            ((DeathAdderEliteVM)datacontext).GetDeathAdderElite.IsFromMacro = IsFromMacro;
        }
        /// <summary>
        /// Stores the name the click handler compares with AssignmentValue; it is neither trimmed
        /// nor case-folded, so that comparison is exact.
        /// </summary>
        public void SetMacroName(string macroName)
        {
            MacroName = macroName;

        }
        public UserControl GetUserContrl()
        {
            return this;
        }
        /// <summary>
        /// Clears the profile list reached directly on the view model in DataContext, whereas
        /// AddProfileInProfileList adds through the device model's list.
        /// </summary>
        public void ClearProfileList()
        {
            ((DeathAdderEliteVM)this.DataContext).GetProfileList.Clear();
        }
        /// <summary>
        /// Wraps the profile in a new profile model and assigns that one instance to both the
        /// device model's and the view model's SelectedProfile, so the two properties refer to the
        /// same object.
        /// </summary>
        public void SetSelectedProfile(Contract.Common.Profile objProfile, object datacontext)
        {
            // ProfileNameLocal starts as the profile's Name; the previously selected model is
            // dropped from both properties.
            DeathAdderEliteProfile model = new DeathAdderEliteProfile()
            {
                DeviceProfile = objProfile,
                ProfileNameLocal = objProfile.Name
            };

            ((DeathAdderEliteVM)datacontext).GetDeathAdderElite.SelectedProfile = model;
            ((DeathAdderEliteVM)datacontext).SelectedProfile = model;

        }
        /// <summary>
        /// Every DataContext-based method here casts this value to the view model type, so it must
        /// be that type or null.
        /// </summary>
        public void SetDataContext(object objDataContext)
        {
            this.DataContext = objDataContext;
        }
        /// <summary>
        /// The as cast yields null when the stored DeviceProfile is not a Contract.Common.Profile.
        /// </summary>
        public Contract.Common.Profile GetSelectedProfile()
        {
            return ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.SelectedProfile.DeviceProfile as Contract.Common.Profile;
        }
        public object GetDeviceObject()
        {
            return ((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite;
        }
        /// <summary>
        /// Adds a new wrapper, named after the profile, to the device model's list; adding the same
        /// profile twice gives two separate entries.
        /// </summary>
        public void AddProfileInProfileList(Contract.Common.Profile objProfile, object datacontext)
        {
            DeathAdderEliteProfile model = new DeathAdderEliteProfile()
            {
                DeviceProfile = objProfile,
                ProfileNameLocal = objProfile.Name
            };
            ((DeathAdderEliteVM)datacontext).GetDeathAdderElite.GetProfileList.Add(model);
        }
        /// <summary>
        /// Reads the flag from the argument's device model, which SetIsFromMacro writes, rather
        /// than from the IsFromMacro field.
        /// </summary>
        public bool GetIsFromMacro(object datacontext)
        {
            return ((DeathAdderEliteVM)datacontext).GetDeathAdderElite.IsFromMacro;
        }
        /// <summary>
        /// Adopts the argument as DataContext only when none is set, then reads ButtonActionName
        /// from the argument; the click handler writes that value through this control's
        /// DataContext.
        /// </summary>
        public string GetButtonActionName(object datacontext)
        {
            if (this.DataContext == null)
            {
                this.DataContext = datacontext;
            }
            return ((DeathAdderEliteVM)datacontext).GetDeathAdderElite.ButtonActionName;
        }
        /// <summary>
        /// The datacontext argument is not read; the groups come from this control's own
        /// DataContext.
        /// </summary>
        public object GetSetButtonGroup(object datacontext)
        {
            return (((DeathAdderEliteVM)this.DataContext).GetDeathAdderElite.SelectedProfile.GetSetButtonGroup);
        }

        /// <summary>
        /// Writes IsDualMode on the argument's selected profile, the flag that AssignmentBinding,
        /// DisableHyperShiftButton and both highlight methods read.
        /// </summary>
        public void SetIsDual(bool isDual, object datacontext)
        {
            ((DeathAdderEliteVM)datacontext).SelectedProfile.IsDualMode = isDual;
        }

        /// <summary>
        /// Copies stored mappings into button models, reading only mappings whose IsHyperShift
        /// equals the argument. For each mapping and each group, the mapping's hardware input
        /// becomes a ButtonKey, and the first button with that key gets its label, selected
        /// function, assignment model and Assignment text from the mapping's group. Default
        /// mappings only touch a button that offers a "default" function and leave IsMapped as it
        /// was; every other mapping marks the button mapped.
        /// </summary>
        private void GetKeyMappings(ObservableCollection<ButtonGroup> objGroups, Boolean isHyperShift)
        {
            foreach (var objMapping in objKeyMappingList.MappingList.Where(p => p.IsHyperShift == isHyperShift))
            {
                foreach (var objGroup in objGroups)
                {
                    // Mouse inputs are tested before DKM inputs and the first match wins; a
                    // mapping that matches none keeps ButtonKey empty, so it can only hit a button
                    // whose key is empty once spaces are removed.
                    var ButtonKey = string.Empty;
                    // Both sides are text: MouseInput and DKMInput go through ToString, and the
                    // HardwareKeyType values through GetStringValue.
                    if (objMapping.MouseInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.LEFTCLICK))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.LEFTCLICK);
                    }
                    else if (objMapping.MouseInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.RIGHTCLICK))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.RIGHTCLICK);
                    }
                    else if (objMapping.MouseInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.WHEELCLICK))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.WHEELCLICK);
                    }
                    else if (objMapping.MouseInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.WHEELUP))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.WHEELUP);
                    }
                    else if (objMapping.MouseInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.WHEELDOWN))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.WHEELDOWN);
                    }
                    else if (objMapping.MouseInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.MIDDLECLICK5))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.NEXT);
                    }
                    else if (objMapping.MouseInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.MIDDLECLICK4))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.PREV);
                    }
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.DPIUP))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.DPIUP);
                    }
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.DPIDOWN))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.DPIDOWN);
                    }
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.DPICYCLE))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.DPICYCLE);
                    }
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.DPICYCLEUP))
                    {
                        ButtonKey = UtilityFunctions.GetStringValue(ButtonKeyType.DPICYCLEUP);
                    }
                    // Spaces are removed from the model's key before comparing, so a key stored as
                    // "Left Click" matches "LeftClick"; the comparison is otherwise exact and
                    // case-sensitive.
                    var DefaultBtn = objGroup.ButtonList.Where(p => p.ButtonKey.Replace(" ", "").Equals(ButtonKey));
                    // Only the first matching button is changed; any later button with the same
                    // key keeps its values.
                    if (DefaultBtn.Count() > 0)
                    {
                        // The "default" function is found ignoring case, while the loops below
                        // compare FunctionName exactly with upper-case names.
                        var DefaultAssignment = DefaultBtn.FirstOrDefault().FunctionList.Where(p => p.FunctionName.ToLower().Equals("default"));
                        if (objMapping.IsDefault)
                        {
                            // A default mapping changes nothing on a button that has no default
                            // function.
                            if (DefaultAssignment.Count() > 0)
                            {
                                #region Sensitivity Key
                                // A default sensitivity mapping selects only the DEFAULT function
                                // and installs DefaultModel; any other default mapping marks the
                                // default function selected and sets the mouse label, keeping the
                                // existing assignment model.
                                if (objMapping.MappingGroup == MappingGroup.SENSITIVITY)
                                {
                                    // A sensitivity assignment outside the six handled values
                                    // leaves AssignmentValue as it was.
                                    if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.PLUS)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_PLUS);
                                    }
                                    else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.MINUS)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_MINUS);
                                    }
                                    else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.TOGGLE)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_CYCLE);
                                    }
                                    else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INDEPENDENT_X_PLUS)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_X_PLUS);
                                    }
                                    else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INDEPENDENT_X_MINUS)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_X_MINUS);
                                    }
                                    else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INDEPENDENT_Y_PLUS)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_Y_PLUS);
                                    }

                                    foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                    {
                                        if (objFunction.FunctionName != "DEFAULT")
                                        {
                                            objFunction.IsSelected = false;
                                        }
                                        else
                                        {
                                            objFunction.IsSelected = true;
                                        }

                                    }

                                    // Installing DefaultModel replaces any earlier assignment
                                    // model on the button.
                                    DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new DefaultModel();
                                    DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.DEFAULT);
                                }
                                else
                                {
                                    DefaultAssignment.FirstOrDefault().IsSelected = true;
                                    if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.LEFT_CLICK)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.LEFTCLICK));
                                    }
                                    if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.RIGHT_CLICK)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.RIGHTCLICK));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MIDDLE_CLICK)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.WHEELCLICK));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MIDDLE_CLICK5)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.NEXT));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MIDDLE_CLICK4)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.PREV));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.SCROLL_UP)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.WHEELUP));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.SCROLL_DOWN)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.WHEELDOWN));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.TILT_LEFT)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.TILTLEFT));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.TILT_RIGHT)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.TILTRIGHT));
                                    }
                                    else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MOUSE_BACKWARD)
                                    {
                                        DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.MOUSEBACKWARD));
                                    }
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            // Each branch follows one pattern: set the label, select exactly the
                            // function whose name equals the branch's upper-case name, then
                            // install a matching assignment model and Assignment text. A mapping
                            // group not handled here still reaches the IsMapped line below with
                            // the button's previous label and model.
                            if (objMapping.MappingGroup == MappingGroup.SENSITIVITY)
                            {
                                if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.PLUS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_PLUS);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.MINUS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_MINUS);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.TOGGLE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_CYCLE);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INDEPENDENT_X_PLUS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_X_PLUS);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INDEPENDENT_X_MINUS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_X_MINUS);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INDEPENDENT_Y_PLUS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(SensitivityAssignmentType.SENSITIVITY_Y_PLUS);
                                }

                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "SENSITIVITY")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }
                                }
                                // The stage copies the independent-axis flag, and X and Y go
                                // through Convert.ToInt32, which throws OverflowException for
                                // values outside the Int32 range.
                                SensitivityModel Sensitivitymodel = new SensitivityModel(false);
                                Sensitivitymodel.Stage.IsXYSensitivityEnabled = objMapping.SensitivityGroup.Independent;
                                Sensitivitymodel.Stage.XValue = Convert.ToInt32(objMapping.SensitivityGroup.X);
                                Sensitivitymodel.Stage.YValue = Convert.ToInt32(objMapping.SensitivityGroup.Y);
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = Sensitivitymodel;
                                // Assignment holds the string value of the assignment type,
                                // separate from the displayed AssignmentValue.
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.SENSITIVITY);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.MOUSE)
                            {
                                // The mouse branch keeps the button's existing
                                // ButtonAssignmentModel and sets only the label, function
                                // selection, Assignment and turbo settings.
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "MOUSE")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }

                                }
                                if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.LEFT_CLICK)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.LEFTCLICK));
                                }
                                if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.RIGHT_CLICK)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.RIGHTCLICK));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MIDDLE_CLICK)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.WHEELCLICK));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MIDDLE_CLICK5)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.NEXT));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MIDDLE_CLICK4)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.PREV));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.SCROLL_UP)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.WHEELUP));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.SCROLL_DOWN)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.WHEELDOWN));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.TILT_LEFT)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.TILTLEFT));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.TILT_RIGHT)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.TILTRIGHT));
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MOUSE_BACKWARD)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MouseAssignmentType.MOUSEBACKWARD));
                                }
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.MOUSE);
                                // Turbo state and keys-per-second are copied as stored, with no
                                // range check here.
                                DefaultBtn.FirstOrDefault().TurboMode.IsEnabled = objMapping.MouseGroup.TurboMode.IsTurbo;
                                DefaultBtn.FirstOrDefault().TurboMode.TurboSpeed = objMapping.MouseGroup.TurboMode.KeysPerSecond;
                            }
                            else if (objMapping.MappingGroup == MappingGroup.Windows8Charms)
                            {
                                if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.SEARCH)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.SEARCH);
                                }
                                if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.SHARE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.SHARE);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.START)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.START);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.DEVICES)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.DEVICES);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.SETTINGS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.SETTINGS);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.SNIPINGTOOL)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.SNIPINGTOOL);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.CHARMS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.CHARMS);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.REFRESH)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.REFRESH);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.SNAPCAMERA)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.SNAPCAMERA);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.JUMPLIST)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.JUMPLIST);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.METROMINIMISE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.METROMINIMISE);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.MAGNIFIER)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.MAGNIFIER);
                                }
                                else if (objMapping.Windows8CharmsGroup.Windows8CharmsAssignment == Windows8CharmsAssignment.LOCKSCREEN)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(Windows8CharmsAssignmentType.LOCKSCREEN);
                                }
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "WINDOWS 8 CHARMS")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }
                                }
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new Windows8CharmsModel();
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.WINDOWS8CHARMS);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.WindowShortcut)
                            {
                                if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.MAXIMIZE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.MAXIMIZE);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.MINIMIZE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.MINIMIZE);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.CLOSE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.CLOSE);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.COPY)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.COPY);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.PASTE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.PASTE);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.UNDO)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.UNDO);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.NEWTAB)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.NEWTAB);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.TASKSWITCH)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.TASKSWITCH);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.CUT)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(WindowsShortcutAssignmentType.CUT);
                                }
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "WINDOWS SHORTCUTS")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }
                                }
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new WindowsShortcutsModel();
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.WINDOWSSHORTCUTS);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.ProfileSwitch)
                            {
                                // The label is the target profile's name as stored in the mapping.
                                DefaultBtn.FirstOrDefault().AssignmentValue = objMapping.ProfileGroup.Name;
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "SWITCH PROFILE")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }
                                }
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new SwitchProfileModel();
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.SWITCHPROFILE);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.MACRO)
                            {
                                // A new macro client supplies every macro's name and id, and the
                                // mapping's id is looked up by Guid; an id that is not found
                                // leaves the label unchanged, while the button still gets the
                                // macro model and is marked mapped.
                                objMacroClient = new MacroClient();
                                List<Contract.MacroLib.Macro> macroList = new List<Contract.MacroLib.Macro>();
                                macroList = objMacroClient.GetAllNameAndIdOnly();
                                if (macroList.Find(p => p.Guid == objMapping.MacroGroup.Id) != null)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue =
                                        macroList.Find(p => p.Guid == objMapping.MacroGroup.Id).Name;

                                }


                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "MACRO")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }
                                }
                                // RepeatCount is copied directly; a playback option outside the
                                // five handled ones leaves SelectedPlybackOption.Option as the new
                                // model sets it.
                                MacrosConfigrationModel objModel = new MacrosConfigrationModel();
                                objModel.RepeatCount = objMapping.MacroGroup.RepeatCount;
                                // The playback option is read from the mapping into the new
                                // model's selection.
                                if (objMapping.MacroGroup.MacroPlaybackOption == MacroPlaybackOption.HOLD)
                                {
                                    objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HEX_1);
                                }
                                else if (objMapping.MacroGroup.MacroPlaybackOption == MacroPlaybackOption.ONCE)
                                {
                                    objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HEX_0);
                                }
                                else if (objMapping.MacroGroup.MacroPlaybackOption == MacroPlaybackOption.TOGGLE)
                                {
                                    objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HEX_2);
                                }
                                else if (objMapping.MacroGroup.MacroPlaybackOption == MacroPlaybackOption.REPEAT)
                                {
                                    objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HEX_3);
                                }
                                else if (objMapping.MacroGroup.MacroPlaybackOption == MacroPlaybackOption.REPEATUNTILRELEASE)
                                {
                                    objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HEX_4);
                                }

                                // The newly built macro configuration replaces the button's
                                // previous assignment model.
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = objModel;
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.MACROS);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.Multimedia)
                            {
                                if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.VOLUMEUP)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.VOLUMEUP));
                                }
                                if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.VOLUMEDOWN)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.VOLUMEDOWN));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.PLAY)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.PLAY));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.NEXT)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.NEXT));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.PREVIOUS)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.PREVIOUS));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.STOP)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.STOP));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.EMAIL)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.EMAIL));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.PAUSE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.PAUSE));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.MUTE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.MUTE));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.MYCOMPUTER)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.MYCOMPUTER));
                                }
                                else if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.HOMEPAGE)
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = (UtilityFunctions.GetStringValue(MultimediaAssignmentType.HOMEPAGE));
                                }
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "MULTIMEDIA")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }
                                }
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new WindowsShortcutsModel();
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.MULTIMEDIA);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.KEY)
                            {
                                // The scan code goes through Convert.ToUInt16, which throws
                                // OverflowException for a value outside 0 to 65535, and KeyHelper
                                // turns it into the label text.
                                KeyHelper _objKBFHelper = new KeyHelper();
                                DefaultBtn.FirstOrDefault().AssignmentValue = _objKBFHelper.GetAssignmentText(Convert.ToUInt16(objMapping.KeyGroup.KeyAssignment.Scancode));
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "KEYBOARD FUNCTION")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }

                                }
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new KeyboardFunctionModel();
                                // Turbo settings are copied for keyboard assignments as for mouse
                                // ones; the other groups leave the button's turbo settings
                                // unchanged.
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.KEYBOARDFUNCTION);
                                DefaultBtn.FirstOrDefault().TurboMode.IsEnabled = objMapping.KeyGroup.TurboMode.IsTurbo;
                                DefaultBtn.FirstOrDefault().TurboMode.TurboSpeed = objMapping.KeyGroup.TurboMode.KeysPerSecond;
                            }
                            else if (objMapping.MappingGroup == MappingGroup.DISABLE)
                            {
                                // The label is the literal "Disable", not a resource string.
                                DefaultBtn.FirstOrDefault().AssignmentValue = "Disable";
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "DISABLE")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }

                                }
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new DisableModel();
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.DISABLE);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.LAUNCHPROGRAM)
                            {
                                // A non-empty Path wins over Url: the label is the text after the
                                // last backslash, so a\b\tool.exe shows tool.exe, a path without a
                                // backslash is shown whole, and one ending in a backslash gives an
                                // empty label. A non-empty Url is shown only when Path is empty;
                                // if both are empty, the label stays and neither flag is set.
                                LaunchProgramsModel launchProgramModel = new LaunchProgramsModel();

                                if (objMapping.LaunchGroup.Path != "")
                                {
                                    string[] parts = objMapping.LaunchGroup.Path.Split('\\');
                                    string lastWord = parts[parts.Length - 1];
                                    DefaultBtn.FirstOrDefault().AssignmentValue = lastWord;
                                    launchProgramModel.SelectedProgram = true;
                                }
                                else if (objMapping.LaunchGroup.Url != "")
                                {
                                    DefaultBtn.FirstOrDefault().AssignmentValue = objMapping.LaunchGroup.Url;
                                    launchProgramModel.SelectedWebsite = true;
                                }
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "LAUNCH PROGRAM")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }
                                }
                                // Which of the program and website flags is set tells the model
                                // which kind of target the label holds.
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = launchProgramModel;
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.LAUNCHPROGRAM);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.HYPERSHIFT)
                            {
                                // This label is the hypershift string that DisableHyperShiftButton
                                // compares against, so in dual mode AssignmentBinding later
                                // disables this Border.
                                DefaultBtn.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(HyperShiftAssignmentType.IXTELIN_HYPERSHIFT);
                                foreach (var objFunction in DefaultBtn.FirstOrDefault().FunctionList)
                                {
                                    if (objFunction.FunctionName != "IXTELIN HYPERSHIFT")
                                    {
                                        objFunction.IsSelected = false;
                                    }
                                    else
                                    {
                                        objFunction.IsSelected = true;
                                    }

                                }
                                DefaultBtn.FirstOrDefault().ButtonAssignmentModel = new HypershiftModel();                                
                                DefaultBtn.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.RAZERHYPERSHIFT);
                            }

                            // Reached for every non-default mapping whatever its group, so
                            // AssignmentBinding shows this button's AssignmentValue instead of the
                            // position's default label.
                            DefaultBtn.FirstOrDefault().IsMapped = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a Border's tooltip may open. A disabled Border whose label equals the
        /// "LeftClick" resource text gets the "LeftClickToolTip" text. Otherwise opening is
        /// cancelled when the tooltip is null or empty, or when it is neither a TextBlock with text
        /// nor a string that differs from the left-click tooltip. Example: after ResetTooltips the
        /// empty string stays hidden, and a Border re-enabled while still holding the left-click
        /// tooltip string stays hidden too.
        /// </summary>
        private void ScrollClickBorder_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            var IsEnabled = (sender as Border).IsEnabled;
            // Both sides are lower-cased with the current culture; ToLower on a missing resource
            // would throw, so both resource keys must exist.
            if (!IsEnabled && ((TextBlock)(sender as Border).Child).Text.ToLower() == (Application.Current.TryFindResource("LeftClick") as string).ToLower())
                (sender as Border).ToolTip = (string)Application.Current.TryFindResource("LeftClickToolTip");
            else
            {
                if ((sender as Border).ToolTip == null || string.IsNullOrEmpty((sender as Border).ToolTip.ToString()) || ((!((sender as Border).ToolTip is TextBlock) || string.IsNullOrEmpty(((TextBlock)(sender as Border).ToolTip).Text)) && (!((sender as Border).ToolTip is string) || ((sender as Border).ToolTip as string).ToLower() == (Application.Current.TryFindResource("LeftClickToolTip") as string).ToLower())))
                    e.Handled = true;
            }
        }
        /// <summary>
        /// Switches the selected profile to the one with the given id, running on the application
        /// dispatcher; Invoke waits until the delegate completes. The profile is looked up in the
        /// device model of this control's DataContext, but the new wrapper is assigned to both
        /// SelectedProfile properties of the argument. The id must be in that list, since
        /// ProfileModel is read directly.
        /// </summary>
        public void SetProfileOnProfileChangeMapping(Guid profileID, object datacontext)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var ProfileModel = ((DeathAdderEliteVM)DataContext).GetDeathAdderElite.GetProfileList.FirstOrDefault(p => p.DeviceProfile.ProfileId == profileID);

                // A fresh wrapper is built around the found DeviceProfile, and ProfileModel itself
                // is not reused; both properties then refer to this one new instance.
                DeathAdderEliteProfile model = new DeathAdderEliteProfile()
                {
                    DeviceProfile = ProfileModel.DeviceProfile as Contract.Common.Profile,
                    ProfileNameLocal = ProfileModel.DeviceProfile.Name
                };

                ((DeathAdderEliteVM)datacontext).GetDeathAdderElite.SelectedProfile = model;
                ((DeathAdderEliteVM)datacontext).SelectedProfile = model;
            });
        }
        #endregion
    }
}
