using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;

using System.Reflection;
using Cyrofen.GoldenGate.PluginCommon;
using Cyrofen.GoldenGate.UFIOImageWrapper;
using Cyrofen.GoldenGate.SharedUI;
using Cyrofen.GoldenGate.Core;
using System.Diagnostics;
using System.Windows;

namespace Cyrofen.GoldenGate.PSPClassic
{
    [PluginInfo("Data", "A4C9AE3F-0FEF-4682-A0C5-F6217CD2A9FA")]
    public class PSPClassicPlugin : MediaPluginBase
    {
        #region Property Names
        /// <summary>
        /// Used for upper plugin to specified itself.
        /// The value type is string.
        /// Value of this property can be one of these values:
        /// MediaPluginBase.Prop_Invoker, MediaPluginBase.Prop_Sender
        /// </summary>
        public static string Prop_InvokedFrom = "PSPClassic.InvokedFrom";

        /// <summary>
        /// Used for specifying plugin to be invoked.
        /// The value type is string.
        /// The value must be one of these values:
        /// MediaPluginBase.Prop_EditPhoto_Editor, MediaPluginBase.Prop_EditColor_Editor,
        /// MediaPluginBase.Prop_NumericEditor_Editor, MediaPluginBase.Prop_OtherEditor_Editor
        /// </summary>
        public static string Prop_InvokePlugin = "PSPClassic.InvokePlugin";

        /// <summary>
        /// The name of prop whether the item was found starting from library 
        /// </summary>
        public static string Prop_IsFromLibrary = "PSPClassic.IsFromLibrary";
        #endregion Property Names

        #region Private fields
        private IAppBehavior _appBehavior;
        private bool _isLeaving = false;
        private List<System.Guid> pluginsList;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PSPClassicPlugin class.
        /// </summary>
        public PSPClassicPlugin()
        {
            this._title = ResourceLoader.LoadString("PSPCLASSIC_PLUGIN_TITLE");
        }
        #endregion

        /// <summary>
        /// Check required application service when initialized stage
        /// </summary>
        /// <returns>If service not found, return false</returns>
        protected override bool CheckAppService()
        {
            bool result = true;
            _appService = _serviceContainer.GetService(typeof(IAppService)) as IAppService;
            _appBehavior = _serviceContainer.GetService(typeof(IAppBehavior)) as IAppBehavior;
            result &= _appService != null && _appBehavior != null;
            return result;
        }

        /// <summary>
        ///  Initialize data for plugin
        /// </summary>
        protected override bool InitializeCore()
        {
            // Reset per run so a resumed command from an earlier session is not ignored.
            _isLeaving = false;
            if (pluginsList == null)
            {
                pluginsList = new List<Guid>();
            }
            else
            {
                // Reused across runs; index zero must be refilled by SetSenderPlugin before
                // Invoker is read.
                pluginsList.Clear();
            }
            return base.InitializeCore();
        }

        /// <summary>
        /// Do modifications to the workspace control.
        /// </summary>
        /// <param name="workspaceController">The workspace controller associated with this plugin.</param>
        protected override void PrepareWorkspaceControl(IWorkspaceController workspaceController)
        {
        }

        #region override subclass ExecuteCustomizedCommand

        /// <summary>
        /// Get the first plugin in the navigation list, which invoked PSP Classic.
        /// </summary>
        protected Guid Invoker
        {
            get
            {
                // Throws if pluginsList is empty, which is the case after LeavePlugin or
                // InitializeCore clears it.
                return pluginsList[0];
            }
        }

        #region Leave plugin and open other
        /// <summary>
        /// Leave the plugin
        /// </summary>
        private void LeavePlugin()
        {
            // return to MO
           if (_appService.AppProperties.Contains("MediaOrganizer.InvokeImageEditFromLibrary")) {
                // Clearing this flag keeps a later resume from wiping the tray as if the edit came
                // from the library.
                _appService.AppProperties.Remove("MediaOrganizer.InvokeImageEditFromLibrary");
            }
            pluginsList.Clear();
            // Set before Abort so a PluginResumed command arriving afterwards returns early
            // instead of navigating again.
            _isLeaving = true;
            this.Abort();
        }
        #endregion

        #region Parse properties
        /// <summary>
        /// Get GUID from properties
        /// </summary>
        /// <param name="prop">Property key</param>
        /// <returns>If GUID is not valid, throw exception.</returns>
        private Guid GetPluginGuidFromProperties(string prop)
        {
            Guid result = Guid.Empty;

            try
            {
                // With clear set to true the property is consumed, so a second lookup of the same
                // key falls into the fallback path.
                result = new Guid((string)CheckPluginProperties(prop, true));
            }
            catch (Exception ex)
            {
                // Callers catch this and substitute a default target, so a missing or malformed
                // property is not an error.
                throw new Exception("Invalid GUID", ex);
            }

            return result;
        }

        /// <summary>
        /// Check property from plugin 
        /// </summary>
        /// <param name="key">Property key</param>
        /// <param name="clear">If handled, remove the property</param>
        /// <returns>NULL if no such property is defined</returns>
        private object CheckPluginProperties(string key, bool clear)
        {
            object value = null;

            if (this.Properties.ContainsKey(key))
            {
                value = this.Properties[key];
                if (clear)
                {
                    this.Properties.Remove(key);
                }
                return value;
            }

            // Second try with the lower-case key covers callers that stored the name in lower
            // case; an upper-case-only key is not found.
            string lowerKey = key.ToLower();
            if (this.Properties.ContainsKey(lowerKey))
            {
                value = this.Properties[lowerKey];
                if (clear)
                {
                    this.Properties.Remove(lowerKey);
                }
                return value;
            }

            return null;
        }
        #endregion

        #region RenameFile/ImportFiles
        /// <summary>
        /// Save the source file into a new format and add to library
        /// </summary>
        /// <param name="mi">media item</param>
        /// <param name="format">the format of the new file</param>
        /// <returns>return the instance of IMediaItem</returns>
        private IMediaItem ConvertImageFormatToNewItem(IMediaItem mi, UFIOIMG_FILE_FORMAT format)
        {
            UFIOImageItem ufio = null;
            IMediaItem resultItem = null;

            String newUri=null;
            // Only PNG gets a new extension; any other format keeps the source extension, so the
            // name may clash and be renamed with a numeric suffix.
            if (format == UFIOIMG_FILE_FORMAT.UFIOIMG_UT_PNG)
            {
                newUri = RenameFile(mi.Uri, ".png");
            }
            else
            {
                newUri = RenameFile(mi.Uri);
            }
            try
            {
                ufio = new UFIOImageWrapper.UFIOImageItem(mi.Uri);
                if (ufio == null)
                {
                    throw new InvalidOperationException("Fail to create the instance of UFIOImageItem.");
                }
                // The width passed is the item's own width, so the image is re-encoded at its
                // current size.
                bool saveOk = ufio.ResizeImageAndSaveAs(newUri, mi.Width, format);
                if (!saveOk)
                {
                    UFIOIMG_ERR_CODE errCode = ufio.ErrInfo.GetLastErrCode();
                    throw new IOException("Fail to save with the error code, " + errCode + ".");
                }
                IMediaEvent ownerEvent = mi.OwnerEvent;
                // Events not in Library mode are switched to ManualUpdate while the file is added
                // and then restored, so the add is not picked up twice by automatic updates.
                if (ownerEvent.EventMode == EventMode.Library)
                {
                    resultItem = ownerEvent.AddMediaItem(newUri);
                }
                else
                {
                    EventMode originalMode = ownerEvent.EventMode;
                    ownerEvent.EventMode = EventMode.ManualUpdate;
                    resultItem = ownerEvent.AddMediaItem(newUri);
                    ownerEvent.EventMode = originalMode;
                }
                TraceEx.WriteLine("Success to convert the file: " + newUri, "PSPClassic");

            }
            catch (Exception ex)
            {
                // Failures are only logged; the caller receives null and leaves that photo out of
                // the list file.
                TraceEx.WriteError("Converting file fails : " + ex.Message, "PSPClassic");
            }
            finally
            {
                if (ufio != null)
                {
                    ufio.Dispose();
                    ufio = null;
                }
            }

            return resultItem;
        }

        /// <summary>
        /// Execute the PSP Classic
        /// </summary>
        /// <param name="itemSource">The items to hand over to PSP Classic</param>
        private void ExecutePSPClassic(IEnumerable itemSource)
        {
            string path = null;
            // Name is day of year plus seconds of the day, e.g. day 45 at 3600.5 s gives
            // "453600.5.txt"; two calls in the same instant would overwrite each other.
            string fileName = DateTime.Now.DayOfYear.ToString() + DateTime.Now.TimeOfDay.TotalSeconds.ToString() + ".txt";

            try
            {
                //Create the directory at [CSIDL_LOCAL_APPDATA]\Temp if it does not exist
                //see http://msdn.microsoft.com/en-us/library/system.environment.specialfolder.aspx
                path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Temp";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception)
            {
                //Otherwise,the directory is set to the Internet cache folder
                path = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
            }

            if (null != path)
            {
                path = Path.Combine(path, fileName); // save the image uri's into the temp file
                using (StreamWriter sw = new StreamWriter(new FileStream(path, FileMode.Create), Encoding.Unicode))
                {
                    {
                        // The first line of the list file is the active item index, or -1 when
                        // none is set.
                        object value = _appService.AppProperties["MediaOrganizer.ActiveMediaItemIndex"];
                        if (null != value)
                        {
                            sw.WriteLine((int)value);
                        }
                        else
                        {
                            sw.WriteLine("-1");
                        }

                        int count = 0;
                        //Deal with source items list before writing stage
                        List<IMediaItem> results = new List<IMediaItem>();
                        foreach (IMediaItem item in itemSource)
                        {
                            // Non-graphic items are dropped entirely and never reach the editor.
                            if (item.MediaType == MediaType.Graphic)
                            {
                                //Check whether the format is TIFF
                                if (item.FileType == FileType.TIFF ||
                                        item.FileType == FileType.TIFFL)
                                {
                                    //If it is TIFF,
                                    IMediaItem newItem = ConvertImageFormatToNewItem(item,
                                        UFIOIMG_FILE_FORMAT.UFIOIMG_UT_PNG);
                                    if (null != newItem)
                                    {
                                        results.Add(newItem);
                                    }
                                }
                                else
                                {
                                    results.Add(item);
                                }
                            }
                        } //foreach That is for sourceItems()

                        //Traverse the results list
                        foreach (IMediaItem item in results)
                        {
                            // Data items are written as file paths, others as "@" plus the media
                            // id.
                            if (item.Type == MediaBaseType.Data)
                            {
                                sw.Write(item.Uri);
                            }
                            else
                            {
                                sw.Write("@" + item.MediaId);
                            }
                            count++;
                            // No newline after the last entry, so the file does not end with an
                            // empty line.
                            if (count != results.Count)
                            {
                                sw.WriteLine("");
                            }

                        } //foreach That is for results
                    }
                } // end of the place that create the text file, and dump its uri's

                // The list file is handed to the editor as one quoted argument so paths with
                // spaces survive.
                string lpCmdLine = "/Run:{00163AB2-FC60-4d68-BB2E-BFEBA1A61489} \"" + path + "\"";

                try
                {
                    Assembly assembly = Assembly.GetEntryAssembly(); // get the path to the application's exe file
                    String exePath = Path.Combine(Path.GetDirectoryName(assembly.Location), "PSPClassic\\Cyrofen Paint Shop Pro Photo.exe");
                    TraceEx.WriteLine(exePath + " " + lpCmdLine, "PSPClassic");
                    // The main window is hidden only after a successful start; on failure the list
                    // file is deleted and the plugin leaves.
                    Process.Start(exePath, lpCmdLine);


                    // MO will wait for more calls from the PSP Classic invocation call
                    Application.Current.MainWindow.Hide();
                }
                catch (Exception ex)
                {
                    TraceEx.WriteLine("Exception " + ex.Message, "PSPClassic");
                    File.Delete(path);
                    LeavePlugin();
                }

            } // end of the place where the text file is valid
        }

        /// <summary>
        /// The specified file name will be changed.
        /// </summary>
        /// <param name="oldPath">Consider the existent path and find the legal file name.</param>
        /// <returns>The new path</returns>
        private string RenameFile(string oldPath)
        {

            return RenameFile(oldPath, "");
        }

        /// <summary>
        /// The specified file name will be changed.
        /// </summary>
        /// <param name="oldPath">Consider the existent path and find the legal file name.</param>
        /// <param name="newExtension">
        /// The new extension. Change the source path's extension with this parameter.
        /// If the parameter given empty string, the source path's extension will be used. 
        /// </param>
        /// <returns>The new path</returns>
        private string RenameFile(string oldPath, string newExtension)
        {
            // A renamed result that exists too is renamed again until a free name is found.
            string directory = Path.GetDirectoryName(oldPath);
            string oldFileName = Path.GetFileNameWithoutExtension(oldPath);
            string fileName = oldFileName;
            string extension = null;
            if (string.IsNullOrEmpty(newExtension))
            {
                extension = Path.GetExtension(oldPath);
            }
            else
            {
                extension = newExtension;
            }
            string newPath = Path.Combine(directory, fileName + extension);
            if (!File.Exists(newPath))
            {
                return newPath;
            }

            //Outlook's logic rule 
            //1. If there is no existing name, The name will be appending a "-01" added at end
            //2. If an existing name with number append, like "-01", it will be added "-02" appending and son on.
            //3. If no available name up to 100, it will be considered as "Copy(100)". 
            //   But my solution will be removed "-[Number]" and added "-01".
            //e.g Test.txt, there are "Test-99.txt ", "Test-100.txt" in the same folder
            //    the new path details will be "Test-01.txt"

            Regex regex = new Regex(@"--?(\d{2})$");

            // A name ending in a one- or two-dash suffix of two digits is bumped, e.g. "Test-07"
            // becomes "Test-08"; other names get "-01".
            if (!regex.IsMatch(oldFileName))
            {
                //rule #1
                fileName = fileName + "-01";
            }
            else
            {
                //rule #2
                {
                    string[] segFullName = oldFileName.Split('-');
                    if (segFullName.Length > 1)
                    {
                        // The last dash segment is parsed as the number; for "Test--07" the split
                        // still ends in "07".
                        int newNumber = Convert.ToInt32(segFullName[segFullName.Length - 1]);
                        //fileName = "Test"
                        fileName = oldFileName.Substring(0, oldFileName.IndexOf("-" + segFullName[segFullName.Length - 1]));
                        // At 99 the counter wraps to "-01" rather than going to three digits.
                        if (newNumber < 99)
                        {
                            newNumber++;// + 1
                            if (newNumber < 10)
                            {
                                //fileName=Test-01 or Test-02 or ...
                                fileName = fileName + "-0" + newNumber;
                            }
                            else
                            {
                                //fileName=Test-10 or ... or Test-99
                                fileName = fileName + "-" + newNumber;
                            }
                        }
                        else
                        {
                            fileName = fileName + "-01";
                        }
                    }
                }
            } //Rename rules    

            newPath = Path.Combine(directory, fileName + extension);
            // A result longer than 260 characters falls back to the old path.
            if (newPath.Length > 260)
            {
                newPath = oldPath;
            }
            else if (File.Exists(newPath))
            {
                newPath = RenameFile(newPath);
            }

            return newPath;
        }

        #region Import files
        #region CheckEnoughSpace
        /// <summary>
        /// Check the available space and import download folder are valid or not
        ///1. disk drive that contains this new event folder is local drive
        ///2. disk drive that contains this new event folder has enough space
        /// </summary>
        /// <param name="importFolder">the path including event name</param>
        /// <param name="totalImportSize">image total Size</param>
        private bool CheckEnoughSpace(ref string importFolder, long totalImportSize)
        {
            if (string.IsNullOrEmpty(importFolder))
            {
                return false;
            }

            DriveInfo drive = new DriveInfo(Directory.GetDirectoryRoot(importFolder));
            // Requires strictly more free space than the total size and a fixed drive; network and
            // removable drives are refused.
            if ((drive.TotalFreeSpace > totalImportSize) && (drive.DriveType == DriveType.Fixed))
            {
                //check transfer items enough
                return true;
            }

            return false;
        }
        #endregion
        #region ImportFiles for source files and destination enents
        /// <summary>
        /// IMPORT FILES  
        /// Copy source files into the working folder by user setting 
        /// </summary>
        /// <param name="eventName">The name of new event</param>
        /// <param name="files">copy files</param>
        /// <param name="itemsList">returned source list for events</param>
        private bool ImportFiles(string eventName, List<FileInfo> files, out List<IMediaItem> itemsList)
        {
            IMediaEvent newEvent;
            IMediaEvent eventMediaLib = MediaLibraryHelper.GetMediaEventByUri(AppService.MediaLibrary, EnvironmentHelper.GetMyPictures());
            string eventPath = EnvironmentHelper.CreateNewFolder(EnvironmentHelper.GetMyPictures(), eventName);

            long totalImportSize = 0;
            itemsList = null;
            foreach (FileInfo file in files)
            {
                totalImportSize += file.Length;
            }
            if (!CheckEnoughSpace(ref eventPath, totalImportSize))
            {
                TraceEx.WriteLine(ResourceLoader.LoadString("IMPORT_PHOTO_MEMORY_DISKSPACE"), typeof(PSPClassicPlugin).Name);
                return false;
            }

            bool isChanged = false;
            if (eventMediaLib != null)
            {
                // The library event is kept in ManualUpdate while the new folder is created and
                // added, then set back to AutoUpdate.
                eventMediaLib.EventMode = EventMode.ManualUpdate;
            }

            Directory.CreateDirectory(eventPath);
            newEvent = AppService.MediaLibrary.CreateEvent(eventPath);
            isChanged = AppService.MediaLibrary.AddEvent(newEvent);

            if (eventMediaLib != null)
            {
                eventMediaLib.EventMode = EventMode.AutoUpdate;
            }
            if (!isChanged)
            {
                TraceEx.WriteLine("Can not add event", typeof(PSPClassicPlugin).Name);
                return false;
            }

            if (files.Count > 0)
            {
                itemsList = new List<IMediaItem>();
                newEvent.EventMode = EventMode.ManualUpdate;
                foreach (FileInfo file in files)
                {
                    string extension = file.Extension;
                    // Cuts at the first occurrence of the extension text, so a name containing it
                    // earlier is shortened.
                    string newFileName = file.Name.Substring(0, file.Name.IndexOf(extension));
                    string newFilePath = eventPath + @"\" + newFileName + extension;

                    if (File.Exists(newFilePath))
                    {
                        // RenameFile gets the whole path and returns a free one in the same folder.
                        newFilePath = RenameFile(newFilePath);
                    }

                    try
                    {
                        file.CopyTo(newFilePath, false);
                        FileInfo fInfo = new FileInfo(newFilePath);
                        fInfo.IsReadOnly = false;
                        itemsList.Add(newEvent.AddMediaItem(newFilePath));

                    }
                    catch (IOException)
                    {
                        // A null keeps itemsList aligned one-to-one with files.
                        itemsList.Add(null);
                    }
                } // foreach that traverse all source files for event
                newEvent.EventMode = EventMode.AutoUpdate;
            } // if (files.Count > 0) // There are some items to import
            return true;
        }
        #endregion

        #region Monitor Files
        private void MonitorFiles(List<FileInfo> files, out List<IMediaItem> itemsList)
        {
            itemsList = new List<IMediaItem>();
            IMediaEvent eventRef;

            Dictionary<string, IMediaEvent> tempEvents = new Dictionary<string, IMediaEvent>();
            string eventPath;
            foreach (FileInfo file in files)
            {
                eventPath = Directory.GetParent(file.FullName).FullName;
                DriveInfo drive = new DriveInfo(Directory.GetDirectoryRoot(eventPath));
                // Files on non-fixed drives get a null placeholder so the result stays
                // index-aligned with the input.
                if (drive.DriveType != DriveType.Fixed)
                {
                    itemsList.Add(null);
                    continue;
                }
                try
                {

                    eventRef = MediaLibraryHelper.GetMediaEventByUri(AppService.MediaLibrary, eventPath);
                    if (eventRef == null)
                    {
                        // Folders not yet in the library are created once and cached, so several
                        // files in one folder share one new event.
                        if (tempEvents.ContainsKey(eventPath))
                        {
                            eventRef = tempEvents[eventPath];
                        }
                        else
                        {
                            eventRef = AppService.MediaLibrary.CreateEvent(eventPath);
                            eventRef.EventMode = EventMode.Library;
                            AppService.MediaLibrary.AddEvent(eventRef);
                            tempEvents.Add(eventPath, eventRef);
                        }

                        itemsList.Add(eventRef.AddMediaItem(file.FullName));
                    }
                    else
                    {//Library
                        if (eventRef.EventMode == EventMode.Library)
                        {
                            itemsList.Add(eventRef.AddMediaItem(file.FullName));
                        }
                        else
                        {
                            // Events not in Library mode are only looked up, not added to.
                            itemsList.Add(AppService.MediaLibrary.GetMediaItem(file.FullName));
                        }
                    }
                }
                catch
                {
                    itemsList.Add(null);
                }
            }
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #region Subclass methods for sender and target
        /// <summary>
        /// Append source and destination, and select items
        /// </summary>
        /// <param name="items">source list</param>
        private void AddItemsToEvent(IList items)
        {
            // move the MO back to the front, preparing for displaying the next MO page
            Application.Current.MainWindow.Show();

            // At this time, files may not be monitored by appService.MediaLibrary.
            List<FileInfo> files = new List<FileInfo>();
            List<IMediaItem> tempItems = new List<IMediaItem>();
            tempItems.Clear();

            foreach (IMediaItem item in items)
            {
                if (item.Type == MediaBaseType.Data)
                {
                    tempItems.Add(item);
                    FileInfo fInfo = new FileInfo(item.Uri);
                    files.Add(fInfo);
                }
            }

            if (tempItems.Count > 0)
            {
                List<IMediaItem> itemsList;
                MonitorFiles(files, out itemsList);

                int index, i = 0;
                foreach (IMediaItem item in tempItems)
                {
                    // itemsList is aligned with tempItems, so i walks both together; a null result
                    // removes the item from the tray.
                    index = items.IndexOf(item);
                    items.RemoveAt(index);
                    IMediaItem newItem = itemsList[i++];
                    if (newItem != null)
                    {
                        items.Insert(index, newItem);
                    }
                }

                TargetMediaBases.Clear();
                foreach (IMediaItem item in items)
                {
                    TargetMediaBases.Add(item);
                }
                _appService.WorkspaceController.ScrollToEnd();
            } // if (tempItems.Count > 0)
        }
        private void SetSenderPlugin(Guid sender)
        {
            pluginsList.Add(sender);
            if (sender.Equals(PluginGuidsCache.PSPClassicGuid))
            {
                // When the editor itself is the sender, the tray is rebuilt from the target items,
                // skipping nulls.
                _appService.WorkspaceController.MediaTrayItemCollection.Clear();

                foreach (IMediaItem item in TargetMediaBases)
                {
                    if (null != item)
                    {
                        _appService.WorkspaceController.MediaTrayItemCollection.Add(item);
                    }
                }
            }
        }

        private void SetTargetPlugin(Guid target)
        {
            pluginsList.Add(target);
            NavigateNext();
        }

        private void ExecuteNavigateNextWithCallback(Guid guid)
        {
            //because _appService.WorkspaceController.MediaTrayItemCollection will be changed on the plugin callback,
            //we copy it to a new list here to pass to plugin.
            List<IMediaBase> items = new List<IMediaBase>();

            foreach (IMediaItem item in _appService.WorkspaceController.MediaTrayItemCollection)
            {
                items.Add(item);
            }

            IMediaPlugin targetPlugin = _appService.LookupPluginByGuid(guid);
            bool isExecute = true;
            IMediaTrayCollection trayCollection = _appService.WorkspaceController.MediaTrayItemCollection;
            if (trayCollection.Count > 0)
            {
                string msg = ResourceLoader.LoadString("MsgFilterMsgDefault");
                if (targetPlugin.IsFilterMsg(trayCollection, ref msg))
                {
                    MessageBoxResult result = _appService.MessageBox.Show(msg, MessageBoxButton.YesNo);

                    // Any answer other than Yes cancels running the target plugin.
                    if (result == MessageBoxResult.No || result == MessageBoxResult.Cancel || result == MessageBoxResult.None)
                    {
                        isExecute = false;
                    }
                }
            }
            if (isExecute)
            {
                _appService.ExecuteExternalPlugin(targetPlugin, ExecutePurpose.Unknown, items,
                    new ExternalPluginCallback(PluginAbortCallback),
                    new ExternalPluginCallback(PluginCompleteCallback));
            }
        }

        private void NavigateNext()
        {
            // The last entry of pluginsList is the current target; entry zero stays the invoker,
            // so the list must never be empty here.
            Guid target = pluginsList[pluginsList.Count - 1];
            TraceEx.WriteInfo("Navigate to " + target.ToString(), "PSPClassic");
            if (target.Equals(PluginGuidsCache.PSPClassicGuid))
            {
                if (Invoker.Equals(PluginGuidsCache.PSPClassicGuid))
                {
                    ExecutePSPClassic(_appService.WorkspaceController.MediaTrayItemCollection);
                }
                else
                {
                    ExecutePSPClassic(TargetMediaBases);
                }
            }
            else if (target.Equals(PluginGuidsCache.MediaOrganizerGuid))
            {
                // Edited files are registered before leaving; an invoker other than the organizer
                // or the editor closes all plugins instead.
                AddItemsToEvent(_appService.WorkspaceController.MediaTrayItemCollection as IList);
                
                if (Invoker.Equals(PluginGuidsCache.MediaOrganizerGuid) ||
                    Invoker.Equals(PluginGuidsCache.PSPClassicGuid))
                {
                    LeavePlugin();
                }
                else
                {
                    _appBehavior.CloseAllPlugins();
                }
            }
            else if (target.Equals(PluginGuidsCache.ImageExpressFixGuid))
            {
                AddItemsToEvent(_appService.WorkspaceController.MediaTrayItemCollection as IList);

                if (Invoker.Equals(PluginGuidsCache.ImageExpressFixGuid))
                {
                    LeavePlugin();
                }
                // Check antother calling is valid
                else if (_appService.WorkspaceController.MediaTrayItemCollection.Count > 0)
                {
                    ExecuteNavigateNextWithCallback(target);
                }
                else
                {
                    LeavePlugin();
                }
            }
            else
            {
                AddItemsToEvent(_appService.WorkspaceController.MediaTrayItemCollection as IList);
                ExecuteNavigateNextWithCallback(target);
            }
        }

        private void OnNavigateBack()
        {
            // Drops the plugin just returned from, then re-targets from the invoke property,
            // defaulting to the editor.
            pluginsList.RemoveAt(pluginsList.Count - 1);
            Guid invokePluginGuid = Guid.Empty;
            try
            {
                invokePluginGuid = GetPluginGuidFromProperties(Prop_InvokePlugin);
            }
            catch
            {
                invokePluginGuid = PluginGuidsCache.PSPClassicGuid;
            }
            SetTargetPlugin(invokePluginGuid);
        }

        private void PluginAbortCallback(IMediaPlugin externalPlugin)
        {
            if (!_appBehavior.IsApplicationClosing)
            {
                OnNavigateBack();
            }
        }

        private void PluginCompleteCallback(IMediaPlugin externalPlugin)
        {
            if (!_appBehavior.IsApplicationClosing)
            {
                OnNavigateBack();
            }
        }
        #endregion
        #region override MediaPluginBase.OnExecuteCore and ExecuteCustomizedCommand
        /// <summary>
        /// Implement the abstract method to do specified task to do with source media items.
        /// </summary>
        protected override void OnExecuteCore()
        {
            NavigateNullPage();

            Guid invokedFrom = Guid.Empty;
            Guid invokePlugin = Guid.Empty;

            // handle the Prop_InvokedFrom
            try
            {
                invokedFrom = GetPluginGuidFromProperties(Prop_InvokedFrom);
            }
            catch
            {
                // With no property, the sender plugin is used, or the organizer when there is no
                // sender.
                if (SenderMediaPlugin == null)
                {
                    invokedFrom = PluginGuidsCache.MediaOrganizerGuid;
                }
                else
                {
                    invokedFrom = PluginLoader.GetGuid(SenderMediaPlugin);
                }
            }
            SetSenderPlugin(invokedFrom);

            // handle the prop_InvokePlugin
            try
            {
                invokePlugin = GetPluginGuidFromProperties(Prop_InvokePlugin);
            }
            catch
            {
                if (invokedFrom.Equals(PluginGuidsCache.MediaOrganizerGuid) ||
                    invokedFrom.Equals(PluginGuidsCache.ImageExpressFixGuid))
                {
                    invokePlugin = PluginGuidsCache.PSPClassicGuid;
                }
                else if (invokedFrom.Equals(PluginGuidsCache.PSPClassicGuid))
                {
                    invokePlugin = PluginGuidsCache.MediaOrganizerGuid;
                }
                else
                {
                    // For unknown senders the plugin leaves and goes no further.
                    LeavePlugin();
                    return;
                }
            }
            SetTargetPlugin(invokePlugin);
        }

        /// <summary>
        /// Responds to the specified application-defined command.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="args">The <see cref="PluginCommandEventArgs"/> instance containing the event data.</param>
        public override void ExecuteCustomizedCommand(object sender, PluginCommandEventArgs args)
        {
            if (args.Command == PluginCommandEventArgs.PluginResumed)
            {
                if (_isLeaving)
                {
                    return;
                }
                // results is assumed non-null; a parameter of another type makes the loop throw.
                List<IMediaBase> results = args.Parameter as List<IMediaBase>;
                // view/add/remove the tray item into the tray
                if (_appService.AppProperties.Contains("MediaOrganizer.InvokeImageEditFromLibrary"))
                {
                    _appService.WorkspaceController.MediaTrayItemCollection.Clear();
                }
                foreach (IMediaItem item in results)
                {
                    if (null != item)
                    {
                        _appService.WorkspaceController.MediaTrayItemCollection.Add(item);
                    }
                }
                // The invoked-from property is discarded on resume; the invoke property must be
                // present, else an exception escapes.
                CheckPluginProperties(Prop_InvokedFrom, true);
                SetTargetPlugin(GetPluginGuidFromProperties(Prop_InvokePlugin));
            }
            else
            {
                base.ExecuteCustomizedCommand(sender, args);
            }

        }
        #endregion
    }
}
