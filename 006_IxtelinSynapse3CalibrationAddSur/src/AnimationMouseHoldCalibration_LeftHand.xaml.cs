/*
 * Begins the storyboard resource AnimateMouse when this control loads, through a Loaded handler
 * that the constructor attaches once InitializeComponent has run.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseHoldCalibration_LeftHand.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseHoldCalibration_LeftHand : UserControl
    {
        public AnimationMouseHoldCalibration_LeftHand()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// The lookup happens on Loaded rather than in the constructor, so resources provided by
        /// the parent elements this control is placed in can also satisfy the key.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
