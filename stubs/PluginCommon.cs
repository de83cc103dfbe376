// Stand-in for the host application's plugin SDK (Cyrofen.GoldenGate.PluginCommon), which is not part of
// this project: only the members that the PSP Classic plugin calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrofen.GoldenGate.Core;
using Cyrofen.GoldenGate.SharedUI;

namespace Cyrofen.GoldenGate.PluginCommon
{
    #region Plugin registration
    /// <summary>
    /// Declares the category and the GUID under which a plugin class registers with the host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PluginInfoAttribute : Attribute
    {
        private string _category;
        private Guid _guid;

        /// <summary>
        /// Initializes a new instance of the PluginInfoAttribute class.
        /// </summary>
        /// <param name="category">The category of the plugin.</param>
        /// <param name="guid">The GUID of the plugin.</param>
        public PluginInfoAttribute(string category, string guid)
        {
            _category = category;
            _guid = new Guid(guid);
        }

        /// <summary>
        /// Gets the category of the plugin.
        /// </summary>
        public string Category
        {
            get { return _category; }
        }

        /// <summary>
        /// Gets the GUID of the plugin.
        /// </summary>
        public Guid Guid
        {
            get { return _guid; }
        }
    }

    /// <summary>
    /// Reads what a plugin class declares about itself.
    /// </summary>
    public static class PluginLoader
    {
        /// <summary>
        /// Gets the GUID that the PluginInfo attribute of the plugin's class declares.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns>The GUID of the plugin.</returns>
        public static Guid GetGuid(IMediaPlugin plugin)
        {
            PluginInfoAttribute info = (PluginInfoAttribute)Attribute.GetCustomAttribute(plugin.GetType(), typeof(PluginInfoAttribute));
            return info.Guid;
        }
    }
    #endregion

    #region Plugin
    /// <summary>
    /// Called by the host when a plugin that it executes aborts or completes.
    /// </summary>
    /// <param name="plugin">The plugin that aborted or completed.</param>
    public delegate void ExternalPluginCallback(IMediaPlugin plugin);

    /// <summary>
    /// Why the host executes a plugin.
    /// </summary>
    public enum ExecutePurpose
    {
        /// <summary>No particular purpose.</summary>
        Unknown
    }

    /// <summary>
    /// A plugin as the host sees it.
    /// </summary>
    public interface IMediaPlugin
    {
        /// <summary>
        /// Hands the plugin the host's services and initializes it.
        /// </summary>
        /// <param name="serviceContainer">The host's services.</param>
        /// <returns>False when the plugin cannot run with these services.</returns>
        bool Initialize(IServiceProvider serviceContainer);

        /// <summary>
        /// Runs the plugin on the targets.
        /// </summary>
        /// <param name="sender">The plugin that runs this one, or null.</param>
        /// <param name="purpose">Why the plugin runs.</param>
        /// <param name="targets">The media to work on.</param>
        /// <param name="abortCallback">Called when the plugin aborts.</param>
        /// <param name="completeCallback">Called when the plugin completes.</param>
        void Execute(IMediaPlugin sender, ExecutePurpose purpose, List<IMediaBase> targets,
            ExternalPluginCallback abortCallback, ExternalPluginCallback completeCallback);

        /// <summary>
        /// Tells whether the user must be asked before the plugin runs on the tray's items.
        /// </summary>
        /// <param name="items">The tray's items.</param>
        /// <param name="msg">The question; the plugin may replace it.</param>
        /// <returns>True when msg must be asked.</returns>
        bool IsFilterMsg(IMediaTrayCollection items, ref string msg);
    }

    /// <summary>
    /// The data of a command that the host sends to a running plugin.
    /// </summary>
    public class PluginCommandEventArgs : EventArgs
    {
        /// <summary>
        /// The command sent when the host returns to a plugin; the parameter is the list of results.
        /// </summary>
        public const string PluginResumed = "PluginResumed";

        private string _command;
        private object _parameter;

        /// <summary>
        /// Initializes a new instance of the PluginCommandEventArgs class.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The parameter of the command.</param>
        public PluginCommandEventArgs(string command, object parameter)
        {
            _command = command;
            _parameter = parameter;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public string Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Gets the parameter of the command.
        /// </summary>
        public object Parameter
        {
            get { return _parameter; }
        }
    }

    /// <summary>
    /// The base of plugins: carries the life cycle as the host drives it.
    /// </summary>
    public abstract class MediaPluginBase : IMediaPlugin
    {
        #region Protected fields
        /// <summary>
        /// The title of the plugin.
        /// </summary>
        protected string _title;

        /// <summary>
        /// The host's application service, set by CheckAppService.
        /// </summary>
        protected IAppService _appService;

        /// <summary>
        /// The host's services, handed in by Initialize.
        /// </summary>
        protected IServiceProvider _serviceContainer;
        #endregion

        #region Private fields
        private Dictionary<string, object> _properties = new Dictionary<string, object>();
        private List<IMediaBase> _targetMediaBases = new List<IMediaBase>();
        private IMediaPlugin _senderMediaPlugin;
        private ExternalPluginCallback _abortCallback;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the plugin.
        /// </summary>
        public string Title
        {
            get { return _title; }
        }

        /// <summary>
        /// Gets the properties that the host or other plugins put on the plugin.
        /// </summary>
        public Dictionary<string, object> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Gets the host's application service.
        /// </summary>
        protected IAppService AppService
        {
            get { return _appService; }
        }

        /// <summary>
        /// Gets the media of the current run.
        /// </summary>
        protected List<IMediaBase> TargetMediaBases
        {
            get { return _targetMediaBases; }
        }

        /// <summary>
        /// Gets the plugin that runs this one, or null.
        /// </summary>
        protected IMediaPlugin SenderMediaPlugin
        {
            get { return _senderMediaPlugin; }
        }
        #endregion

        #region Life cycle
        /// <summary>
        /// Keeps the host's services, then runs CheckAppService and InitializeCore.
        /// </summary>
        /// <param name="serviceContainer">The host's services.</param>
        /// <returns>False when either refuses.</returns>
        public bool Initialize(IServiceProvider serviceContainer)
        {
            _serviceContainer = serviceContainer;
            return CheckAppService() && InitializeCore();
        }

        /// <summary>
        /// Keeps the sender, the targets and the abort callback, then runs PrepareWorkspaceControl
        /// and OnExecuteCore.
        /// </summary>
        /// <param name="sender">The plugin that runs this one, or null.</param>
        /// <param name="purpose">Why the plugin runs.</param>
        /// <param name="targets">The media to work on.</param>
        /// <param name="abortCallback">Called by Abort.</param>
        /// <param name="completeCallback">Called when the plugin completes, which no plugin here does.</param>
        public void Execute(IMediaPlugin sender, ExecutePurpose purpose, List<IMediaBase> targets,
            ExternalPluginCallback abortCallback, ExternalPluginCallback completeCallback)
        {
            _senderMediaPlugin = sender;
            _targetMediaBases = new List<IMediaBase>(targets);
            _abortCallback = abortCallback;
            PrepareWorkspaceControl(_appService.WorkspaceController);
            OnExecuteCore();
        }

        /// <summary>
        /// Ends the run through the abort callback.
        /// </summary>
        protected void Abort()
        {
            if (_abortCallback != null)
            {
                _abortCallback(this);
            }
        }

        /// <summary>
        /// Shows the empty page; the stand-in host has no pages.
        /// </summary>
        protected void NavigateNullPage()
        {
        }
        #endregion

        #region Overridables
        /// <summary>
        /// Finds the services that the plugin needs in _serviceContainer.
        /// </summary>
        /// <returns>False when one is missing.</returns>
        protected abstract bool CheckAppService();

        /// <summary>
        /// Initializes the plugin's own data.
        /// </summary>
        /// <returns>False when the plugin cannot run.</returns>
        protected virtual bool InitializeCore()
        {
            return true;
        }

        /// <summary>
        /// Does modifications to the workspace control before the run.
        /// </summary>
        /// <param name="workspaceController">The workspace controller.</param>
        protected abstract void PrepareWorkspaceControl(IWorkspaceController workspaceController);

        /// <summary>
        /// Does the plugin's task with the targets.
        /// </summary>
        protected abstract void OnExecuteCore();

        /// <summary>
        /// Responds to a command of the host; the base ignores it.
        /// </summary>
        /// <param name="sender">The sender of the command.</param>
        /// <param name="args">The command and its parameter.</param>
        public virtual void ExecuteCustomizedCommand(object sender, PluginCommandEventArgs args)
        {
        }

        /// <summary>
        /// Tells whether the user must be asked before the plugin runs; the base never asks.
        /// </summary>
        /// <param name="items">The tray's items.</param>
        /// <param name="msg">The question.</param>
        /// <returns>False.</returns>
        public virtual bool IsFilterMsg(IMediaTrayCollection items, ref string msg)
        {
            return false;
        }
        #endregion
    }
    #endregion

    #region Host services
    /// <summary>
    /// The host's application service.
    /// </summary>
    public interface IAppService
    {
        /// <summary>
        /// Gets the application-wide properties; an absent key gives null.
        /// </summary>
        IDictionary AppProperties { get; }

        /// <summary>
        /// Gets the workspace controller, which holds the tray.
        /// </summary>
        IWorkspaceController WorkspaceController { get; }

        /// <summary>
        /// Gets the message box that asks the user.
        /// </summary>
        IMessageBox MessageBox { get; }

        /// <summary>
        /// Gets the media library.
        /// </summary>
        IMediaLibrary MediaLibrary { get; }

        /// <summary>
        /// Finds a registered plugin.
        /// </summary>
        /// <param name="guid">The GUID of the plugin.</param>
        /// <returns>The plugin, or null.</returns>
        IMediaPlugin LookupPluginByGuid(Guid guid);

        /// <summary>
        /// Runs a plugin, with the running plugin as its sender.
        /// </summary>
        /// <param name="plugin">The plugin to run.</param>
        /// <param name="purpose">Why it runs.</param>
        /// <param name="items">The media to hand it.</param>
        /// <param name="abortCallback">Called when it aborts.</param>
        /// <param name="completeCallback">Called when it completes.</param>
        void ExecuteExternalPlugin(IMediaPlugin plugin, ExecutePurpose purpose, List<IMediaBase> items,
            ExternalPluginCallback abortCallback, ExternalPluginCallback completeCallback);
    }

    /// <summary>
    /// The host application's behaviour.
    /// </summary>
    public interface IAppBehavior
    {
        /// <summary>
        /// Gets whether the application is closing.
        /// </summary>
        bool IsApplicationClosing { get; }

        /// <summary>
        /// Ends the running plugins.
        /// </summary>
        void CloseAllPlugins();
    }

    /// <summary>
    /// The host's workspace.
    /// </summary>
    public interface IWorkspaceController
    {
        /// <summary>
        /// Gets the tray.
        /// </summary>
        IMediaTrayCollection MediaTrayItemCollection { get; }

        /// <summary>
        /// Scrolls the tray to its end.
        /// </summary>
        void ScrollToEnd();
    }

    /// <summary>
    /// The media in the tray.
    /// </summary>
    public interface IMediaTrayCollection : IEnumerable
    {
        /// <summary>
        /// Gets the number of media in the tray.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Empties the tray.
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds a medium to the end of the tray.
        /// </summary>
        /// <param name="item">The medium.</param>
        void Add(IMediaBase item);
    }
    #endregion
}
