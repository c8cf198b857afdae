using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using valrilix;
using Xunit;

namespace valrilix.Tests
{
    public class SettingsTests
    {
        static Exception s_failure;

        /// <summary>
        /// Runs the action on the open dialog of the given type once the message loop runs; a
        /// failure is kept in s_failure.
        /// </summary>
        static void WhenOpen<T>(Action<T> action) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps polling while the modal
            // dialog's own message loop blocks the caller.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                T form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault();
                if (form == null) return;
                // Stopped before the action, since a modal dialog opened inside it pumps messages
                // and would tick this timer again.
                timer.Stop();
                try
                {
                    action(form);
                }
                catch (Exception failure)
                {
                    // Only the first failure is kept; later ones would hide the root cause.
                    s_failure = s_failure ?? failure;
                }
                finally
                {
                    // Closing even after a failure ends the modal loop, so the test cannot hang.
                    form.Close();
                }
            };
            timer.Start();
        }

        [Fact]
        public void SettingsPluginShowsStoresAndGreysOutTheOptions()
        {
            ExportTests.SetOptions(wireframe: true, limit: 7);
            string about = null;
            bool[] enabled = null;
            WhenOpen<ExportSettingsForm>(form =>
            {
                Func<string, CheckBox> check = name => (CheckBox)form.Controls[name];
                Assert.True(check("exportWireframe3DObjectsCheckbox").Checked);
                Assert.False(check("exportHidden3DObjectsCheckbox").Checked);
                Assert.Equal(7, ((NumericUpDown)form.Controls["limit3DObjectTreeNumber"]).Value);

                check("exportHidden3DObjectsCheckbox").Checked = true;
                ((NumericUpDown)form.Controls["limit3DObjectTreeNumber"]).Value = 3;
                check("exportTasksCheckbox").Checked = true;
                enabled = new[] { "buildResourcesCheckbox", "breakLastGroup3DObjectCheckbox", "optimizeForSynchronizationCheckbox", "limit3DObjectTreeNumber", "exportPropertiesCheckbox" }
                    .Select(name => form.Controls[name].Enabled).ToArray();

                // Registered before the click, because PerformClick blocks until the about box
                // closes.
                WhenOpen<AboutBox>(box => about = string.Join("|", box.Controls.OfType<Label>().Select(l => l.Text)));
                ((Button)form.Controls["aboutButton"]).PerformClick();
                ((Button)form.Controls["okButton"]).PerformClick();
            });
            // Cleared so a failure from an earlier test cannot fail this one.
            s_failure = null;
            Assert.Equal(0, new CGarsatoPluginSettings().Execute());
            Assert.Null(s_failure);

            Assert.True(CNavisworksConfig.ExportHidden3DObjects);
            Assert.True(CNavisworksConfig.ExportTasks);
            Assert.Equal(3, CNavisworksConfig.Limit3DObjectTreeValue);
            Assert.Equal(new[] { false, false, false, false, true }, enabled);
            Assert.Equal("Garsato Navisworks Export|Version 1.0.0.0|Copyright © valrilix|valrilix", about);
        }

        const string Group = @"SOFTWARE\Synchro\Navisworks";

        static void SetAsFirstAccess()
        {
            CNavisworksConfig.GenerateUIDs = true;
            CNavisworksConfig.BreakLastGroup3DObject = false;
        }

        static void ReadBack()
        {
            AppDomain.CurrentDomain.SetData("read", new[] { CNavisworksConfig.GenerateUIDs, CNavisworksConfig.BreakLastGroup3DObject });
        }

        /// <summary>
        /// Runs the method as a new run of the add-in, with its own static state.
        /// </summary>
        static object Run(CrossAppDomainDelegate method)
        {
            // A fresh domain gets fresh static state; reusing the setup lets it load the same
            // assemblies.
            AppDomain domain = AppDomain.CreateDomain("run", null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(method);
            // Read before Unload, after which the domain's data is gone.
            object read = domain.GetData("read");
            AppDomain.Unload(domain);
            return read;
        }

        [Fact]
        public void OptionsHaveDefaultsClampTheLimitAndPersistFromRunToRun()
        {
            // Deleting the group makes the getters fall back to defaults; false avoids throwing
            // when it is absent.
            Registry.CurrentUser.DeleteSubKeyTree(Group, false);
            Assert.Equal(new[] { false, false, true, false, false, false, true, false, false },
                new[] { CNavisworksConfig.ExportHidden3DObjects, CNavisworksConfig.ExportWireframeObjects, CNavisworksConfig.ExportProperties,
                    CNavisworksConfig.Export3DSets, CNavisworksConfig.ExportTasks, CNavisworksConfig.BuildResources,
                    CNavisworksConfig.BreakLastGroup3DObject, CNavisworksConfig.OptimizeForSynchronization, CNavisworksConfig.GenerateUIDs });
            Assert.Equal(0, CNavisworksConfig.Limit3DObjectTreeValue);
            CNavisworksConfig.Limit3DObjectTreeValue = -5;
            Assert.Equal(0, CNavisworksConfig.Limit3DObjectTreeValue);

            // A run whose first access is a setter stores the value in the option group.
            Run(SetAsFirstAccess);
            // BreakLastGroup3DObject defaults to true, so false here proves the setter's value was
            // stored.
            Assert.Equal(new[] { true, false }, Run(ReadBack));
        }
    }
}
