/*
 * Initializes the Cocoa application through MonoMac, then enables Windows Forms visual styles and
 * runs a LauncherForm as the main window.
 */
using System;
using System.Windows.Forms;

using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;

namespace launcher {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
			NSApplication.Init ();
			NSApplication.Main (args);
			NSApplication nsApp = NSApplication.SharedApplication;

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new LauncherForm());
        }
    }
}
