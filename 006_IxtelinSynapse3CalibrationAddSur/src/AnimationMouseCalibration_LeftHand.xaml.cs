/*
 * Runs the AnimateMouse storyboard when this control loads, with the handler attached in the
 * constructor so the animation needs no call from outside.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseCalibration_LeftHand.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseCalibration_LeftHand : UserControl
    {
        public AnimationMouseCalibration_LeftHand()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// Loaded can fire again when the control is taken out of the visual tree and put back, and
        /// each time Begin starts the animation over.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
