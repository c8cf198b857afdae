// Stand-in for the Navisworks host program: the plug-in base classes and attributes that the host
// finds plug-ins by.
using System;

namespace Autodesk.Navisworks.Api.Plugins
{
    /// <summary>
    /// Where an add-in's command is shown in the host's user interface.
    /// </summary>
    public enum AddInLocation
    {
        AddIn,
    }

    /// <summary>
    /// When the host asks a plug-in whether it can run.
    /// </summary>
    public enum CallCanExecute
    {
        DocumentNotClear,
    }

    /// <summary>
    /// Names a plug-in: the host finds it by Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId)
        {
            Name = name;
            DeveloperId = developerId;
        }

        public string Name { get; private set; }

        public string DeveloperId { get; private set; }

        public string ToolTip { get; set; }

        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Describes how the host shows an add-in plug-in's command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AddInPluginAttribute : Attribute
    {
        public AddInPluginAttribute(AddInLocation location)
        {
            Location = location;
        }

        public AddInLocation Location { get; private set; }

        public bool CanToggle { get; set; }

        public bool LoadForCanExecute { get; set; }

        public CallCanExecute CallCanExecute { get; set; }

        public string Icon { get; set; }

        public string LargeIcon { get; set; }

        public string Shortcut { get; set; }

        public string ShortcutWindowTypes { get; set; }
    }

    /// <summary>
    /// The base of every plug-in.
    /// </summary>
    public abstract class Plugin
    {
    }

    /// <summary>
    /// A plug-in that the host runs as a command.
    /// </summary>
    public abstract class AddInPlugin : Plugin
    {
        /// <summary>
        /// Runs the command with the host's arguments; the result is the host's exit code.
        /// </summary>
        public abstract int Execute(params string[] parameters);
    }
}
