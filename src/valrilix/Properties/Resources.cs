namespace valrilix.Properties
{
    /// <summary>
    /// The add-in's embedded resources.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The settings dialog's logo (a blank placeholder image).
        /// </summary>
        internal static System.Drawing.Bitmap logo
        {
            get
            {
                return new System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("valrilix.Properties.logo.png"));
            }
        }
    }
}
