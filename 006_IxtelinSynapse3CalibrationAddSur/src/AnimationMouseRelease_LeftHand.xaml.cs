/*
 * Plays the storyboard keyed AnimateMouse whenever this control raises Loaded, with the handler
 * attached in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseRelease_LeftHand.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseRelease_LeftHand : UserControl
    {
        public AnimationMouseRelease_LeftHand()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseCalibration_Loaded;
        }

        /// <summary>
        /// FindResource searches this control, its ancestors and the application resources, and
        /// throws if AnimateMouse is in none of them; the cast requires a Storyboard.
        /// </summary>
        private void AnimationMouseCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
