/*
 * Begins the storyboard resource named AnimateMouse once this control is loaded, and runs it again
 * on every later Loaded event.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseClickAndHold.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseClickAndHold : UserControl
    {
        public AnimationMouseClickAndHold()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// A missing AnimateMouse key makes FindResource throw here, so the resource must be
        /// reachable from this control or the application resources.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
