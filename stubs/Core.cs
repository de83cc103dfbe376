// Stand-in for the host application's core library (Cyrofen.GoldenGate.Core), which is not part of this
// project: the media model, helpers and tracing, only the members that the PSP Classic plugin calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Cyrofen.GoldenGate.Core
{
    #region Enums
    /// <summary>
    /// How an event follows its folder.
    /// </summary>
    public enum EventMode
    {
        /// <summary>The event belongs to the library.</summary>
        Library,
        /// <summary>Changes of the folder are taken in by hand.</summary>
        ManualUpdate,
        /// <summary>Changes of the folder are taken in as they happen.</summary>
        AutoUpdate
    }

    /// <summary>
    /// The kind of medium.
    /// </summary>
    public enum MediaType
    {
        /// <summary>Not a medium the host knows.</summary>
        Unknown,
        /// <summary>A still image.</summary>
        Graphic
    }

    /// <summary>
    /// The format of a medium's file.
    /// </summary>
    public enum FileType
    {
        /// <summary>Not a format the host knows.</summary>
        Unknown,
        /// <summary>Windows bitmap.</summary>
        BMP,
        /// <summary>GIF.</summary>
        GIF,
        /// <summary>JPEG.</summary>
        JPEG,
        /// <summary>PNG.</summary>
        PNG,
        /// <summary>TIFF.</summary>
        TIFF,
        /// <summary>The host's second TIFF kind; the stand-in, which reads the extension, never gives it.</summary>
        TIFFL
    }

    /// <summary>
    /// Where a medium stands with the library.
    /// </summary>
    public enum MediaBaseType
    {
        /// <summary>A plain file that the library does not monitor yet.</summary>
        Data,
        /// <summary>An item of a library event.</summary>
        Item
    }
    #endregion

    #region Media model
    /// <summary>
    /// Anything that can be put in the tray.
    /// </summary>
    public interface IMediaBase
    {
    }

    /// <summary>
    /// A medium: a file, alone or in a library event.
    /// </summary>
    public interface IMediaItem : IMediaBase
    {
        /// <summary>Gets the path of the file.</summary>
        string Uri { get; }

        /// <summary>Gets the width of the image in pixels.</summary>
        int Width { get; }

        /// <summary>Gets the event that holds the item, or null.</summary>
        IMediaEvent OwnerEvent { get; }

        /// <summary>Gets the kind of medium.</summary>
        MediaType MediaType { get; }

        /// <summary>Gets the format of the file.</summary>
        FileType FileType { get; }

        /// <summary>Gets where the medium stands with the library.</summary>
        MediaBaseType Type { get; }

        /// <summary>Gets the library's id of the item.</summary>
        int MediaId { get; }
    }

    /// <summary>
    /// A library event: the media of one folder.
    /// </summary>
    public interface IMediaEvent
    {
        /// <summary>Gets the folder of the event.</summary>
        string Uri { get; }

        /// <summary>Gets or sets how the event follows its folder.</summary>
        EventMode EventMode { get; set; }

        /// <summary>
        /// Adds a file to the event.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The new item.</returns>
        IMediaItem AddMediaItem(string path);
    }

    /// <summary>
    /// The media library: the events and their items.
    /// </summary>
    public interface IMediaLibrary
    {
        /// <summary>Gets the events of the library.</summary>
        IEnumerable<IMediaEvent> Events { get; }

        /// <summary>
        /// Creates an event for a folder, not yet in the library.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns>The new event.</returns>
        IMediaEvent CreateEvent(string folder);

        /// <summary>
        /// Adds an event to the library.
        /// </summary>
        /// <param name="mediaEvent">The event.</param>
        /// <returns>False when the library already has an event of that folder.</returns>
        bool AddEvent(IMediaEvent mediaEvent);

        /// <summary>
        /// Finds the item of a file.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The item, or null.</returns>
        IMediaItem GetMediaItem(string path);
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Looks things up in the media library.
    /// </summary>
    public static class MediaLibraryHelper
    {
        /// <summary>
        /// Finds the event of a folder.
        /// </summary>
        /// <param name="library">The library.</param>
        /// <param name="folder">The folder.</param>
        /// <returns>The event, or null.</returns>
        public static IMediaEvent GetMediaEventByUri(IMediaLibrary library, string folder)
        {
            foreach (IMediaEvent mediaEvent in library.Events)
            {
                if (string.Equals(mediaEvent.Uri, folder, StringComparison.OrdinalIgnoreCase))
                {
                    return mediaEvent;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Folders of the user's environment.
    /// </summary>
    public static class EnvironmentHelper
    {
        /// <summary>
        /// Gets the user's pictures folder.
        /// </summary>
        /// <returns>The path of the folder.</returns>
        public static string GetMyPictures()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        }

        /// <summary>
        /// Gets a path for a new folder in parent: name, or name with a number where that exists.
        /// </summary>
        /// <param name="parent">The parent folder.</param>
        /// <param name="name">The name of the new folder.</param>
        /// <returns>The path of the new folder.</returns>
        public static string CreateNewFolder(string parent, string name)
        {
            string path = Path.Combine(parent, name);
            for (int number = 2; Directory.Exists(path) || File.Exists(path); number++)
            {
                path = Path.Combine(parent, name + " (" + number + ")");
            }
            return path;
        }
    }

    /// <summary>
    /// Writes the trace of the application.
    /// </summary>
    public static class TraceEx
    {
        /// <summary>
        /// Writes a line.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category of the message.</param>
        public static void WriteLine(string message, string category)
        {
            Trace.WriteLine(message, category);
        }

        /// <summary>
        /// Writes an error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category of the message.</param>
        public static void WriteError(string message, string category)
        {
            Trace.TraceError(category + ": " + message);
        }

        /// <summary>
        /// Writes an information.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category of the message.</param>
        public static void WriteInfo(string message, string category)
        {
            Trace.TraceInformation(category + ": " + message);
        }
    }
    #endregion
}
