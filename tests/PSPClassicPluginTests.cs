using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Cyrofen.GoldenGate.Core;
using Cyrofen.GoldenGate.Host;
using Cyrofen.GoldenGate.PluginCommon;
using Xunit;

namespace Cyrofen.GoldenGate.PSPClassic.Tests
{
    /// <summary>
    /// The plugin, driven as the host drives it, through the stand-in host.
    /// </summary>
    public class PSPClassicPluginTests
    {
        private static readonly Guid PSPClassicGuid = new Guid("A4C9AE3F-0FEF-4682-A0C5-F6217CD2A9FA");
        private bool _aborted;

        /// <summary>
        /// The plugin registers under its GUID in the Data category and shows the title of its resources.
        /// </summary>
        [Fact]
        public void LoadRegistersUnderItsGuidWithTheResourceTitle()
        {
            InMemoryHost host = new InMemoryHost();
            PSPClassicPlugin plugin = new PSPClassicPlugin();
            host.RegisterPlugin(plugin);

            PluginInfoAttribute info = (PluginInfoAttribute)Attribute.GetCustomAttribute(typeof(PSPClassicPlugin), typeof(PluginInfoAttribute));
            Assert.Equal("Data", info.Category);
            Assert.Same(plugin, host.LookupPluginByGuid(PSPClassicGuid));
            Assert.Equal("PSP Classic", plugin.Title);
        }

        /// <summary>
        /// Initialising refuses without IAppBehavior and succeeds with both services.
        /// </summary>
        [Fact]
        public void InitializeNeedsAppServiceAndAppBehavior()
        {
            InMemoryHost host = new InMemoryHost();
            ServiceContainer services = new ServiceContainer();
            services.AddService(typeof(IAppService), host);
            PSPClassicPlugin plugin = new PSPClassicPlugin();

            Assert.False(plugin.Initialize(services));
            services.AddService(typeof(IAppBehavior), host);
            Assert.True(plugin.Initialize(services));
        }

        /// <summary>
        /// With an unknown sender and no invoke property the plugin leaves and goes no further;
        /// a resume that arrives while it leaves is ignored.
        /// </summary>
        [Fact]
        public void UnknownSenderLeavesAndIgnoresTheResume()
        {
            InMemoryHost host = new InMemoryHost();
            ServiceContainer services = new ServiceContainer();
            services.AddService(typeof(IAppService), host);
            services.AddService(typeof(IAppBehavior), host);
            PSPClassicPlugin plugin = new PSPClassicPlugin();
            Assert.True(plugin.Initialize(services));
            MediaItem trayItem = new MediaItem("tray.jpg");
            host.WorkspaceController.MediaTrayItemCollection.Add(trayItem);
            host.AppProperties["MediaOrganizer.InvokeImageEditFromLibrary"] = true;
            // The Flickr plugin: neither the organizer, ImageExpress Fix nor the editor.
            plugin.Properties[PSPClassicPlugin.Prop_InvokedFrom] = "EA7B772A-BC2F-42ef-AEAB-0A5DD46888A8";

            host.ExecuteExternalPlugin(plugin, ExecutePurpose.Unknown, new List<IMediaBase>(),
                new ExternalPluginCallback(OnAbort), null);

            Assert.True(_aborted);
            Assert.False(host.AppProperties.Contains("MediaOrganizer.InvokeImageEditFromLibrary"));

            List<IMediaBase> results = new List<IMediaBase>();
            results.Add(new MediaItem("edited.jpg"));
            plugin.ExecuteCustomizedCommand(host, new PluginCommandEventArgs(PluginCommandEventArgs.PluginResumed, results));
            Assert.Same(trayItem, Assert.Single(host.WorkspaceController.MediaTrayItemCollection));
        }

        private void OnAbort(IMediaPlugin plugin)
        {
            _aborted = true;
        }
    }
}
