/*
 * Starts the storyboard keyed AnimateMouse whenever this control raises Loaded, so the animation
 * begins once the control appears.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseClick_LeftHand.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseClick_LeftHand : UserControl
    {
        public AnimationMouseClick_LeftHand()
        {
            InitializeComponent();
            this.Loaded += AnimationMouseClick_Loaded;
        }

        /// <summary>
        /// Each Loaded event calls Begin again, so removing the control and adding it back restarts
        /// the animation from the beginning.
        /// </summary>
        private void AnimationMouseClick_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
