// Stand-in for the Navisworks host program: the application object, its main window and its
// progress display.
using System;
using System.Windows.Forms;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// The running host: the active document, the main window and a progress display that prints
    /// on the console.
    /// </summary>
    public static class Application
    {
        private static Progress m_progress;

        /// <summary>
        /// The document that plug-ins work on; the host sets it after opening the document.
        /// </summary>
        public static Document ActiveDocument { get; set; }

        /// <summary>
        /// Starts a progress display with a title and prints "title...".
        /// </summary>
        public static Progress BeginProgress(string title)
        {
            m_progress = new Progress(title);
            Console.WriteLine(title + "...");
            return m_progress;
        }

        /// <summary>
        /// Ends the current progress display and prints "title done".
        /// </summary>
        public static void EndProgress()
        {
            if (m_progress == null) return;
            Console.WriteLine(m_progress.Title + " done");
            m_progress = null;
        }

        /// <summary>
        /// The host's user interface: the main window that owns a plug-in's dialogs.
        /// </summary>
        public static class Gui
        {
            /// <summary>
            /// The owner of dialogs; null when the host has no window (a command-line run).
            /// </summary>
            public static IWin32Window MainWindow { get; set; }
        }
    }

    /// <summary>
    /// A progress display started by Application.BeginProgress; prints each whole percent once.
    /// </summary>
    public class Progress
    {
        private int m_lastPercent = -1;

        public Progress(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }

        /// <summary>
        /// Shows a fraction from 0 to 1, e.g. 0.5 prints "title 50%"; returns true to go on (the
        /// stand-in has no cancel button).
        /// </summary>
        public bool Update(double fraction)
        {
            int percent = (int)(Math.Max(0.0, Math.Min(1.0, fraction)) * 100.0);
            if (percent != m_lastPercent)
            {
                m_lastPercent = percent;
                Console.WriteLine(Title + " " + percent + "%");
            }
            return true;
        }
    }
}
