// Stand-in for the desktop app's device view model (Ixtelin.Synapse3.Advanced.ViewModel.DeathAdderEliteVM).
using System.Collections.ObjectModel;
using System.Windows;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.Advanced.ViewModel
{
    public class DeathAdderEliteVM : NotifyModel
    {
        private readonly FrameworkElement _busyAnimation;
        private bool _updateBindings;
        private DeathAdderEliteProfile _selectedProfile;

        /// <summary>
        /// busyAnimation is the customize tab's busy indicator; the macro-mode view has none and
        /// passes null.
        /// </summary>
        public DeathAdderEliteVM(FrameworkElement busyAnimation)
        {
            _busyAnimation = busyAnimation;
        }

        /// <summary>Set to true to ask the views to refresh their bindings.</summary>
        public bool UpdateBindings { get => _updateBindings; set => Set(ref _updateBindings, value); }

        public DeathAdderEliteModel GetDeathAdderElite { get; } = new DeathAdderEliteModel();

        public DeathAdderEliteProfile SelectedProfile { get => _selectedProfile; set => Set(ref _selectedProfile, value); }

        public ObservableCollection<DeathAdderEliteProfile> GetProfileList => GetDeathAdderElite.GetProfileList;

        /// <summary>
        /// Makes the selected profile's sensitivity stages the ones the performance tab shows. The
        /// stand-in has no stage data of its own: it hands the views the selected profile's model.
        /// </summary>
        public void LoadNewMouseSensitivityStage()
        {
            SensitivityStages = GetDeathAdderElite.SelectedProfile?.GetSensitivityPollingRate;
        }

        private SensitivityPollingRateModel _sensitivityStages;

        public SensitivityPollingRateModel SensitivityStages { get => _sensitivityStages; private set => Set(ref _sensitivityStages, value); }
    }
}
