/*
 * Starts the storyboard resource keyed AnimateMouse each time this control raises its Loaded
 * event, so the animation runs as soon as the control is shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseCalibration.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseCalibration : UserControl
    {
        public AnimationMouseCalibration()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// FindResource looks in this control, then its ancestors, then application resources, and
        /// throws if no AnimateMouse key is found; the cast throws if that resource is not a
        /// Storyboard.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
