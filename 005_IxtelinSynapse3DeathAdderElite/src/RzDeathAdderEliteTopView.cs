using System.Windows.Controls;
using System.Windows.Threading;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Configurator.Plugins;

namespace Ixtelin.Synapse3.DeathAdderElite
{
    /**
     * <summary>
     * DeathAdderElite top view, responsible of rebuild and control plugin logic
     * </summary>
     */
    public class RzDeathAdderEliteTopView : IRzConfiguratorPlugin
    {
        // Panel instance
        private DeathAdderEliteTopViewControl _Panel = null;

        /// <summary>
        /// Set by the host; nothing in this class reads it.
        /// </summary>
        public string AppPath { get; set; }

        /**
        * <summary>
        * Default constructor
        * </summary>
        */
        public RzDeathAdderEliteTopView()
        {
            // The panel is created once per plugin instance, and GetUiContent and GetDispatcher
            // always hand back this same object, never a fresh one.
            _Panel = new DeathAdderEliteTopViewControl();
        }

        /**
        * <summary>
        * Get user interface content of the view
        * </summary>
        * 
        * <returns>
        * User Control object
        * </returns>
        */
        public UserControl GetUiContent()
        {
            return _Panel;
        }

        /**
        * <summary>
        * Get CustomizeView of the view
        * </summary>
        * 
        * <returns>
        * CustomizeView object
        * </returns>
        */
        public ICustomizeView GetCustomizeView()
        {
            // This plugin has no customize view; the host receives null here and has to handle
            // that case.
            return null;
        }

        /**
        * <summary>
        * Get main dispatcher of the view
        * </summary>
        * 
        * <returns>
        * Dispatcher object
        * </returns>
        */
        public Dispatcher GetDispatcher()
        {
            // Reads the Dispatcher of the panel built in the constructor, so callers marshal work
            // onto the thread that created that control; the plugin has to be constructed on the
            // UI thread that will host the panel.
            return _Panel.Dispatcher;
        }

        /**
        * <summary>
        * This function get called when the window is activated.
        * This function represent the start state of the plugin
        * </summary>
        */
        public void OnPluginStart()
        {

        }

        /**
        * <summary>
        * This function get called when the window is deactivated.
        * This function represent the end state of the plugin
        * </summary>
        */
        public void OnPluginStop()
        {

        }

        /**
        * <summary>
        * This function get called when the window size state is changed
        * </summary>
        * 
        * <param name="isMaximized">
        * Boolean value if the window is changed to maximized/not maximized
        * </param>
        * 
        * <param name="objtab">
        * Current TabControl in this screen
        * </param>
        */
        public void OnPluginStateChanged(bool isMaximized, TabControl objtab)
        {

        }
    }
}
