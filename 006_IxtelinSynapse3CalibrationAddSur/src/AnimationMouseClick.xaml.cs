/*
 * Starts the AnimateMouse storyboard from the Loaded event, so the animation plays whenever this
 * control enters the visual tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CalibrationAddSurfacePopUp
{
    /// <summary>
    /// AnimationMouseClick.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationMouseClick : UserControl
    {
        public AnimationMouseClick()
        {
            InitializeComponent();
            // The handler is hooked up after InitializeComponent, so the XAML content and its
            // resources exist by the time the storyboard is looked up.
            this.Loaded += AnimationMouseClick_Loaded;
        }

        private void AnimationMouseClick_Loaded(object sender, RoutedEventArgs e)
        {
            var storyBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimateMouse");
            storyBoard.Begin();
        }
    }
}
