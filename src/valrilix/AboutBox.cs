using System.Reflection;
using System.Windows.Forms;

namespace valrilix
{
    /// <summary>
    /// About dialog: shows the add-in's title, version, copyright and company, read from the
    /// assembly's attributes.
    /// </summary>
    public class AboutBox : Form
    {
        private Label titleLabel;
        private Label versionLabel;
        private Label copyrightLabel;
        private Label companyLabel;
        private Button okButton;

        public AboutBox()
        {
            // Must run first, since it creates the labels the next lines fill.
            InitializeComponent();

            Assembly assembly = typeof(AboutBox).Assembly;
            // Each of the three attributes must be present, or the constructor throws.
            titleLabel.Text = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            versionLabel.Text = "Version " + assembly.GetName().Version;
            copyrightLabel.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
            companyLabel.Text = assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
            Text = "About " + titleLabel.Text;
        }

        private void InitializeComponent()
        {
            titleLabel = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 12) };
            versionLabel = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 36) };
            copyrightLabel = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 60) };
            companyLabel = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 84) };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(163, 112), Size = new System.Drawing.Size(75, 23) };
            Controls.AddRange(new Control[] { titleLabel, versionLabel, copyrightLabel, companyLabel, okButton });
            AcceptButton = okButton;
            ClientSize = new System.Drawing.Size(250, 147);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutBox";
        }
    }
}
