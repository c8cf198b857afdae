using System.Windows.Forms;

namespace valrilix
{
    /// <summary>
    /// The property filter dialog opened by the (hidden) "Setup Filter..." button.
    /// </summary>
    public class PropertyFilterForm : Form
    {
    }
}
