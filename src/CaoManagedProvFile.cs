/*
 * Wraps one file or directory on an FTP server and reaches the server through an FtpClientHelper
 * that its child objects share. Initialization builds FullPath from the connection's Root, this
 * object's parent path and its name. It then looks the entry up in the listing of its parent
 * directory, creates the entry if options allow, and caches size and date or child names through
 * UpdateProperty. A failed refresh is stored and rethrown by the property getters until a later
 * Refresh succeeds. Commands, Copy, Move and Value turn option strings or arrays into transfer
 * parameters for the helper, with local paths resolved against refPath and the transfer mode
 * choosing binary or text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using FluentFTP;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.FTPS
{
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvFile : CaoManagedProvFileBase
    {
        #region Fields

        private const string PATH_OPTION_KEY = "Path";
        private const string CREATE_OPTION_KEY = "@Create";
        private const string MODE_OPTION_KEY = "Mode";
        private const string OVERWRITE_OPTION_KEY = "Overwrite";

        /// <summary>
        /// Set by UpdateProperty when a refresh fails and cleared at the start of the next one.
        /// While it is set, Attribute, Type, Size and DateLastModified rethrow it instead of
        /// returning stale values.
        /// </summary>
        private Exception refreshException = null;
        private FtpClientHelper ftpHelper;
        private ParentObjectType parentType;
        /// <summary>
        /// Exposed as Path and joined with Root and the normalized Name to build FullPath.
        /// </summary>
        private string parentPath;
        /// <summary>
        /// Local base directory for Download and Upload, kept with forward slashes and a trailing
        /// '/'.
        /// </summary>
        private string refPath;
        private int size;
        private DateTime dateLastModified;
        private TransferModes transferMode;
        private CreateTypes createType;
        /// <summary>
        /// Starts as Directory. SetupInstance overwrites it from the server listing or from
        /// CreateDirectoryOrFile.
        /// </summary>
        private ProvFileType attribute = ProvFileType.Directory;
        /// <summary>
        /// Extension of Name including the dot. It is empty when Name has none, which makes Auto
        /// creation pick a directory.
        /// </summary>
        private string extension = string.Empty;
        /// <summary>
        /// Child names cached for directories by UpdateProperty and get_FileNames.
        /// </summary>
        private List<string> children = new List<string>();

        #endregion

        #region Properties
        /// <summary>
        /// Returns the parent path given to the constructor, not FullPath.
        /// </summary>
        public override string Path
        {
            get { return parentPath; }
        }

        /// <summary>
        /// Server path of this entry: Root, then Path, then NormalizedName, joined as FTP path
        /// segments.
        /// </summary>
        public string FullPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Name with every backslash turned into '/'.
        /// </summary>
        public string NormalizedName
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike Type, Size and DateLastModified, this property answers for directories too, but
        /// it still rethrows a stored refresh failure.
        /// </summary>
        public override int Attribute
        {
            get
            {
                if (this.refreshException != null)
                {
                    throw this.refreshException;
                }
                return (int)this.attribute;
            }
        }

        public override string Type
        {
            get
            {
                // The directory check comes first, so a directory reports NotSupportedException
                // even when its last refresh failed.
                if (this.attribute == ProvFileType.Directory)
                {
                    throw new NotSupportedException("The directory does not support this property.");
                }

                if (this.refreshException != null)
                {
                    throw this.refreshException;
                }
                return this.extension;
            }
        }

        public override int Size
        {
            get
            {
                if (this.attribute == ProvFileType.Directory)
                {
                    throw new NotSupportedException("The directory does not support this property.");
                }

                if (this.refreshException != null)
                {
                    throw this.refreshException;
                }
                // Value cached by the last successful UpdateProperty; it is not read from the
                // server here.
                return this.size;
            }
        }

        public override object DateLastModified
        {
            get
            {
                if (this.attribute == ProvFileType.Directory)
                {
                    throw new NotSupportedException("The directory does not support this property.");
                }

                if (this.refreshException != null)
                {
                    throw this.refreshException;
                }
                return this.dateLastModified;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Example: refPath "C:\work" becomes "C:/work/", "C:/work/" stays as it is, and null or
        /// empty becomes "/".
        /// </summary>
        public CaoManagedProvFile(FtpClientHelper ftpHelper, string parentPath, string refPath)
        {
            this.ftpHelper = ftpHelper;
            this.parentPath = parentPath;

            if (!string.IsNullOrEmpty(refPath))
            {
                this.refPath = refPath.Replace('\\', '/');

                // The trailing '/' makes the later Path.Combine calls treat refPath as a
                // directory.
                if (this.refPath[this.refPath.Length - 1] != '/')
                {
                    this.refPath += "/";
                }
            }
            else
            {
                this.refPath = "/";
            }
        }
        #endregion

        #region CaoManagedProvFileBase Methods

        /// <summary>
        /// The name, option and parent arguments are not read here; SetupInstance uses the Name,
        /// Option and Parent members instead.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            // Setup runs first, so if it throws, no command handlers are registered.
            SetupInstance();
            SetupCommandExecutors();
        }

        private void SetupInstance()
        {
            // Only a controller or another file may own this object; any other parent is rejected
            // with ArgumentException.
            if (Parent is CaoManagedProvController)
            {
                parentType = ParentObjectType.Controller;
            }
            else if (Parent is CaoManagedProvFile)
            {
                parentType = ParentObjectType.File;
            }
            else
            {
                throw new ArgumentException();
            }

            // GetExtension keeps the dot, so "log.txt" gives ".txt" and "data" gives an empty
            // string.
            this.extension = System.IO.Path.GetExtension(Name);
            OptionStringParser parsedOptions = new OptionStringParser(this.Option);

            if (parentType == ParentObjectType.Controller)
            {
                // The Path option replaces Root on the shared connection info, and without it Root
                // falls back to InitDirectory. Because the helper is shared, this Root also
                // applies to files created later from this one.
                if (parsedOptions.ContainsKey(PATH_OPTION_KEY))
                {
                    ftpHelper.ConnectInfo.Root = parsedOptions.GetOption(PATH_OPTION_KEY).Replace('\\', '/');
                }
                else
                {
                    ftpHelper.ConnectInfo.Root = ftpHelper.ConnectInfo.InitDirectory;
                }

                // Puts the server working directory back to InitDirectory before any path is
                // resolved.
                SetWorkingInitDirectory();

                this.NormalizedName = Name.Replace('\\', '/');
                this.FullPath = FluentFTP.FtpExtensions.GetFtpPath(ftpHelper.ConnectInfo.Root, new string[] { this.Path, NormalizedName });
            }
            else if(parentType == ParentObjectType.File)
            {
                // A file created from another file uses the same join, and Root stays as the
                // controller-level object set it.
                this.NormalizedName = Name.Replace('\\', '/');
                this.FullPath = FluentFTP.FtpExtensions.GetFtpPath(ftpHelper.ConnectInfo.Root, new string[] { this.Path, NormalizedName });
            }


            if (parsedOptions.ContainsKey(MODE_OPTION_KEY))
            {
                string stringMode = parsedOptions.GetOption(MODE_OPTION_KEY);
                if(!string.IsNullOrEmpty(stringMode))
                {
                    // Enum.Parse is case-sensitive and throws ArgumentException for unknown names.
                    // It also accepts numeric text such as "7", and IsDefined then rejects a
                    // number that matches no member. These throws happen outside the try block
                    // below, so they always reach the caller.
                    this.transferMode = (TransferModes)Enum.Parse(typeof(TransferModes), stringMode);
                    if (!Enum.IsDefined(typeof(TransferModes), transferMode))
                    {
                        throw new ArgumentException();
                    }
                }
            }

            // A bare @Create key with an empty value means Auto. Without the key, createType keeps
            // its default value.
            if (parsedOptions.ContainsKey(CREATE_OPTION_KEY))
            {
                this.createType = CreateTypes.Auto;
                string stringType = parsedOptions.GetOption(CREATE_OPTION_KEY);
                if (!string.IsNullOrEmpty(stringType))
                {
                    this.createType = (CreateTypes)Enum.Parse(typeof(CreateTypes), stringType);
                    if (!Enum.IsDefined(typeof(CreateTypes), createType))
                    {
                        throw new ArgumentException();
                    }
                }
            }

            bool updateProperties = true;
            try
            {
                // The entry is looked up in the listing of its parent directory on the server.
                string ftpDirectoryName = FluentFTP.FtpExtensions.GetFtpDirectoryName(FullPath);
                // For entries directly under the server root, an empty directory name is passed
                // after the working directory is reset.
                if (ftpDirectoryName == "/")
                {
                    ftpDirectoryName = "";
                    SetWorkingInitDirectory();
                }
                
                // The match uses Name as given, not NormalizedName. Find returns null when nothing
                // matches.
                FtpListItem ftpInfo = ftpHelper.GetChildrenDetails(ftpDirectoryName).Find(x => x.Name == Name);
                string localPath = FluentFTP.FtpExtensions.GetFtpPath(this.Path, new string[] { NormalizedName });

                // A missing entry is either an error or a creation request. The exception is an
                // object whose local path is the root itself, which exists without a listing
                // entry.
                if(ftpInfo == null && localPath != "/" && localPath != "\\")
                {
                    if (createType == CreateTypes.None)
                    {
                        // The catch below receives this exception and rethrows it, because
                        // createType is None.
                        throw new COMException("File not found.", Error.E_FILENOTFOUND);
                    }

                    CreateDirectoryOrFile();
                }
                else
                {
                    if (ftpInfo == null && (localPath == "/" || localPath == "\\"))
                    {
                        // The root appears in no listing, so it is taken as a directory.
                        this.attribute = ProvFileType.Directory;
                    }

                    else
                    {
                        if (ftpInfo.Type == FtpFileSystemObjectType.File)
                        {
                            this.attribute = ProvFileType.File;
                        }
                        else if (ftpInfo.Type == FtpFileSystemObjectType.Directory)
                        {
                            this.attribute = ProvFileType.Directory;
                        }
                        else
                        {
                            // Entry kinds other than file and directory, such as links, are
                            // refused. The catch below turns this into creation unless createType
                            // is None.
                            throw new NotSupportedException();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure in the block is rethrown only when createType is None; this covers
                // the listing, the lookup and the checks above. Otherwise the entry is created at
                // FullPath.
                if (createType == CreateTypes.None)
                {
                    updateProperties = false;
                    throw ex;
                }
                else
                {
                    CreateDirectoryOrFile();
                }
            }
            finally
            {
                // Skipped only on the rethrow path. In every other case size, date or children are
                // loaded now, and a failure there is stored and propagates out of initialization.
                if (updateProperties)
                {
                    this.UpdateProperty();
                }
            }
        }

        private void SetWorkingInitDirectory()
        {
            if (this.ftpHelper != null)
            {
                this.ftpHelper.SetWorkingDirectory(this.ftpHelper.ConnectInfo.InitDirectory);
            }
        }
        /// <summary>
        /// All four names are registered for both files and directories; each handler checks the
        /// attribute itself.
        /// </summary>
        private void SetupCommandExecutors()
        {
            RegistExecuteFunction("Refresh", new ExecuteProc(ExecuteRefresh));
            RegistExecuteFunction("Download", new ExecuteProc(ExecuteDownloadCommand));
            RegistExecuteFunction("Upload", new ExecuteProc(ExecuteUploadCommand));
            RegistExecuteFunction("Raw", new ExecuteProc(ExecuteFtpCommand));
        }

        /// <summary>
        /// The earlier failure is cleared first, so a successful Refresh makes the getters usable
        /// again. Files load their size and last-modified time, and directories load only their
        /// child names.
        /// </summary>
        private void UpdateProperty()
        {
            this.refreshException = null;

            try
            {
                if (this.attribute == ProvFileType.File)
                {
                    size = (int)this.ftpHelper.GetSize(FullPath, true);
                    dateLastModified = ftpHelper.GetLastModified(FullPath);
                }
                else
                {
                    this.children = ftpHelper.GetChildrenSummary(FullPath);
                }
            }
            catch (Exception ex)
            {
                // Stored before rethrowing, so later property reads report the same failure.
                this.refreshException = ex;
                throw ex;
            }
        }

        private void CreateDirectoryOrFile()
        {
            // Example with Auto: "log.txt" has extension ".txt" and becomes an empty file, while
            // "data" has none and becomes a directory. For any other createType neither branch
            // runs and nothing is created.
            if (createType == CreateTypes.File || (createType == CreateTypes.Auto && !string.IsNullOrEmpty(this.extension)))
            {
                this.ftpHelper.CreateFile(this.FullPath);
                this.attribute = ProvFileType.File;
            }
            else if (createType == CreateTypes.Directory || (createType == CreateTypes.Auto && string.IsNullOrEmpty(this.extension)))
            {
                this.ftpHelper.CreateDirectory(this.FullPath);
                this.attribute = ProvFileType.Directory;
            }
        }

        /// <summary>
        /// Reloads the cached properties. The option is ignored and null is returned.
        /// </summary>
        private object ExecuteRefresh(string command, object option)
        {
            this.UpdateProperty();

            return null;
        }

        /// <summary>
        /// Copies this entry from the server into the local tree under refPath. The local target is
        /// resolved by CreateDownloadDestPath.
        /// </summary>
        private object ExecuteDownloadCommand(string command, object option)
        {
            if (this.attribute == ProvFileType.File)
            {
                TransferFileParameter parsedOption = ParseDownloadFileCommandOption(option);

                ftpHelper.DownloadFile(parsedOption);
            }
            else
            {
                TransferDirectoryParameter parsedOption = ParseDownloadDirectoryCommandOption(option);
                ftpHelper.DownloadDirectory(parsedOption);
            }

            return null;
        }

        /// <summary>
        /// Only directories accept uploads; the local source named by the option is copied into
        /// this directory.
        /// </summary>
        private object ExecuteUploadCommand(string command, object option)
        {
            if (this.attribute == ProvFileType.File)
            {
                throw new NotSupportedException("The file does not support this command.");
            }

            AbstractTransferParameter parsedOption = ParseUploadCommandOption(option);

            if (parsedOption is TransferFileParameter)
            {
                ftpHelper.UploadFile(parsedOption as TransferFileParameter);
            }
            else if (parsedOption is TransferDirectoryParameter)
            {
                ftpHelper.UploadDirectory(parsedOption as TransferDirectoryParameter);
            }

            return null;
        }

        /// <summary>
        /// Passes FullPath and the option's text to the helper and returns whatever the helper
        /// returns.
        /// </summary>
        private object ExecuteFtpCommand(string command, object option)
        {
            if (this.attribute == ProvFileType.File)
            {
                throw new NotSupportedException("The file does not support this command.");
            }

            if (option == null)
            {
                throw new ArgumentNullException();
            }

            return ftpHelper.ExecuteFtpCommand(FullPath, option.ToString());
        }

        /// <summary>
        /// The option is either a string naming the local target or an array of [target,
        /// overwrite], and overwrite defaults to true. A second array element that is not a bool
        /// makes the cast throw InvalidCastException. A first element that is not a string becomes
        /// null, then empty in CreateDownloadDestPath.
        /// </summary>
        private TransferFileParameter ParseDownloadFileCommandOption(object option)
        {
            if (option == null)
            {
                throw new ArgumentNullException();
            }

            if (this.attribute == ProvFileType.Directory)
            {
                throw new NotSupportedException("The directory does not support this command.");
            }

            string sourcePath = string.Empty;
            bool overwrite = true;
            if (option.GetType().IsArray)
            {
                object[] arrayOption = ObjectToObjectArray(option);

                if (arrayOption.Length >= 1)
                {
                    sourcePath = arrayOption[0] as string;
                }
                if (arrayOption.Length >= 2)
                {
                    overwrite = (bool)arrayOption[1];
                }
            }
            else
            {
                sourcePath = option as string;
            }

            string destPath = CreateDownloadDestPath(sourcePath);
            bool useBinary = UseBinary();

            // FullPath is the source on the server and destPath is the local target.
            return new TransferFileParameter(FullPath, destPath, overwrite, useBinary);
        }

        /// <summary>
        /// ASCII mode means text. Auto means text only for ".txt", compared case-insensitively.
        /// Every other case means binary.
        /// </summary>
        private bool UseBinary()
        {
            bool useBinary = true;
            if (transferMode == TransferModes.ASCII)
            {
                useBinary = false;
            }
            else if (transferMode == TransferModes.Auto)
            {
                if (this.extension.ToLower() == ".txt")
                {
                    useBinary = false;
                }
            }

            return useBinary;
        }

        /// <summary>
        /// Accepts the same string or [target, overwrite] option as the file variant, but passes
        /// the transfer mode itself instead of a binary flag.
        /// </summary>
        private TransferDirectoryParameter ParseDownloadDirectoryCommandOption(object option)
        {
            if (option == null)
            {
                throw new ArgumentNullException();
            }

            if (this.attribute == ProvFileType.File)
            {
                throw new NotSupportedException("The file does not support this command.");
            }

            string sourcePath = string.Empty;
            bool overwrite = true;
            if (option.GetType().IsArray)
            {
                object[] arrayOption = ObjectToObjectArray(option);

                if (arrayOption.Length >= 1)
                {
                    sourcePath = arrayOption[0] as string;
                }
                if (arrayOption.Length >= 2)
                {
                    overwrite = (bool)arrayOption[1];
                }
            }
            else
            {
                sourcePath = option as string;
            }

            string destPath = CreateDownloadDestPath(sourcePath);

            return new TransferDirectoryParameter(FullPath, destPath, overwrite, transferMode);


        }

        /// <summary>
        /// A target that is empty or ends with '/' names a folder, and the entry's Name is appended
        /// to it; any other target is the full local name. Example with refPath "C:/work/" and Name
        /// "a.txt": "out/" gives "C:/work/out/a.txt" and "out/b.txt" gives "C:/work/out/b.txt". A
        /// rooted target such as "D:/x/" replaces refPath, because Path.Combine drops the parts
        /// before a rooted one.
        /// </summary>
        private string CreateDownloadDestPath(string inputPath)
        {
            if (inputPath == null)
            {
                inputPath = string.Empty;
            }

            // The leading '/' is removed so that Path.Combine appends the name as a relative part
            // instead of restarting at a root.
            string directory = Name.TrimStart('/');
            string destDirectory = inputPath.Replace('\\', '/');

            string destPath;
            // An empty destDirectory stands for refPath itself.
            if (destDirectory.Length == 0 || destDirectory[destDirectory.Length - 1] == '/')
            {
                destPath = System.IO.Path.Combine(this.refPath, destDirectory, directory).Replace('\\', '/');
            }
            else
            {
                destPath = System.IO.Path.Combine(this.refPath, destDirectory).Replace('\\', '/');
            }

            return destPath;
        }
        /// <summary>
        /// The option is a local path relative to refPath, given as a string or as an array of
        /// [path, overwrite]. Leading spaces are trimmed only in the array form. A null path, from
        /// a non-string option or element, makes Path.Combine throw ArgumentNullException.
        /// </summary>
        private AbstractTransferParameter ParseUploadCommandOption(object option)
        {
            if (option == null)
            {
                throw new ArgumentNullException();
            }

            if (this.attribute == ProvFileType.File)
            {
                throw new NotSupportedException("The file does not support this command.");
            }

            string sourceRelativePath = string.Empty;
            bool overwrite = true;
            if (option.GetType().IsArray)
            {
                object[] arrayOption = ObjectToObjectArray(option);

                if (arrayOption.Length >= 1)
                {
                    sourceRelativePath = arrayOption[0] as string;
                    if (sourceRelativePath != null)
                    {
                        sourceRelativePath = sourceRelativePath.TrimStart();
                    }
                }

                if (arrayOption.Length >= 2)
                {
                    overwrite = (bool)arrayOption[1];
                }
            }
            else
            {
                sourceRelativePath = option as string;
            }

            AbstractTransferParameter result = null;

            string sourceFullpath = System.IO.Path.Combine(this.refPath, sourceRelativePath);
            // Directories are checked first, so a path naming a local folder uploads the whole
            // folder. The destination keeps the local name under FullPath: refPath "C:/work/",
            // path "logs" and FullPath "/home/dir" give "/home/dir/logs".
            if (Directory.Exists(sourceFullpath))
            {
                DirectoryInfo directory = new DirectoryInfo(sourceFullpath);
                string destFullPath = System.IO.Path.Combine(this.FullPath, directory.Name).Replace('\\', '/');
                result = new TransferDirectoryParameter(sourceFullpath, destFullPath, overwrite, transferMode);

            }
            else if (File.Exists(sourceFullpath))
            {
                FileInfo file = new FileInfo(sourceFullpath);
                bool useBinary = UseBinary();
                string destFullPath = System.IO.Path.Combine(this.FullPath, file.Name).Replace('\\', '/');
                result = new TransferFileParameter(sourceFullpath, destFullPath, overwrite, useBinary);
            }
            else
            {
                // Reached when the path names nothing on the local disk.
                throw new IOException("Directory and file does not exist.");
            }

            return result;
        }

        /// <summary>
        /// Copies a one-dimensional array of any element type into an object[] through reflection.
        /// It reads Length and calls Array.CopyTo(Array, long), which boxes value-type elements
        /// such as bytes or ints. Null input gives null.
        /// </summary>
        private object[] ObjectToObjectArray(object obj)
        {
            object[] result = null;
            if (obj != null)
            {
                Type type = obj.GetType();

                result = new object[(int)type.GetProperty("Length").GetValue(obj, null)];

                Type[] types = new Type[] { typeof(System.Array), typeof(System.Int64) };
                MethodInfo method = type.GetMethod("CopyTo", types);

                object[] parameters = new object[] { result, 0 };
                method.Invoke(obj, parameters);
            }

            return result;
        }
        #endregion

        #region CaoManagedProvFileBase members
        /// <summary>
        /// Copies this entry to a server path that ConvertFTPFullPath derives from bstrName.
        /// Overwrite defaults to true. Its option value goes through bool.Parse, so text other than
        /// true or false, in any case, throws FormatException.
        /// </summary>
        public override void Copy(string bstrName, string bstrOption)
        {
            if (bstrName == null)
            {
                throw new ArgumentException();
            }

            // Copying the root would place the target inside the source, so a Name of "/" is
            // refused.
            if (this.Name == "/")
            {
                throw new COMException("The destination directory is a subdirectory of the source directory.", Error.E_SOURCEDESTSAME);
            }

            OptionStringParser parsedOption = new OptionStringParser(bstrOption);

            bool overwrite = true;
            if (parsedOption.ContainsKey(OVERWRITE_OPTION_KEY))
            {
                overwrite = bool.Parse(parsedOption.GetOption(OVERWRITE_OPTION_KEY));
            }

            string destPath = ConvertFTPFullPath(bstrName);

            // Directories are copied with the transfer mode, while files get a binary flag chosen
            // below.
            if (attribute == ProvFileType.Directory)
            {
                TransferDirectoryParameter td = new TransferDirectoryParameter(this.FullPath, destPath, overwrite, this.transferMode);
                this.ftpHelper.CopyDirectory(td);
            }
            else
            {
                // Binary unless the mode is ASCII, or the mode is Auto and the extension is
                // exactly ".txt".
                bool useBinary = true;

                if (this.transferMode == TransferModes.ASCII)
                {
                    useBinary = false;
                }
                else if (this.transferMode == TransferModes.Auto)
                {
                    if (this.extension == ".txt")
                    {
                        useBinary = false;
                    }
                }

                TransferFileParameter tf = new TransferFileParameter(this.FullPath, destPath, overwrite, useBinary);
                this.ftpHelper.CopyFile(tf);
            }

        }

        private string ConvertFTPFullPath(string destName)
        {
            string ftpDirectory = FluentFTP.FtpExtensions.GetFtpDirectoryName(this.FullPath);
            if (!ftpDirectory.EndsWith("/"))
            {
                ftpDirectory += "/";
            }

            // Backslashes become '/', runs of '/' collapse to one, and a blank name becomes empty.
            string destPath = string.IsNullOrWhiteSpace(destName) ? string.Empty : Regex.Replace(destName.Replace('\\', '/'), "[/]+", "/");

            // An empty name or "/" points at Root. With "/" the slash is kept, so the result names
            // a folder.
            if (destPath == "/" || destPath == string.Empty)
            {
                destPath = this.ftpHelper.ConnectInfo.Root + destPath;
            }

            // Normalized again because the join with Root can bring in backslashes or a doubled
            // '/'.
            destPath = Regex.Replace(destPath.Replace('\\', '/'), "[/]+", "/");
            // Relative names resolve against this entry's parent directory on the server, and
            // names starting with '/' resolve from the server root, following Uri resolution.
            Uri newUri = new Uri(new Uri(this.ftpHelper.ConnectInfo.BaseUri + ftpDirectory.TrimStart('/')), destPath);

            string result = newUri.LocalPath;
            // A result ending in '/' is a folder, so this entry's name is appended to it.
            if (result.EndsWith("/"))
            {
                result = FluentFTP.FtpExtensions.GetFtpPath(result, this.NormalizedName);
            }

            return result;
        }

        /// <summary>
        /// The cached attribute decides whether a directory or a file is removed. The object is not
        /// refreshed afterwards.
        /// </summary>
        public override void Delete(string bstrOption)
        {
            if (attribute == ProvFileType.Directory)
            {
                ftpHelper.DeleteDirectory(FullPath);
            }
            else if (attribute == ProvFileType.File)
            {
                ftpHelper.DeleteFile(FullPath);
            }
        }

        /// <summary>
        /// Uses the same option handling and destination rules as Copy, but the helper moves the
        /// entry instead of copying it.
        /// </summary>
        public override void Move(string bstrName, string bstrOption)
        {
            if (bstrName == null)
            {
                throw new ArgumentException();
            }

            if (this.Name == "/")
            {
                throw new COMException("The destination directory is a subdirectory of the source directory.", Error.E_SOURCEDESTSAME);
            }

            OptionStringParser parsedOption = new OptionStringParser(bstrOption);

            bool overwrite = true;
            if (parsedOption.ContainsKey(OVERWRITE_OPTION_KEY))
            {
                overwrite = bool.Parse(parsedOption.GetOption(OVERWRITE_OPTION_KEY));
            }

            string destPath = ConvertFTPFullPath(bstrName);

            if (attribute == ProvFileType.Directory)
            {
                TransferDirectoryParameter td = new TransferDirectoryParameter(this.FullPath, destPath, overwrite, this.transferMode);
                this.ftpHelper.MoveDirectory(td);
            }
            else
            {
                bool useBinary = true;

                if (this.transferMode == TransferModes.ASCII)
                {
                    useBinary = false;
                }
                else if (this.transferMode == TransferModes.Auto)
                {
                    if (this.extension == ".txt")
                    {
                        useBinary = false;
                    }
                }

                TransferFileParameter tf = new TransferFileParameter(this.FullPath, destPath, overwrite, useBinary);
                this.ftpHelper.MoveFile(tf);
            }
        }

        public override string Run(string bstrOption) { throw new NotSupportedException(); }


        /// <summary>
        /// Gives content access for files only: reading downloads the content, and writing uploads
        /// a replacement for the file.
        /// </summary>
        public override object Value
        {
            get
            {
                if (attribute == ProvFileType.Directory)
                {
                    throw new NotSupportedException("The directory does not support this command.");
                }

                return GetValue();
            }
            set
            {
                if (attribute == ProvFileType.Directory)
                {
                    throw new NotSupportedException("The directory does not support this command.");
                }

                PutValue(value);
            }
        }

        /// <summary>
        /// This is the reverse of UseBinary. Binary, or Auto with a non-".txt" extension, returns
        /// raw bytes. Every other case returns the text.
        /// </summary>
        private object GetValue()
        {
            bool useBinary = false;
            if (this.transferMode == TransferModes.Binary)
            {
                useBinary = true;
            }
            else if (this.transferMode == TransferModes.Auto)
            {
                if (this.extension.ToLower() != ".txt")
                {
                    useBinary = true;
                }
            }

            if (useBinary)
            {
                return ftpHelper.DownloadFile(this.FullPath, useBinary);
            }
            else
            {
                return ftpHelper.DownloadFileWithString(this.FullPath);
            }
        }

        /// <summary>
        /// A null value is refused before any mode or conversion work.
        /// </summary>
        private void PutValue(object value)
        {
            if (value == null)
            {
                throw new ArgumentException();
            }

            bool useBinary = true;
            // In Auto mode the value's type decides, not the extension: a string goes as text and
            // anything else as binary.
            if (this.transferMode == TransferModes.ASCII)
            {
                useBinary = false;
            }
            else if (this.transferMode == TransferModes.Auto)
            {
                if (value is string)
                {
                    useBinary = false;
                }
            }

            byte[] src = null;
            if (value is string)
            {
                // Text is sent as UTF-8, so "é" becomes two bytes.
                src = Encoding.UTF8.GetBytes(value as string);
            }
            else if (value.GetType().IsArray)
            {
                // Each element goes through Convert.ToByte. Values outside 0 to 255, such as 300,
                // throw OverflowException, and non-numeric strings throw FormatException.
                object[] elements = ObjectToObjectArray(value);
                src = new byte[elements.Length];
                for (long i = 0; i < elements.Length; i++)
                {
                    src[i] = Convert.ToByte(elements[i]);
                }
            }
            else
            {
                // A single scalar becomes a one-byte file; 65 uploads one byte with value 65.
                src = new byte[1];
                src[0] = Convert.ToByte(value);
            }

            // The overwrite flag is always true, so an existing file at FullPath is replaced.
            ftpHelper.UploadFile(src, FullPath, true, useBinary);
        }

        /// <summary>
        /// Creation time, access time, Help and ID are not offered; each of these accessors throws
        /// NotSupportedException.
        /// </summary>
        public override object DateCreated
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override object DateLastAccessed
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string Help
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override object ID
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Reads the child list from the server again on every call and caches it, instead of
        /// returning what UpdateProperty stored.
        /// </summary>
        public override object get_FileNames(string bstrOption)
        {
            if (attribute == ProvFileType.File)
            {
                throw new NotSupportedException("The file does not support this command.");
            }

            this.children = ftpHelper.GetChildrenSummary(FullPath);
            return this.children.ToArray();
        }

        /// <summary>
        /// Filters the controller's static systemVariableMap to file-level entries on every call.
        /// The order follows the map's key enumeration.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> list = new List<string>();
            foreach (SystemVariableInfo info in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.File)
                {
                    list.Add(info.Name);
                }
            }
            return list.ToArray();
        }
        #endregion

        /// <summary>
        /// The new child shares ftpHelper and refPath and gets this entry's path within Root as its
        /// parent path. Its FullPath therefore becomes Root, this entry's path and its own name.
        /// The name and option parameters are not read here.
        /// </summary>
        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            if (this.attribute == ProvFileType.File)
            {
                throw new NotSupportedException("The file does not support this command.");
            }

            string path = FluentFTP.FtpExtensions.GetFtpPath(this.Path, this.Name);
            
            return new CaoManagedProvFile(this.ftpHelper, path, refPath);
        }

        /// <summary>
        /// Files hold no variables, so every request throws.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            throw new NotSupportedException();
        }
    }
}
