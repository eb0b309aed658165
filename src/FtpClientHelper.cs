/*
 * Wraps a FluentFTP client to connect to an FTP or FTPS server and to transfer, copy, move,
 * delete, list, measure and run commands on files and directories. Initialize must run first: it
 * stores the connection settings, builds and connects the client, and records the server's
 * starting directory. The directory operations recurse through GetChildrenDetails and pass each
 * entry to the matching single-file method, choosing ASCII or binary for each file from the
 * TransferModes value. Many methods set the server's working directory before they list or upload
 * by bare name, so that directory is shared state that each such call leaves changed. Copy and
 * move go through memory (download the whole file, then upload it), and RenameToUniquePath picks a
 * numbered name when overwriting is off.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using FluentFTP;
using System.Runtime.InteropServices;
using System.Linq;

namespace CaoProv.FTPS
{
    /// <summary>
    /// FTPSクライアント(FluentFTP)の操作ヘルパークラスです。
    /// </summary>
    public class FtpClientHelper
    {
        /// <summary>
        /// 分割転送時に扱うバイト数のデフォルト値です。
        /// </summary>
        private const int BUFFER_SIZE = 81920000;

        #region Define Max Byte Size
        /// <summary>
        /// 最大バイトサイズを定義
        /// </summary>
        private const int MAX_BYTESIZE = 1912602624;

        /// <summary>
        /// 最大文字列サイズを定義
        /// </summary>
        private const int MAX_STRSIZE = 838860800;
        #endregion


        /// <summary>
        /// FluentFTPのFtpClientクラス
        /// </summary>
        private FtpClient ftpClient;

        /// <summary>
        /// 共有データです。
        /// </summary>
        public FtpRootInfo ConnectInfo { get; private set; }

        /// <summary>
        /// 指定された引数で、クライアントの初期化を行います。
        /// </summary>
        /// <param name="connectInfo"> 接続情報 </param>
        public void Initialize(FtpRootInfo connectInfo)
        {
            // 共有データの更新
            ConnectInfo = connectInfo;

            // クライアントのトレース機能の切り替え
            // SET OFF で、メッセージを表示しないこと
            FtpTrace.EnableTracing = connectInfo.EnableLog;

            // クライアントの各種プロパティの設定
            ftpClient = new FtpClient(ConnectInfo.Host, ConnectInfo.Port, ConnectInfo.User, ConnectInfo.Password);

			// With SSL on, the client uses explicit FTPS, which upgrades the plain control
			// connection, and it is limited to the configured protocol set.
			if (ConnectInfo.EnabledSsl)
			{
                // sslプロトコル
                ftpClient.SslProtocols = connectInfo.SslProtocols;

                // 明示的に暗号化指定
                ftpClient.EncryptionMode = FtpEncryptionMode.Explicit;
                // The handler accepts a server certificate only when SslPolicyErrors is None. Any
                // chain, name or availability error makes the handshake fail.
                ftpClient.ValidateCertificate += OnValidateCertificate;
			}

			//　コントロールチャネル再利用
			ftpClient.SocketKeepAlive = true;

            // パッシブモード
            ftpClient.DataConnectionType = (ConnectInfo.IsPassive) ? FtpDataConnectionType.PASV : FtpDataConnectionType.AutoActive;

            // 文字エンコード設定
            ftpClient.Encoding = Encoding.UTF8;

            // 日時を表示用に
            ftpClient.TimeConversion = FtpDate.LocalTime;

            // FTPサーバへ接続実施
            ftpClient.Connect();

            // カレントを初期位置に
            ConnectInfo.InitDirectory = ftpClient.GetWorkingDirectory();
        }

		/// <summary>
		/// FTP接続を切断します。
		/// </summary>
		public void Disconnect()
        {
            // Disconnect happens before Dispose, and the field is then cleared. Any helper call
            // after this, before Initialize runs again, has no client to use.
            ftpClient.Disconnect();
            ftpClient.Dispose();
            ftpClient = null;
        }

        /// <summary>
        /// ディレクトリを再帰的にダウンロードします。
        /// </summary>
        /// <param name="param"></param>
        public void DownloadDirectory(TransferDirectoryParameter param)
        {
            // コピー先フォルダを作る
            Directory.CreateDirectory(param.DestPath);

            // ディレクトリ以下にあるファイル、ディレクトリを取得
            foreach (var source in GetChildrenDetails(param.SourcePath))
            {
                // The listing comes from GetListing with NoPath, so Name is the bare entry name.
                // It is joined onto the local destination with Path.Combine.
                var shortName = source.Name;
                var destFullPath = Path.Combine(param.DestPath, shortName);

                // Files are downloaded and directories are recursed into. Any other listing type,
                // such as a link, is skipped.
                switch (source.Type)
                {
                    case FtpFileSystemObjectType.File:
                        // ファイルなら転送モードを判定してダウンロード
                        bool isBinary = true;
                        // The ASCII setting forces text mode for every file, and Binary or any
                        // other value leaves isBinary true.
                        switch (param.TransferMode)
                        {
                            case TransferModes.ASCII:
                                isBinary = false;
                                break;
                            // Auto uses the ".txt" suffix checked with EndsWith, which is
                            // case-sensitive here. "a.txt" goes as ASCII, while "a.TXT" and
                            // "a.log" go as binary.
                            case TransferModes.Auto:
                                // テキストファイルと判定された場合はアスキーでそれ以外はバイナリで処理する。
                                if (source.Name.EndsWith(".txt"))
                                    isBinary = false;
                                break;
                            default:
                                break;
                        }

                        // The child parameter inherits Overwrite, and the directory transfer mode
                        // has already been reduced to a single flag for this file.
                        var paramFile = new TransferFileParameter(source.FullName, destFullPath, param.Overwrite, isBinary);
                        DownloadFile(paramFile);
                        break;
                    case FtpFileSystemObjectType.Directory:
                        // ディレクトリなら再起処理
                        var paramDir = new TransferDirectoryParameter(source.FullName, destFullPath, param.Overwrite, param.TransferMode);
                        // Depth-first recursion: each subdirectory is fully downloaded before the
                        // loop moves on. GetChildrenDetails changes the server's working directory
                        // on each call.
                        DownloadDirectory(paramDir);
                        break;
                    default:
                        // 他になし
                        break;
                }
            }
        }

        /// <summary>
        /// ファイルのダウンロードを行います。
        /// </summary>
        /// <param name="param"></param>
        public void DownloadFile(TransferFileParameter param)
        {
            // 上書きするかどうか
            var existsMode = FtpLocalExists.Skip;
            // Without overwrite, FluentFTP's Skip mode leaves an existing local file untouched,
            // and that does not count as a failure.
            if (param.Overwrite)
                existsMode = FtpLocalExists.Overwrite;

            ftpClient.DownloadDataType = (param.UseBinary) ? FtpDataType.Binary : FtpDataType.ASCII;
            // The first argument is the local target and the second is the remote source.
            // Verification is off and no progress callback is passed.
            FtpStatus result = ftpClient.DownloadFile(param.DestPath, param.SourcePath, existsMode, FtpVerify.None, null);

            // Only the Failed status is turned into an exception, so a Skipped result returns
            // normally.
            if (result == FtpStatus.Failed)
            {
                throw new IOException("File download failed.");
            }
        }

        /// <summary>
        /// ファイルのダウンロードを行います。
        /// </summary>
        /// <param name="absolutePath">FTPサーバー上のファイル絶対パス</param>
        /// <returns></returns>
        public byte[] DownloadFile(string absolutePath, bool useBinary)
        {
            // Returns the whole remote file as a byte array, after checking its size against
            // MAX_BYTESIZE.
            byte[] dledBytes = null;

            // ファイルのバイトサイズを取得
            var total = GetSize(absolutePath, useBinary);

            // 取得ファイルが0バイトの場合は以降の処理は行わない
            if (total == 0)
            {
                // A zero size returns an empty array without any download.
                return new byte[0];
            }

            // 最大バイトサイズ
            if (total > MAX_BYTESIZE)
            {
                // Files larger than MAX_BYTESIZE are rejected with E_OUTOFMEMORY before any memory
                // is reserved.
                throw new COMException("Out of Memory.", Error.E_OUTOFMEMORY);
            }

            // 一時的にバイトを確保
            try
            {
                // This allocation of the full size tests up front whether that much memory is
                // available. A failure is reported as a COMException carrying E_OUTOFMEMORY
                // instead of the runtime's own exception.
                dledBytes = new byte[total];
            }
            catch
            {
                throw new COMException("Out of Memory.", Error.E_OUTOFMEMORY);
            }

            // ファイルをダウンロード
            ftpClient.DownloadDataType = (useBinary) ? FtpDataType.Binary : FtpDataType.ASCII;
            // Download writes its own array into the out parameter, so the result comes from the
            // transfer and not from the buffer allocated above.
            ftpClient.Download(out dledBytes, absolutePath);

            return dledBytes;
        }

        /// <summary>
        /// ファイルのダウンロードを行います。
        /// </summary>
        /// <param name="absolutePath">FTPサーバー上のファイル絶対パス</param>
        /// <returns></returns>
        public string DownloadFileWithString(string absolutePath)
        {
            // Reads a remote file as text over an ASCII transfer. Its size is checked in bytes
            // against MAX_STRSIZE.
            string dledStr = string.Empty;

            // ファイルのバイトサイズを取得
            // NOTE:DownloadFileではテキストファイルとして取得
            var total = GetSize(absolutePath, useBinary: false);

            // 取得ファイルが0バイトの場合は以降の処理は行わない
            if (total == 0)
            {
                // A zero-byte file yields an empty string with no transfer.
                return string.Empty;
            }

            // 最大文字列サイズ
            if (total > MAX_STRSIZE)
            {
                throw new COMException("Out of Memory.", Error.E_OUTOFMEMORY);
            }

            // The file is buffered entirely in a MemoryStream before it is decoded.
            using (Stream ftpStream = new MemoryStream())
            {
                ftpClient.DownloadDataType = FtpDataType.ASCII;
                ftpClient.Download(ftpStream, absolutePath);

                // The stream must be rewound after Download has written to it, or ReadToEnd would
                // start at the end and return "".
                ftpStream.Position = 0;
                // A StreamReader built with no encoding decodes as UTF-8 and honours a byte-order
                // mark if one is present.
                using (var reader = new StreamReader(ftpStream))
                {
                    try
                    {
                        dledStr = reader.ReadToEnd();
                    }
                    catch
                    {
                        // Any failure while decoding, not only a lack of memory, is reported as
                        // E_OUTOFMEMORY.
                        throw new COMException("Out of Memory.", Error.E_OUTOFMEMORY);
                    }
                }
            }

            return dledStr;
        }
        /// <summary>
        /// ディレクトリを再帰的に作成します。
        /// </summary>
        /// <param name="absolutePath"></param>
        public void CreateDirectory(string absolutePath)
        {
            // Every caller in this class wraps this call in an empty catch. Whatever the server
            // reports, for example that the directory already exists, is ignored there.
            ftpClient.CreateDirectory(absolutePath);
        }

        /// <summary>
        /// 空のファイルを作成します。
        /// <br>
        /// [abstract]<br>
        /// 一元的な処理として、0バイトファイルを作成します。
        /// </br>
        /// </summary>
        /// <param name="absolutePath"></param>
        public void CreateFile(string absolutePath)
        {
            // An empty array uploaded with Overwrite produces a zero-byte file. If the file
            // already exists, it is replaced by an empty one.
            byte[] bytes = { };

            // 親へ移動
            var parentPath = absolutePath.GetFtpDirectoryName();
            // The working directory is set to the parent so the upload below can use the bare file
            // name. The server is left in that directory afterwards.
            ftpClient.SetWorkingDirectory(parentPath);

            // アップロード（新規の場合は無条件で上書）
            var name = absolutePath.GetFtpFileName();

            var result = ftpClient.Upload(bytes, name, FtpRemoteExists.Overwrite);

            if (result == FtpStatus.Failed)
            {
                throw new IOException("File create failed.");
            }
        }

        /// <summary>
        /// ディレクトリ下の子要素情報の一覧を取得します。
        /// </summary>
        /// <param name="absolutePath"></param>
        /// <returns></returns>
        public List<FtpListItem> GetChildrenDetails(string absolutePath)
        {
            // 共有データ存在チェック
            if (ConnectInfo == null)
            {
                // ConnectInfo is set only by Initialize, so this is the guard that raises the
                // UNINITIALIZE HRESULT as an exception.
                throw Marshal.GetExceptionForHR(Error.UNINITIALIZE);
            }

            // カレントデレクトリを取得
            ftpClient.SetWorkingDirectory(absolutePath);

            // リストを取得
            // FluentFTPでは、./ 及び ../ が対象外になっている
            var retLst = new List<FtpListItem>();
            // An empty path lists the current directory, which is why SetWorkingDirectory must
            // come first. NoPath keeps entry names short.
            retLst.AddRange(ftpClient.GetListing("", FtpListOption.NoPath));

            return retLst;
        }

        /// <summary>
        /// ディレクトリ下の子要素名の一覧を取得します。
        /// </summary>
        /// <param name="absolutePath"></param>
        /// <returns></returns>
        public List<string> GetChildrenSummary(string absolutePath)
        {
            // 共有データ存在チェック
            if (ConnectInfo == null)
            {
                throw Marshal.GetExceptionForHR(Error.UNINITIALIZE);
            }

            // カレントデレクトリを取得
            ftpClient.SetWorkingDirectory(absolutePath);

            // リストを取得
            // FluentFTPでは、./ 及び ../ が対象外になっている
            var retLst = new List<string>();
            // Same listing as GetChildrenDetails, reduced to bare names. RenameToUniquePath
            // compares these names, ignoring case.
            retLst.AddRange(ftpClient.GetListing("", FtpListOption.NoPath).Select(x => x.Name));

            return retLst;
        }

        /// <summary>
        /// ファイルサイズを取得します。
        /// </summary>
        /// <param name="absolutePath">絶対パス</param>
        /// <param name="useBinary">true何もしない、false ASCIIモードに変更</param>
        /// <returns></returns>
        public long GetSize(string absolutePath, bool useBinary = true)
        {
            // Asks the server for the size first. Only a negative result triggers the listing
            // fallback.
            long size = 0;

            // NOTE:FluentFTPで提供されているGetFileSizeの確実性を信用する。
            size = ftpClient.GetFileSize(absolutePath);

            // サイズ内が取得できないとき
            if (size < 0)
            {
                // 親ディレクトリを取得
                var folderPath = absolutePath.GetFtpDirectoryName();

                // ディレクトリを取得
                var file = GetChildrenDetails(folderPath).
                                FirstOrDefault(x => x.FullName == absolutePath);

                // 見つからない場合はファイルが存在しないと判断
                if (file == null)
                {
                    // The fallback needs an entry whose FullName equals absolutePath exactly. If
                    // no entry matches, the file is treated as missing.
                    throw new COMException("File not found.", Error.E_FILENOTFOUND);
                }

                // The size comes from the directory listing, so it is whatever the server reported
                // there.
                size = file.Size;
            }

            return size;
        }
        
        /// <summary>
        /// FtpClientを利用し、ファイルの最終更新日時を取得します。
        /// </summary>
        /// <param name="absolutePath"></param>
        /// <returns></returns>
        public DateTime GetLastModified(string absolutePath)
        {
            // Like GetSize: the server query comes first, and DateTime.MinValue serves as the "not
            // available" marker that triggers the listing fallback.
            DateTime modified = ftpClient.GetModifiedTime(absolutePath);

            if (modified == DateTime.MinValue)
            {
                // 親ディレクトリを取得
                var folderPath = absolutePath.GetFtpDirectoryName();

                // ディレクトリを取得
                var file = GetChildrenDetails(folderPath).
                                FirstOrDefault(x => x.FullName == absolutePath);

                // 見つからない場合はファイルが存在しないと判断
                if (file == null)
                {
                    // With no exact FullName match in the parent's listing, this is reported as a
                    // missing file.
                    throw new COMException("File not found.", Error.E_FILENOTFOUND);
                }

                modified = file.Modified;
            }

            return modified;
        }

        /// <summary>
        /// 単一ファイルのアップロードを行います。
        /// </summary>
        /// <param name="param"></param>
        public void UploadFile(TransferFileParameter param)
        {
            // The parent of the remote destination is created first. Any exception from doing so
            // is ignored.
            var destParentPath = param.DestPath.GetFtpDirectoryName();
            try
            {
                // アップロード先ディレクトリを作成
                CreateDirectory(destParentPath);
            }
            // アップロード先ディレクトリは作成済みのため、無視
            catch { }

            // 同じパスがあるか確認。あれば番号を付けてリネーム。
            var destNewPath = param.DestPath;
            // Without overwrite, the destination name is changed to avoid clashing with names
            // already present in the parent directory. The parent is listed again for each file.
            if (!param.Overwrite)
            {
                var uploadedList = GetChildrenSummary(destParentPath);
                destNewPath = RenameToUniquePath(uploadedList, param.DestPath);
            }

            // アップロード
            ftpClient.UploadDataType = (param.UseBinary) ? FtpDataType.Binary : FtpDataType.ASCII;
            // Only the final name is used, because the upload below is relative to the parent set
            // as the working directory.
            var destName = destNewPath.GetFtpFileName();

            ftpClient.SetWorkingDirectory(destParentPath);
            // Overwrite mode is passed even when overwriting is off, because the name was already
            // made unique above.
            var result = ftpClient.UploadFile(param.SourcePath, destName,
                                                FtpRemoteExists.Overwrite);

            // Only Failed raises an error, so any other status counts as success.
            if (result == FtpStatus.Failed)
            {
                throw new IOException("File upload failed.");
            }
        }

        /// <summary>
        /// 単一ファイルのアップロードを行います。
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destPath"></param>
        /// <param name="overwrite"></param>
        /// <param name="useBinary"></param>
        public void UploadFile(IEnumerable<byte> source, string destPath, bool overwrite, bool useBinary)
        {
            // The same flow as the parameter-based UploadFile, but the content comes from memory:
            // the sequence is copied into an array and uploaded under the unique or original name.
            var destParentPath = destPath.GetFtpDirectoryName();
            try
            {
                // アップロード先ディレクトリを作成
                CreateDirectory(destParentPath);
            }
            // アップロード先ディレクトリは作成済みのため、無視
            catch { }

            // 同じパスがあるか確認。あれば番号を付けてリネーム。
            var destNewPath = destPath;
            if (!overwrite)
            {
                var uploadedList = GetChildrenSummary(destParentPath);
                destNewPath = RenameToUniquePath(uploadedList, destPath);
            }

            // アップロード
            ftpClient.UploadDataType = (useBinary) ? FtpDataType.Binary : FtpDataType.ASCII;
            var destName = destNewPath.GetFtpFileName();

            ftpClient.SetWorkingDirectory(destParentPath);
            // ToArray materializes the whole byte sequence before the upload starts.
            var result = ftpClient.Upload(source.ToArray(), destName,
                                                FtpRemoteExists.Overwrite);

            if (result == FtpStatus.Failed)
            {
                throw new IOException("File upload failed.");
            }
        }

        /// <summary>
        /// ディレクトリ下のファイルを再帰的にアップロードします。
        /// </summary>
        /// <param name="param"></param>
        public void UploadDirectory(TransferDirectoryParameter param)
        {
            // A missing local source directory stops the upload before anything is created on the
            // server.
            if (!Directory.Exists(param.SourcePath))
            {
                throw new IOException("Directory does not exist.");
            }
            // ディレクトリを作成
            try
            {
                // Errors from creating the remote directory are ignored, so an existing target
                // directory does not stop the upload.
                CreateDirectory(param.DestPath);
            }
            // アップロード先ディレクトリは作成済みのため、無視
            catch { }

            // 転送元パスのファイル情報一覧取得
            var info = new DirectoryInfo(param.SourcePath);

            // ディレクトリ下の各サブディレクトリをアップロード
            foreach (var dirInfo in info.GetDirectories())
            {
                // Subdirectories are handled before the files in each directory, and each is fully
                // uploaded by recursion before the next one starts.
                var destDirPath = FtpExtensions.GetFtpPath(param.DestPath, dirInfo.Name);
                var paramDir = new TransferDirectoryParameter(dirInfo.FullName, destDirPath, param.Overwrite, param.TransferMode);
                UploadDirectory(paramDir);
            }

            // ディレクトリ下の各ファイルをアップロード
            foreach (var source in info.GetFiles())
            {
                // ファイルをアップロード
                bool isBinary = true;
                switch (param.TransferMode)
                {
                    case TransferModes.ASCII:
                        isBinary = false;
                        break;
                    // For uploads, Auto compares the lower-cased local extension, so both "a.txt"
                    // and "a.TXT" go as ASCII.
                    case TransferModes.Auto:
                        // テキストファイルと判定された場合はアスキーでそれ以外はバイナリで処理する。
                        if (source.Extension.ToLower() == ".txt")
                            isBinary = false;
                        break;
                    default:
                        break;
                }

                // The remote path is built from the destination and the local short name, so the
                // directory's shape is kept on the server.
                var destFilePath = FtpExtensions.GetFtpPath(param.DestPath, source.Name);
                var paramFile = new TransferFileParameter(source.FullName, destFilePath, param.Overwrite, isBinary);
                UploadFile(paramFile);
            }
        }

        /// <summary>
        /// ディレクトリ下のファイルを再帰的にコピーします。
        /// </summary>
        /// <param name="param"></param>
        public void CopyDirectory(TransferDirectoryParameter param)
        {
            // 転送先が転送元と同じ場合、あるいはサブディレクトリの場合はエラー
            if (IsSameOrSubDirectory(param.DestPath, param.SourcePath))
            {
                throw new COMException("The destination directory is a subdirectory of the source directory.",
                    Error.E_SOURCEDESTSAME);
            }

            // コピー先フォルダを作る
            // NOTE: 既にフォルダがあるとエラー（これは想定通り）になるため、握りつぶす
            try
            {
                // An existing destination directory makes the creation fail, and that error is
                // ignored.
                CreateDirectory(param.DestPath);
            }
            catch { }

            // ディレクトリ以下にあるファイル、ディレクトリを取得
            foreach (var source in GetChildrenDetails(param.SourcePath))
            {
                var shortName = source.Name;
                // Each child's destination is the destination directory joined with the child's
                // bare name.
                var destPath = FtpExtensions.GetFtpPath(param.DestPath, shortName);

                // ファイルかディレクトリかを判定
                if (source.Type == FtpFileSystemObjectType.File)
                {
                    // ファイルなら転送モードを判定してコピー
                    bool isBinary = true;
                    switch (param.TransferMode)
                    {
                        case TransferModes.ASCII:
                            isBinary = false;
                            break;
                        case TransferModes.Auto:
                            // テキストファイルと判定された場合はアスキーでそれ以外はバイナリで処理する。
                            if (source.Name.EndsWith(".txt"))
                                isBinary = false;
                            break;
                        default:
                            break;
                    }

                    var paramFile = new TransferFileParameter(source.FullName, destPath, param.Overwrite, isBinary);
                    // Each file is copied through memory by CopyFile, with the mode chosen above.
                    CopyFile(paramFile);
                }
                else
                {
                    // ディレクトリなら再起処理
                    var paramDir = new TransferDirectoryParameter(source.FullName, destPath, param.Overwrite, param.TransferMode);
                    CopyDirectory(paramDir);
                }
            }
        }

        /// <summary>
        /// 指定されたファイルを直接コピーします。
        /// </summary>
        /// <param name="param"></param>
        public void CopyFile(TransferFileParameter param)
        {
            // 転送先が転送元と同じ場合
            if (param.SourcePath.Equals(param.DestPath, StringComparison.InvariantCultureIgnoreCase))
            {
                // The paths are compared ignoring case, so "/a/B.txt" and "/A/b.txt" count as the
                // same file and are refused.
                throw new IOException("The source and destination are the same.");
            }

            // 親パスを取得（取得できない場合はすでにあるものとする(ルートは確実にあるものと想定)
            var destParentPath = param.DestPath.GetFtpDirectoryName();
            // Any error while creating the parent is ignored.
            try
            {
                CreateDirectory(destParentPath);
            }
            catch { }

            // 同じパスがあるか確認。あれば番号を付けてリネーム。
            var destNewPath = param.DestPath;
            // Without overwrite, the copy takes the next free numbered name: "b.txt" becomes
            // "b1.txt" if "b.txt" exists.
            if (!param.Overwrite)
            {
                var uploadedList = GetChildrenSummary(destParentPath);
                destNewPath = RenameToUniquePath(uploadedList, param.DestPath);
            }

            // 転送元ファイルの内容を、メモリに取り込み、アップロード
            byte[] fileBytes = default;
            // The whole source file is read into memory, so the size of a copy is limited by
            // available memory.
            ftpClient.Download(out fileBytes, param.SourcePath);

            // アップロード
            var destName = destNewPath.GetFtpFileName();

            // The upload goes relative to the destination parent, which stays the working
            // directory after this call.
            ftpClient.SetWorkingDirectory(destParentPath);
            var result = ftpClient.Upload(fileBytes, destName,
                                                FtpRemoteExists.Overwrite);

            if (result == FtpStatus.Failed)
            {
                throw new IOException("File copy failed.");
            }
        }

        /// <summary>
        /// ディレクトリ下のファイルを再帰的に移動します。
        /// </summary>
        /// <param name="param"></param>
        public void MoveDirectory(TransferDirectoryParameter param)
        {
            // 転送先が転送元と同じ場合、あるいはサブディレクトリの場合はエラー
            if (IsSameOrSubDirectory(param.DestPath, param.SourcePath))
            {
                // Same guard as CopyDirectory. Without it the move could delete the subtree it is
                // writing into.
                throw new COMException("The destination directory is a subdirectory of the source directory.",
                    Error.E_SOURCEDESTSAME);
            }

            // コピー先フォルダを作る
            // NOTE: 既にフォルダがあるとエラー（これは想定通り）になるため、握りつぶす
            try
            {
                // Creation errors, such as an existing destination, are ignored.
                CreateDirectory(param.DestPath);
            }
            catch { }

            // ディレクトリ以下にあるファイル、ディレクトリを取得
            foreach (var source in GetChildrenDetails(param.SourcePath))
            {
                var shortName = source.Name;
                var destPath = FtpExtensions.GetFtpPath(param.DestPath, shortName);

                // ファイルかディレクトリかを判定
                if (source.Type == FtpFileSystemObjectType.File)
                {
                    // ファイルなら転送モードを判定して移動
                    bool isBinary = true;
                    switch (param.TransferMode)
                    {
                        case TransferModes.ASCII:
                            isBinary = false;
                            break;
                        case TransferModes.Auto:
                            // テキストファイルと判定された場合はアスキーでそれ以外はバイナリで処理する。
                            if (source.Name.EndsWith(".txt"))
                                isBinary = false;
                            break;
                        default:
                            break;
                    }

                    // Each file is moved individually: it is copied, then the source is deleted.
                    // Entries that are neither files nor directories are left where they are.
                    var paramFile = new TransferFileParameter(source.FullName, destPath, param.Overwrite, isBinary);
                    MoveFile(paramFile);
                }
                else if (source.Type == FtpFileSystemObjectType.Directory)
                {
                    // ディレクトリなら再起処理
                    var paramDir = new TransferDirectoryParameter(source.FullName, destPath, param.Overwrite, param.TransferMode);
                    // Subdirectories are emptied and removed by recursion before this level
                    // removes its own source directory.
                    MoveDirectory(paramDir);
                }
            }

            // 削除
            ftpClient.DeleteDirectory(param.SourcePath);
        }

        /// <summary>
        /// 指定されたファイルを直接移動します。
        /// </summary>
        /// <param name="param"></param>
        public void MoveFile(TransferFileParameter param)
        {
            // 転送先が転送元と同じ場合
            if (param.SourcePath.Equals(param.DestPath, StringComparison.InvariantCultureIgnoreCase))
            {
                // A case-insensitive match refuses the move before anything is transferred or
                // deleted.
                throw new IOException("The source and destination are the same.");
            }

            // 親パスを取得（取得できない場合はすでにあるものとする(ルートは確実にあるものと想定)
            var destParentPath = param.DestPath.GetFtpDirectoryName();
            try
            {
                CreateDirectory(destParentPath);
            }
            catch { }

            // 同じパスがあるか確認。あれば番号を付けてリネーム。
            var destNewPath = param.DestPath;
            // Without overwrite the file lands under a numbered name, so the source can still be
            // deleted without losing an existing file.
            if (!param.Overwrite)
            {
                var uploadedList = GetChildrenSummary(destParentPath);
                destNewPath = RenameToUniquePath(uploadedList, param.DestPath);
            }

            // アップロード
            byte[] fileBytes = default;
            // The source is read fully into memory before the upload.
            ftpClient.Download(out fileBytes, param.SourcePath);

            var destName = destNewPath.GetFtpFileName();

            ftpClient.SetWorkingDirectory(destParentPath);
            var result = ftpClient.Upload(fileBytes, destName,
                                                FtpRemoteExists.Overwrite);

            if (result == FtpStatus.Failed)
            {
                // A failed upload throws here, before the delete, so the source file remains.
                throw new IOException("File move failed.");
            }

            // 削除
            ftpClient.DeleteFile(param.SourcePath);
        }

        /// <summary>
        /// ディレクトリを削除します。
        /// </summary>
        /// <param name="absolutePath"></param>
        public void DeleteDirectory(string absolutePath)
        {
            // Passes the path straight to FluentFTP, with no existence or emptiness check here.
            ftpClient.DeleteDirectory(absolutePath);
        }

        /// <summary>
        /// ファイルを削除します。
        /// </summary>
        /// <param name="absolutePath"></param>
        public void DeleteFile(string absolutePath)
        {
            // Passes the path straight to FluentFTP, with no existence check here.
            ftpClient.DeleteFile(absolutePath);
        }

        /// <summary>
        /// FTPサーバにリモートコマンドを実行します。
        /// </summary>
        /// <param name="absolutePath"></param>
        public object ExecuteFtpCommand(string absolutePath, string command)
        {
            // command処理を開始
            ftpClient.SetWorkingDirectory(absolutePath);
            // The command runs with absolutePath as the working directory, so relative arguments
            // in it resolve there.
            var reply = ftpClient.Execute(command);

            // On success the server's message is returned, and otherwise the error message.
            var sMsg = (reply.Success) ? reply.Message : reply.ErrorMessage;
            
            // The caller receives a two-element array: the success flag, then the message.
            return new object[] { reply.Success, sMsg };
        }

        #region private functions
        /// <summary>
        /// ファイルサイズに基づいて、分割転送でやり取りするサイズを定義します。
        /// </summary>
        /// <param name="fileSize">ファイルサイズ</param>
        /// <returns>サイズのリスト</returns>
        private List<int> CalculateSeekSizeList(long fileSize)
        {
            var uList = new List<int>();

            if (fileSize <= 0)
            {
                return uList;
            }

            // ファイルサイズが定義済みのバイトサイズの何倍か
            var nTimes = fileSize / BUFFER_SIZE;

            // 定義済みのバイトサイズですべて転送できるか
            for (int i = 0; i < nTimes; i++)
            {
                uList.Add(BUFFER_SIZE);
            }

            // 残りのバイトサイズまで到達しているか
            var nSurplus = fileSize % BUFFER_SIZE;
            if (nSurplus > 0)
            {
                uList.Add((int)nSurplus);
            }

            return uList;
        }

        /// <summary>
        /// 新規パスに番号を付与してリネームします。
        /// </summary>
        /// <param name="sourceList">比較処理を行うリスト</param>
        /// <param name="sourcePath">比較元となるパス</param>
        /// <param name="index">判定番号</param>
        /// <returns>新規パス</returns>
        private string RenameToUniquePath(List<string> sourceList, string sourcePath, int? index = null)
        {
            // Recursive search for a free name. Index is null on the first call, which tests the
            // original name. Each clash retries with index+1, inserting the number before the
            // extension.
            string resultPath = sourcePath;

            // 指定されたindex時は暫定でリネーム（拡張子なども保護）
            if (index != null)
            {
                var parentPath = sourcePath.GetFtpDirectoryName();
                var fileExtension = Path.GetExtension(sourcePath);
                // The extension is removed from the short name with Replace, and the number is
                // then inserted between name and extension.
                var fileName = string.IsNullOrEmpty(fileExtension) ?
                                    sourcePath.GetFtpFileName() :
                                    sourcePath.GetFtpFileName().Replace(fileExtension, "");

                // For "/d/a.txt" with index 2, fileName "a" and extension ".txt" give "a2.txt",
                // placed under "/d".
                var afterFileName = string.Format("{0}{1}{2}", fileName, index, fileExtension);

                resultPath = FtpExtensions.GetFtpPath(parentPath, afterFileName);
            }
            // 指定されない場合は0を定義
            else
            {
                // The first call tests the unnumbered name, and a clash jumps straight to index 1.
                // With "a.txt" and "a1.txt" present, the result is "/d/a2.txt".
                index = 0;
            }

            string sourcePathBack = resultPath;
            var shortName = resultPath.GetFtpFileName();

            // 指定されたファイルパスと同名のファイルが存在した場合、同じ処理で再起チェック→番号を付与したパスを生成
            foreach (var item in sourceList)
            {
                // 先にファイル名を比較（大文字小文字は無視して判定）
                if (item.Equals(shortName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Each retry starts again from the original sourcePath and not from the
                    // numbered one, so numbers replace each other and are never stacked.
                    sourcePathBack = RenameToUniquePath(sourceList, sourcePath, index + 1);
                    break;
                }
            }

            // The result passes through GetFtpPath before it is returned.
            return sourcePathBack.GetFtpPath();
        }

        /// <summary>
        /// 指定されたパスが、同じディレクトリか、サブディレクトリかを判定します。
        /// </summary>
        /// <param name="destPath"></param>
        /// <param name="sourcePath"></param>
        private bool IsSameOrSubDirectory(string destPath, string sourcePath)
        {
            // 【転送先が転送元と同じ場合】
            if (destPath.Equals(sourcePath, StringComparison.InvariantCultureIgnoreCase))
            {
                // Identical paths, ignoring case, count as the same directory.
                return true;
            }
            // 【転送先が転送元のサブディレクトリに含まれる場合】
            else
            {
                // The trailing "/" prevents false matches: with source "/a", destination "/a/b"
                // gives true but "/ab" gives false.
                var sourceFullPath = (sourcePath.EndsWith("/")) ? sourcePath : sourcePath + "/";

                return destPath.StartsWith(sourceFullPath, StringComparison.InvariantCultureIgnoreCase);
            }
        }
        #endregion

        /// <summary>
        /// カレントディレクトリを変更します。
        /// </summary>
        /// <param name="absolutePath"></param>
        public void SetWorkingDirectory(string absolutePath)
        {
            // Changes the server's working directory, which later relative listings and uploads
            // depend on.
            ftpClient.SetWorkingDirectory(absolutePath);
        }

        #region Https

        private bool OnRemoteCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool validates = false;

            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                validates = true;
            }

            return validates;
        }

        /// <summary>
        /// Handles FluentFTP's certificate event: it rejects by default and accepts only when there
        /// are no SSL policy errors at all.
        /// </summary>
        private void OnValidateCertificate(FtpClient control, FtpSslValidationEventArgs e)
        {
            e.Accept = false;

            if (e.PolicyErrors == SslPolicyErrors.None)
            {
                e.Accept = true;
                return;
            }
        }
        #endregion
    }
}
