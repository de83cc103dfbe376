// Stand-in for the host application, which is not part of this project: an in-memory host with the app
// properties, the tray, the media library, the message box and the registered plugins, used by the
// example and the tests alike.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Cyrofen.GoldenGate.Core;
using Cyrofen.GoldenGate.PluginCommon;
using Cyrofen.GoldenGate.SharedUI;

namespace Cyrofen.GoldenGate.Host
{
    /// <summary>
    /// The host's application service and behaviour.
    /// </summary>
    public class InMemoryHost : IAppService, IAppBehavior
    {
        #region Private fields
        private Hashtable _appProperties = new Hashtable();
        private WorkspaceController _workspaceController = new WorkspaceController();
        private MediaLibrary _mediaLibrary = new MediaLibrary();
        private IMessageBox _messageBox;
        private Dictionary<Guid, IMediaPlugin> _plugins = new Dictionary<Guid, IMediaPlugin>();
        private List<IMediaPlugin> _runningPlugins = new List<IMediaPlugin>();
        private bool _isApplicationClosing;
        #endregion

        #region IAppService
        /// <summary>
        /// Gets the application-wide properties; an absent key gives null.
        /// </summary>
        public IDictionary AppProperties
        {
            get { return _appProperties; }
        }

        /// <summary>
        /// Gets the workspace controller, which holds the tray.
        /// </summary>
        public IWorkspaceController WorkspaceController
        {
            get { return _workspaceController; }
        }

        /// <summary>
        /// Gets the message box, created on first use since it needs WPF.
        /// </summary>
        public IMessageBox MessageBox
        {
            get
            {
                if (_messageBox == null)
                {
                    _messageBox = new HostMessageBox();
                }
                return _messageBox;
            }
        }

        /// <summary>
        /// Gets the media library.
        /// </summary>
        public IMediaLibrary MediaLibrary
        {
            get { return _mediaLibrary; }
        }

        /// <summary>
        /// Registers a plugin under the GUID of its PluginInfo attribute.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        public void RegisterPlugin(IMediaPlugin plugin)
        {
            _plugins[PluginLoader.GetGuid(plugin)] = plugin;
        }

        /// <summary>
        /// Finds a registered plugin.
        /// </summary>
        /// <param name="guid">The GUID of the plugin.</param>
        /// <returns>The plugin, or null.</returns>
        public IMediaPlugin LookupPluginByGuid(Guid guid)
        {
            IMediaPlugin plugin;
            _plugins.TryGetValue(guid, out plugin);
            return plugin;
        }

        /// <summary>
        /// Runs a plugin, with the running plugin as its sender; the plugin runs until it aborts or
        /// completes, or until CloseAllPlugins.
        /// </summary>
        /// <param name="plugin">The plugin to run.</param>
        /// <param name="purpose">Why it runs.</param>
        /// <param name="items">The media to hand it.</param>
        /// <param name="abortCallback">Called when it aborts.</param>
        /// <param name="completeCallback">Called when it completes.</param>
        public void ExecuteExternalPlugin(IMediaPlugin plugin, ExecutePurpose purpose, List<IMediaBase> items,
            ExternalPluginCallback abortCallback, ExternalPluginCallback completeCallback)
        {
            IMediaPlugin sender = null;
            if (_runningPlugins.Count > 0)
            {
                sender = _runningPlugins[_runningPlugins.Count - 1];
            }
            _runningPlugins.Add(plugin);
            PluginRun run = new PluginRun(_runningPlugins, abortCallback, completeCallback);
            plugin.Execute(sender, purpose, items,
                new ExternalPluginCallback(run.OnAbort), new ExternalPluginCallback(run.OnComplete));
        }
        #endregion

        #region IAppBehavior
        /// <summary>
        /// Gets or sets whether the application is closing.
        /// </summary>
        public bool IsApplicationClosing
        {
            get { return _isApplicationClosing; }
            set { _isApplicationClosing = value; }
        }

        /// <summary>
        /// Ends the running plugins.
        /// </summary>
        public void CloseAllPlugins()
        {
            _runningPlugins.Clear();
        }
        #endregion

        #region PluginRun
        /// <summary>
        /// One run of a plugin: ends it in the running list before the caller's callback.
        /// </summary>
        private class PluginRun
        {
            private List<IMediaPlugin> _runningPlugins;
            private ExternalPluginCallback _abortCallback;
            private ExternalPluginCallback _completeCallback;

            /// <summary>
            /// Initializes a new instance of the PluginRun class.
            /// </summary>
            /// <param name="runningPlugins">The host's running plugins.</param>
            /// <param name="abortCallback">The caller's abort callback, or null.</param>
            /// <param name="completeCallback">The caller's complete callback, or null.</param>
            public PluginRun(List<IMediaPlugin> runningPlugins, ExternalPluginCallback abortCallback, ExternalPluginCallback completeCallback)
            {
                _runningPlugins = runningPlugins;
                _abortCallback = abortCallback;
                _completeCallback = completeCallback;
            }

            /// <summary>
            /// The plugin aborted.
            /// </summary>
            /// <param name="plugin">The plugin.</param>
            public void OnAbort(IMediaPlugin plugin)
            {
                End(plugin, _abortCallback);
            }

            /// <summary>
            /// The plugin completed.
            /// </summary>
            /// <param name="plugin">The plugin.</param>
            public void OnComplete(IMediaPlugin plugin)
            {
                End(plugin, _completeCallback);
            }

            private void End(IMediaPlugin plugin, ExternalPluginCallback callback)
            {
                _runningPlugins.Remove(plugin);
                if (callback != null)
                {
                    callback(plugin);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The host's workspace, which holds the tray.
    /// </summary>
    public class WorkspaceController : IWorkspaceController
    {
        private MediaTrayCollection _mediaTrayItemCollection = new MediaTrayCollection();

        /// <summary>
        /// Gets the tray.
        /// </summary>
        public IMediaTrayCollection MediaTrayItemCollection
        {
            get { return _mediaTrayItemCollection; }
        }

        /// <summary>
        /// Scrolls the tray to its end; the in-memory tray has no view to scroll.
        /// </summary>
        public void ScrollToEnd()
        {
        }
    }

    /// <summary>
    /// The media in the tray, in order; also a plain IList.
    /// </summary>
    public class MediaTrayCollection : List<IMediaBase>, IMediaTrayCollection
    {
    }

    /// <summary>
    /// The media library: events of folders, and their items.
    /// </summary>
    public class MediaLibrary : IMediaLibrary
    {
        private List<IMediaEvent> _events = new List<IMediaEvent>();
        private int _lastMediaId;

        /// <summary>
        /// Gets the events of the library.
        /// </summary>
        public IEnumerable<IMediaEvent> Events
        {
            get { return _events; }
        }

        /// <summary>
        /// Creates an event for a folder, not yet in the library.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns>The new event.</returns>
        public IMediaEvent CreateEvent(string folder)
        {
            return new MediaEvent(this, folder);
        }

        /// <summary>
        /// Adds an event to the library.
        /// </summary>
        /// <param name="mediaEvent">The event.</param>
        /// <returns>False when the library already has an event of that folder.</returns>
        public bool AddEvent(IMediaEvent mediaEvent)
        {
            if (MediaLibraryHelper.GetMediaEventByUri(this, mediaEvent.Uri) != null)
            {
                return false;
            }
            _events.Add(mediaEvent);
            return true;
        }

        /// <summary>
        /// Finds the item of a file in the library's events.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The item, or null.</returns>
        public IMediaItem GetMediaItem(string path)
        {
            foreach (MediaEvent mediaEvent in _events)
            {
                foreach (IMediaItem item in mediaEvent.Items)
                {
                    if (string.Equals(item.Uri, path, StringComparison.OrdinalIgnoreCase))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the next item id.
        /// </summary>
        /// <returns>The id.</returns>
        internal int NextMediaId()
        {
            return ++_lastMediaId;
        }
    }

    /// <summary>
    /// A library event: the items of one folder.
    /// </summary>
    public class MediaEvent : IMediaEvent
    {
        private MediaLibrary _library;
        private string _uri;
        private EventMode _eventMode = EventMode.AutoUpdate;
        private List<IMediaItem> _items = new List<IMediaItem>();

        /// <summary>
        /// Initializes a new instance of the MediaEvent class.
        /// </summary>
        /// <param name="library">The library that gives the item ids.</param>
        /// <param name="folder">The folder of the event.</param>
        internal MediaEvent(MediaLibrary library, string folder)
        {
            _library = library;
            _uri = folder;
        }

        /// <summary>
        /// Gets the folder of the event.
        /// </summary>
        public string Uri
        {
            get { return _uri; }
        }

        /// <summary>
        /// Gets or sets how the event follows its folder.
        /// </summary>
        public EventMode EventMode
        {
            get { return _eventMode; }
            set { _eventMode = value; }
        }

        /// <summary>
        /// Gets the items of the event.
        /// </summary>
        public IList<IMediaItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Adds a file to the event under a new id.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The new item.</returns>
        public IMediaItem AddMediaItem(string path)
        {
            IMediaItem item = new MediaItem(path, this, _library.NextMediaId());
            _items.Add(item);
            return item;
        }
    }

    /// <summary>
    /// A medium: a plain file, or an item of a library event.
    /// </summary>
    public class MediaItem : IMediaItem
    {
        private string _uri;
        private IMediaEvent _ownerEvent;
        private int _mediaId;
        private MediaBaseType _type;

        /// <summary>
        /// Initializes a new instance of the MediaItem class for a plain file that the library does
        /// not monitor yet.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        public MediaItem(string path)
        {
            _uri = path;
            _type = MediaBaseType.Data;
        }

        /// <summary>
        /// Initializes a new instance of the MediaItem class for an item of a library event.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <param name="ownerEvent">The event.</param>
        /// <param name="mediaId">The library's id of the item.</param>
        internal MediaItem(string path, IMediaEvent ownerEvent, int mediaId)
        {
            _uri = path;
            _ownerEvent = ownerEvent;
            _mediaId = mediaId;
            _type = MediaBaseType.Item;
        }

        /// <summary>
        /// Gets the path of the file.
        /// </summary>
        public string Uri
        {
            get { return _uri; }
        }

        /// <summary>
        /// Gets the width of the image in pixels, read from the file.
        /// </summary>
        public int Width
        {
            get
            {
                using (Image image = Image.FromFile(_uri))
                {
                    return image.Width;
                }
            }
        }

        /// <summary>
        /// Gets the event that holds the item, or null.
        /// </summary>
        public IMediaEvent OwnerEvent
        {
            get { return _ownerEvent; }
        }

        /// <summary>
        /// Gets the kind of medium: graphic for a known image format.
        /// </summary>
        public MediaType MediaType
        {
            get
            {
                if (FileType == FileType.Unknown)
                {
                    return MediaType.Unknown;
                }
                return MediaType.Graphic;
            }
        }

        /// <summary>
        /// Gets the format of the file, from its extension.
        /// </summary>
        public FileType FileType
        {
            get
            {
                switch (Path.GetExtension(_uri).ToLowerInvariant())
                {
                    case ".bmp":
                        return FileType.BMP;
                    case ".gif":
                        return FileType.GIF;
                    case ".jpg":
                    case ".jpeg":
                        return FileType.JPEG;
                    case ".png":
                        return FileType.PNG;
                    case ".tif":
                    case ".tiff":
                        return FileType.TIFF;
                    default:
                        return FileType.Unknown;
                }
            }
        }

        /// <summary>
        /// Gets where the medium stands with the library.
        /// </summary>
        public MediaBaseType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Gets the library's id of the item; 0 for a plain file.
        /// </summary>
        public int MediaId
        {
            get { return _mediaId; }
        }
    }
}
