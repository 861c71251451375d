// Stand-in for the desktop app's plug-in contract (Ixtelin.Synapse3.Configurator.Plugins): what the host calls on a device view.
using System.Windows.Controls;
using System.Windows.Threading;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.Configurator.Plugins
{
    public interface IRzConfiguratorPlugin
    {
        string AppPath { get; set; }

        UserControl GetUiContent();

        ICustomizeView GetCustomizeView();

        Dispatcher GetDispatcher();

        void OnPluginStart();

        void OnPluginStop();

        void OnPluginStateChanged(bool isMaximized, TabControl objtab);
    }
}
