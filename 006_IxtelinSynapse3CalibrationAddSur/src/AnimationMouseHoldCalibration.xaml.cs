/*
 * Runs the AnimateMouse storyboard from this control's Loaded event, so the animation starts when
 * the control enters the visual tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseHoldCalibration.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseHoldCalibration : UserControl
    {
        public AnimationMouseHoldCalibration()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// FindResource throws when the AnimateMouse key cannot be found, and the cast fails if the
        /// resource under that key is not a Storyboard.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
