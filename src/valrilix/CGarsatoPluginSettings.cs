using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using System.Windows.Forms;

namespace valrilix
{
    // -----------------------------------------------------------
    // CGarsatoPluginSettings Class
    // -----------------------------------------------------------
    [Plugin("valrilix.CGarsatoPluginSettings", "SYN4",
       ToolTip = "Garsato Integration Plugin Settings",
       DisplayName = "Garsato Plugin Setting")]
    [AddInPlugin(AddInLocation.AddIn, CanToggle = true, LoadForCanExecute = true,
        CallCanExecute = CallCanExecute.DocumentNotClear,
     Icon = "Resources\\sp_settings16.bmp", LargeIcon = "Resources\\sp_settings32.bmp",
     Shortcut = "", ShortcutWindowTypes = "")]
    public class CGarsatoPluginSettings : AddInPlugin
    {
        // -------------------------------------------------------
        // Execute
        // - Called to execute the plugin when it's invoked in the UI.
        // -------------------------------------------------------
        public override int Execute(params string[] cmd)
        {
            // The main window is passed as owner so that CenterParent has a parent to centre on
            // and the dialog stays modal over the viewer.
            IWin32Window win = Autodesk.Navisworks.Api.Application.Gui.MainWindow;
            using (ExportSettingsForm formSettings = new ExportSettingsForm { StartPosition = FormStartPosition.CenterParent })
            {
                // ShowDialog blocks until the form closes; each option is stored as it changes, so
                // its result is ignored and nothing is read back from it.
                formSettings.ShowDialog(win);
            }

            // Zero is returned whatever the dialog result, so the command always reports success
            // to the host.
            return 0;
        }
    }
}
