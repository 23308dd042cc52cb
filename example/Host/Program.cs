/*
 * Enables visual styles, loads the extension assembly from the application's base folder, and runs
 * the message loop on what ExtensionHost.Start returns for it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Rennovel.Framework.Getway;

namespace Host
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            string extension = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rennovel.Gescom.RenriBex.dll");
            Application.Run(ExtensionHost.Start(Assembly.LoadFrom(extension)));
        }
    }
}
