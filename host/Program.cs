// Example host, a stand-in for the Navisworks host program: opens a document and starts a plug-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;

namespace Host
{
    /// <summary>
    /// Host &lt;document.xml&gt; &lt;plug-in name&gt; [arguments]: opens the document, makes it the
    /// active one, runs the add-in plug-in of that [Plugin] name and exits with its result.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Host <document.xml> <plug-in name> [arguments]");
                return 2;
            }

            Application.ActiveDocument = Document.Open(args[0]);

            AddInPlugin plugin = FindPlugin(args[1]);
            if (plugin == null)
            {
                Console.Error.WriteLine("no add-in plug-in named " + args[1]);
                return 2;
            }
            return plugin.Execute(args.Skip(2).ToArray());
        }

        /// <summary>
        /// Looks through the assemblies beside the host for an AddInPlugin whose [Plugin] name is
        /// the one given.
        /// </summary>
        private static AddInPlugin FindPlugin(string name)
        {
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                foreach (Type type in GetTypes(file))
                {
                    PluginAttribute attribute = type.GetCustomAttribute<PluginAttribute>();
                    if (attribute != null && attribute.Name == name && typeof(AddInPlugin).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        return (AddInPlugin)Activator.CreateInstance(type);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The types of an assembly file that load; none for a file that is no assembly.
        /// </summary>
        private static Type[] GetTypes(string file)
        {
            try
            {
                return Assembly.LoadFrom(file).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
            catch (BadImageFormatException)
            {
                return new Type[0];
            }
        }
    }
}
