/*
 * Plays the AnimateMouse storyboard when this control has loaded, through a Loaded handler that
 * the constructor wires up after building the XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseClickAndHold_LeftHand.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseClickAndHold_LeftHand : UserControl
    {
        public AnimationMouseClickAndHold_LeftHand()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// The key is resolved only now, at load time, so a resource provided by an ancestor
        /// element is found as well as one in this control's own resources.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
