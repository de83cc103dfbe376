using System;
using System.ComponentModel.Design;
using Cyrofen.GoldenGate.Host;
using Cyrofen.GoldenGate.PluginCommon;
using Xunit;

namespace Cyrofen.GoldenGate.PSPClassic.Tests
{
    /// <summary>
    /// The plugin's jobs, driven as the host drives them, through the stand-in host.
    /// </summary>
    public class PSPClassicPluginTests
    {
        private static readonly Guid PSPClassicGuid = new Guid("A4C9AE3F-0FEF-4682-A0C5-F6217CD2A9FA");

        /// <summary>
        /// Job 1: the plugin registers under its GUID in the Data category and shows the title of its resources.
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
        /// Job 2: initialising refuses without IAppBehavior and succeeds with both services.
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
    }
}
