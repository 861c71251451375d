// Stand-in for the desktop app's feature controls that 004 places on its Performance and Lighting tabs
// (brightness, lighting, lighting effects, polling rate).
using System.Windows.Controls;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>A feature control shows the settings model it is given as DataContext.</summary>
    public abstract class FeatureControl : UserControl
    {
        /// <summary>Loads the control from its DataContext; may be called off the UI thread.</summary>
        public void OnLoad()
        {
            Dispatcher.Invoke(() => Content = DataContext);
        }
    }

    public class BrightnessControl : FeatureControl
    {
    }

    public class LightingControl : FeatureControl
    {
    }

    public class PollingRateControl : FeatureControl
    {
    }

    public class LightingEffectsControl : FeatureControl
    {
        /// <summary>Shows the effects again in the new language.</summary>
        public void UtilityFunctions_LanguageChanged()
        {
            OnLoad();
        }
    }
}
