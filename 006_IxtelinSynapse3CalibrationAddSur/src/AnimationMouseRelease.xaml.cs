/*
 * Starts the AnimateMouse storyboard each time this control is loaded, so the animation plays
 * without any call from the hosting code.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseRelease.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseRelease : UserControl
    {
        public AnimationMouseRelease()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// Loaded may fire more than once during the control's lifetime, and every call to Begin
        /// here starts the animation again from the beginning.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
