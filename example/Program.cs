/*
 * Runs the plugin once against a host held in memory, from the command line. The host serves as
 * both the application service and the behaviour service, and the plugin registers under the GUID
 * of its PluginInfo attribute. The /from: and /invoke: arguments become plugin properties. Every
 * other argument becomes a library item, filed under the event of its folder, and is added both to
 * the tray and to the run's targets. After the run, the tray is printed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Cyrofen.GoldenGate.Core;
using Cyrofen.GoldenGate.Host;
using Cyrofen.GoldenGate.PluginCommon;

namespace Cyrofen.GoldenGate.PSPClassic.Example
{
    /// <summary>
    /// Does the host application's part with the stand-in host: loads, initialises and executes the plugin.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the plugin on the image files of the arguments.
        /// </summary>
        /// <param name="args">/from:GUID, /invoke:GUID and image files.</param>
        [STAThread]
        public static void Main(string[] args)
        {
            Trace.Listeners.Add(new ConsoleTraceListener());

            InMemoryHost host = new InMemoryHost();
            ServiceContainer services = new ServiceContainer();
            // One host object answers both service types, so the plugin sees a single shared
            // state.
            services.AddService(typeof(IAppService), host);
            services.AddService(typeof(IAppBehavior), host);
            PSPClassicPlugin plugin = new PSPClassicPlugin();
            host.RegisterPlugin(plugin);
            if (!plugin.Initialize(services))
            {
                Console.WriteLine("The plugin refused the host's services.");
                return;
            }
            Console.WriteLine(plugin.Title);

            List<IMediaBase> targets = new List<IMediaBase>();
            foreach (string arg in args)
            {
                if (arg.StartsWith("/from:"))
                {
                    // The indexer overwrites, so the last /from: or /invoke: argument wins.
                    plugin.Properties[PSPClassicPlugin.Prop_InvokedFrom] = arg.Substring("/from:".Length);
                }
                else if (arg.StartsWith("/invoke:"))
                {
                    plugin.Properties[PSPClassicPlugin.Prop_InvokePlugin] = arg.Substring("/invoke:".Length);
                }
                else
                {
                    // Relative paths resolve against the current directory. Events match their
                    // folder without regard to case, so a.png and B.PNG in one folder share an
                    // event and get ids 1 and 2.
                    string path = Path.GetFullPath(arg);
                    string folder = Path.GetDirectoryName(path);
                    IMediaEvent mediaEvent = MediaLibraryHelper.GetMediaEventByUri(host.MediaLibrary, folder);
                    if (mediaEvent == null)
                    {
                        mediaEvent = host.MediaLibrary.CreateEvent(folder);
                        host.MediaLibrary.AddEvent(mediaEvent);
                    }
                    // A file named twice gets a second item with a new id.
                    IMediaItem item = mediaEvent.AddMediaItem(path);
                    host.WorkspaceController.MediaTrayItemCollection.Add(item);
                    targets.Add(item);
                }
            }

            // The plugin hides the main window while the editor runs and shows it again on return.
            CreateMainWindow();
            // No plugin is running yet, so the sender is null. The host removes the plugin from
            // its running list before it calls OnAbort or OnComplete.
            host.ExecuteExternalPlugin(plugin, ExecutePurpose.Unknown, targets,
                new ExternalPluginCallback(OnAbort), new ExternalPluginCallback(OnComplete));

            // This listing runs after Execute returns and includes whatever the plugin put in the
            // tray.
            foreach (IMediaItem item in host.WorkspaceController.MediaTrayItemCollection)
            {
                Console.WriteLine("Tray: " + item.Uri);
            }
        }

        /// <summary>
        /// Creates the WPF application and its main window.
        /// </summary>
        private static void CreateMainWindow()
        {
            // Application.Current.MainWindow must exist before the plugin executes.
            Application application = new Application();
            application.MainWindow = new Window();
        }

        private static void OnAbort(IMediaPlugin plugin)
        {
            Console.WriteLine("The plugin aborted.");
        }

        private static void OnComplete(IMediaPlugin plugin)
        {
            Console.WriteLine("The plugin completed.");
        }
    }
}
