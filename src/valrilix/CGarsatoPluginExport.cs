/*
 * Exports the active document to a project file through CNavisworksImport. The file name comes
 * from the first argument or, when there is none, from a save dialog. The importer is configured
 * from CNavisworksConfig settings before SaveSPFile runs. Its messages, gathered in a shared log
 * list, are reported with the outcome to the console or a message box. Execute returns 0 on
 * success and 1 on a failed save or a cancelled dialog.
 */
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using System.Windows.Forms;

namespace valrilix
{
    // -----------------------------------------------------------
    // CGarsatoPluginExport Class
    // -----------------------------------------------------------
    [Plugin("valrilix.CGarsatoPluginExport", "SYN4",
       ToolTip = "Export the document to a Garsato project",
       DisplayName = "Garsato Export")]
    [AddInPlugin(AddInLocation.AddIn, CanToggle = true, LoadForCanExecute = true,
        CallCanExecute = CallCanExecute.DocumentNotClear,
     Shortcut = "", ShortcutWindowTypes = "")]
    public class CGarsatoPluginExport : AddInPlugin
    {
        // -------------------------------------------------------
        // Execute
        // - Called to export the active document; cmd[0], when given, is the file to write.
        // -------------------------------------------------------
        public override int Execute(params string[] cmd)
        {
            // The host's main window owns the save dialog and the message box.
            IWin32Window win = Autodesk.Navisworks.Api.Application.Gui.MainWindow;
            // A null or empty argument list means an interactive run. Any first argument, even an
            // empty string, is taken as the output file.
            bool fromCommandLine = cmd != null && cmd.Length > 0;
            string fileName;
            if (fromCommandLine)
            {
                fileName = cmd[0];
            }
            else
            {
                SaveFileDialog dialog = new SaveFileDialog { Filter = "Garsato project (*.sp)|*.sp|All files (*.*)|*.*", DefaultExt = "sp" };
                // Cancelling returns 1, the same code as a failed save, and shows no message.
                if (dialog.ShowDialog(win) != DialogResult.OK) return 1;
                fileName = dialog.FileName;
            }

            List<string> log = new List<string>();
            // The importer appends its messages to log while it runs; the outcome line is later
            // inserted before them.
            CNavisworksImport import = new CNavisworksImport(new CNaviswroksImportProgress(), log);
            import.SetProcessHiddenEntities(CNavisworksConfig.ExportHidden3DObjects);
            import.SetProcessWireframe(CNavisworksConfig.ExportWireframeObjects);
            import.SetProcessMetaData(CNavisworksConfig.ExportProperties);
            import.SetProcess3DSets(CNavisworksConfig.Export3DSets);
            import.SetProcessTasks(CNavisworksConfig.ExportTasks);
            import.SetBreakLastGroup3DObject(CNavisworksConfig.BreakLastGroup3DObject);
            import.SetOptimizeForGarsatonization(CNavisworksConfig.OptimizeForSynchronization);
            import.SetGenerateUIDs(CNavisworksConfig.GenerateUIDs);
            import.SetBuildResources(CNavisworksConfig.BuildResources);
            import.SetLimit3DObjectTreeValue(CNavisworksConfig.Limit3DObjectTreeValue);

            bool saved = import.SaveSPFile(fileName);

            // The outcome goes to the console on a command-line run, else to a message box.
            log.Insert(0, (saved ? "Exported to " : "Export failed: ") + fileName);
            // When the importer reports generated UIDs, a reminder to save the document goes after
            // its messages.
            if (import.UIDPropertiesGenerated)
            {
                log.Add("New Garsato UIDs were written into the document: save the document to keep them.");
            }
            string message = string.Join(Environment.NewLine, log);
            if (fromCommandLine)
            {
                Console.WriteLine(message);
            }
            else
            {
                MessageBox.Show(win, message, "Garsato Export", MessageBoxButtons.OK, saved ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            }
            return saved ? 0 : 1;
        }
    }
}
