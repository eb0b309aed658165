/*
 * COM-visible controller of the FTPS CAO provider that turns the connection option string into FTP
 * settings, hands them to a single FtpClientHelper, and exposes that helper through file objects,
 * a file-name listing and a raw command. FinalConnect calls ParseOption and then initializes the
 * helper, so the helper settings and refPath are only filled in after connect, and FinalDisconnect
 * disconnects the helper. CreateFile gives each file object the same helper instance and reference
 * path, so all files of one controller work through that one helper. The two static variable maps
 * are shared by every controller and are read by the extension class.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using CAOPROVLib;
using ORiN2.CAO.Provider.Utility;
using FluentFTP;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.FTPS
{
    /// <summary>
    /// Controller オブジェクトに関する機能を実装するためのクラス
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("944d2991-f4b3-424f-b1e4-5adc09b03c3d")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CaoProv.FTPS")]
    [ComSourceInterfaces(typeof(_ICaoProvControllerEvents))]
    public class CaoManagedProvController : CaoManagedProvControllerBase
    {
        /// <summary>
        /// Bit flags accepted by the SecurityProtocol option; values can be added, so 10 means
        /// Tls10 plus Tls12, and All (15) sets all four bits.
        /// </summary>
        [Flags]
        private enum SecurityProtocol
        {
            None = 0,
            Ssl3 = 1,
            Tls10 = 2,
            Tls11 = 4,
            Tls12 = 8,
            All = 15,
        }

        /// <summary>
        /// Maps each single flag to the framework SslProtocols value; None and All are left out
        /// because ParseOption tests and clears one bit per entry.
        /// </summary>
        static readonly Dictionary<SecurityProtocol, SslProtocols> PROTOCOL_MAP = new Dictionary<SecurityProtocol, SslProtocols>
        {
            { SecurityProtocol.Ssl3, SslProtocols.Ssl3},
            { SecurityProtocol.Tls10, SslProtocols.Tls},
            { SecurityProtocol.Tls11, SslProtocols.Tls11},
            { SecurityProtocol.Tls12, SslProtocols.Tls12},
        };

        #region システム変数一覧

        /// <summary>
        /// システム変数一覧
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public static Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap = null;

        #endregion

        #region ユーザ変数一覧

        /// <summary>
        /// ユーザ変数一覧
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public static Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap = null;

        #endregion

        #region オプションキー

        /// <summary>
        /// Keys looked up in the connection option string in ParseOption; a key left out leaves the
        /// matching FtpRootInfo setting at whatever that class holds after construction.
        /// </summary>
        const string SERVER_OPTION_KEY = "Server";
        const string USER_OPTION_KEY = "User";
        const string PASSWORD_OPTION_KEY = "Password";
        const string PORT_OPTION_KEY = "Port";
        const string PASSIVE_OPTION_KEY = "Passive";
        const string SSL_OPTION_KEY = "Ssl";
        const string REF_PATH_OPTION_KEY = "ReferencePath";
        const string LOG_TRACE_OPTION_KEY = "Log";
        const string SECURITY_PROTOCOL_KEY = "SecurityProtocol";

        #endregion

        /// <summary>
        /// CaoManagedProvControllerのコンストラクタです。
        /// </summary>
        public CaoManagedProvController()
        {
            // The maps are static, so only the first controller created in the process allocates
            // them; later controllers reuse the same dictionaries, and CaoManagedProvExtension
            // reads systemVariableMap from here.
            if (systemVariableMap == null)
            {
                systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
            }

            if (userVariableMap == null)
            {
                userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
            }

            // コマンドRawの処理を登録
            this.RegistExecuteFunction("Raw", this.ExecuteFtpCommand);
        }

        /// <summary>
        /// Attribute プロパティ
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public override int Attribute
        {
            get { return 0; }
        }

        /// <summary>
        /// Help プロパティ
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public override string Help
        {
            get { return ""; }
        }

        /// <summary>
        /// FTPクライアント
        /// </summary>
        FtpClientHelper ftpHelper = new FtpClientHelper();

        /// <summary>
        /// 参照パス
        /// </summary>
        string refPath = string.Empty;

        /// <summary>
        /// Optionを分解し、各情報を取得する
        /// </summary>
        /// <returns>各情報一覧</returns>
        private FtpRootInfo ParseOption()
        {
            // Every call builds a fresh FtpRootInfo and resets refPath, so a reconnect rereads the
            // whole option string; any parse failure below throws before FinalConnect reaches
            // ftpHelper.Initialize.
            FtpRootInfo ftpInfo = new FtpRootInfo();

            // "Option" を分解する
            OptionStringParser op = new OptionStringParser(base.Option);

            if (op.ContainsKey(SERVER_OPTION_KEY))
            {
                // 接続先のホスト名(or IPアドレス)を分解する
                string hostname = op.GetOption(SERVER_OPTION_KEY);

                ftpInfo.Host = hostname.ToLower().Equals("localhost") ? "127.0.0.1" : hostname;
            }

            if (op.ContainsKey(USER_OPTION_KEY))
            {
                // ユーザー名を分解する
                string user = op.GetOption(USER_OPTION_KEY);

                ftpInfo.User = user;
            }

            if (op.ContainsKey(PASSWORD_OPTION_KEY))
            {
                // パスワードを分解する
                string password = op.GetOption(PASSWORD_OPTION_KEY);

                ftpInfo.Password = password;
            }

            if (op.ContainsKey(PORT_OPTION_KEY))
            {
                // ポート番号を分解する
                string port = op.GetOption(PORT_OPTION_KEY);

                // ushort.Parse throws FormatException for non-digits and OverflowException outside
                // 0 to 65535, so a bad port stops the connect.
                ftpInfo.Port = ushort.Parse(port);
            }

            if (op.ContainsKey(PASSIVE_OPTION_KEY))
            {
                string passive = op.GetOption(PASSIVE_OPTION_KEY);

                // bool.Parse accepts "true" or "false" in any case, with surrounding white space,
                // and throws FormatException for anything else such as "1"; the Ssl and Log
                // options below work the same way.
                ftpInfo.IsPassive = bool.Parse(passive);
            }

            if (op.ContainsKey(SSL_OPTION_KEY))
            {
                string ssl = op.GetOption(SSL_OPTION_KEY);

                ftpInfo.EnabledSsl = bool.Parse(ssl);
            }

            // 参照パスの既定値はDLLのフォルダ
            string dllPath = Assembly.GetExecutingAssembly().Location;

            // Reset to the folder of this provider's assembly on each parse, then replaced by
            // ReferencePath when given; CreateFile passes this value to every file object.
            this.refPath = Path.GetDirectoryName(dllPath);
            if (op.ContainsKey(REF_PATH_OPTION_KEY))
            {
                //リファレンスパス
                this.refPath = op.GetOption(REF_PATH_OPTION_KEY);
            }

            if (op.ContainsKey(LOG_TRACE_OPTION_KEY))
            {
                string trace = op.GetOption(LOG_TRACE_OPTION_KEY);

                ftpInfo.EnableLog = bool.Parse(trace);
            }

            // セキュリティプロトコル
            if (op.ContainsKey(SECURITY_PROTOCOL_KEY))
            {
                int protocol;
                // The value must be an integer; otherwise ArgumentException is thrown with no
                // message.
                if(!int.TryParse(op[SECURITY_PROTOCOL_KEY], out protocol))
                    throw new ArgumentException();
                // Starts from None so that only the requested protocols end up set, replacing
                // whatever FtpRootInfo held before.
                ftpInfo.SslProtocols = SslProtocols.None;
                foreach (var kv in PROTOCOL_MAP)
                {
                    // Each matched bit is added to SslProtocols and cleared from protocol; with
                    // 10, Tls10 (2) and Tls12 (8) match, giving SslProtocols.Tls |
                    // SslProtocols.Tls12 and leaving protocol at 0.
                    if (((SecurityProtocol)protocol).HasFlag(kv.Key))
                    {
                        ftpInfo.SslProtocols |= kv.Value;
                        protocol &= ~(int)kv.Key;
                    }
                }
                // Leftover bits mean an unknown flag, for example 16 or any negative number, and
                // no match at all means 0 was given; both cases throw ArgumentException.
                if (protocol != 0 || ftpInfo.SslProtocols == SslProtocols.None)
                    throw new ArgumentException();
            }


            return ftpInfo;
        }

        /// <summary>
        /// Vendor Specific Information Retrieval COM登録時に実行される処理
        /// </summary>
        /// <param name="type">登録対象クラスのタイプ情報</param>
        /// <remarks>Register (Call on registraion)</remarks>
        [ComRegisterFunction()]
        static internal void RegisterFunction(Type type)
        {
            // Runs when the assembly is registered for COM and records the class as a local server
            // under the ProgId "CaoProv.FTPS" with a readable description.
            RegasmRegisterLocalServer(type, "CaoProv.FTPS", "FTPS CAO Provider");
        }

        /// <summary>
        /// Vendor Specific Information Retrieval COM登録解除時に実行される処理
        /// </summary>
        /// <param name="type">登録対象クラスのタイプ情報</param>
        /// <remarks>Unregister (Call on unregistraion)</remarks>
        [ComUnregisterFunction()]
        static internal void UnregisterFunction(Type type)
        {
            // Removes the local-server registration made by RegisterFunction.
            RegasmUnregisterLocalServer(type);
        }

        /// <summary>
        /// コントローラに接続する際に呼び出す関数
        /// </summary>
        /// <param name="bstrName">コントローラにつけた名前</param>
        /// <param name="bstrOption">起動時オプション</param>
        /// <remarks></remarks>
        protected override void FinalConnect(string bstrName, string bstrOption)
        {
            // ParseOption reads base.Option rather than the bstrOption argument, and the
            // controller name is not used.
            FtpRootInfo info = ParseOption();

            ftpHelper.Initialize(info);
        }

        /// <summary>
        /// コントローラに切断する際に呼び出す関数
        /// </summary>
        /// <remarks></remarks>
        protected override void FinalDisconnect()
        {
            // Calls Disconnect on the same helper that every file object from CreateFile also
            // holds.
            ftpHelper.Disconnect();
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        /// <summary>
        /// コントローラのプロパティを設定する際に呼び出す関数（CAO_CONTROLLER::ExecuteでCommandを指定）
        /// </summary>
        /// <param name="command">実行するプロパティ名</param>
        /// <param name="data">設定する値</param>
        /// <returns>復帰値</returns>
        /// <remarks></remarks>
        protected override object FinalExecute(string command, object data)
        {
            throw new NotImplementedException();
        }

        public override object get_CommandNames(string bstrOption)
        {
            // Command, extension, robot, task and variable name lists are not offered by this
            // controller; callers get NotSupportedException.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Extension配下に作成したVariableの変数名一覧を取得する際に呼び出す関数
        /// </summary>
        /// <param name="bstrOption">オプション</param>
        /// <returns>変数名一覧</returns>
        /// <remarks></remarks>
        public override object get_ExtensionNames(string bstrOption)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// ファイル名一覧を取得する際に呼び出す関数
        /// </summary>
        /// <param name="bstrOption">オプション</param>
        /// <returns>ファイル名一覧</returns>
        /// <remarks></remarks>
        public override object get_FileNames(string bstrOption)
        {
            // Lists the children of the connection's initial directory and puts "/" first, so
            // ["a.txt", "dir"] becomes ["/", "a.txt", "dir"]; bstrOption is ignored and the result
            // is returned as an array.
            var result = this.ftpHelper.GetChildrenSummary(ftpHelper.ConnectInfo.InitDirectory);
            result.Insert(0, "/");
            return result.ToArray();
        }

        /// <summary>
        /// ロボット名一覧を取得する際に呼び出す関数
        /// </summary>
        /// <param name="bstrOption">オプション</param>
        /// <returns>ロボット名一覧</returns>
        /// <remarks></remarks>
        public override object get_RobotNames(string bstrOption)
        {
            throw new NotSupportedException();
        }

        public override object get_TaskNames(string bstrOption)
        {
            throw new NotSupportedException();
        }

        public override object get_VariableNames(string bstrOption)
        {
            throw new NotSupportedException();
        }


        protected override CaoManagedProvCommandBase CreateCommand(string name, string option)
        {
            // Name and option are ignored; each call returns a new command object.
            return new CaoManagedProvCommand();
        }

        protected override CaoManagedProvExtensionBase CreateExtension(string name, string option)
        {
            // Each call returns a new extension object, which lists names from the shared static
            // variable map.
            return new CaoManagedProvExtension();
        }

        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            // Name and option are ignored: every file object starts at the root "/" and gets this
            // controller's helper and the refPath set by the last ParseOption.
            return new CaoManagedProvFile(ftpHelper, "/", this.refPath);
        }

        protected override CaoManagedProvRobotBase CreateRobot(string name, string option)
        {
            // Robots, tasks and variables cannot be created directly under the controller.
            throw new NotSupportedException();
        }

        protected override CaoManagedProvTaskBase CreateTask(string name, string option)
        {
            throw new NotSupportedException();
        }

        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// FTPコマンドを実行する
        /// </summary>
        /// <param name="command"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        private object ExecuteFtpCommand(string command, object option)
        {
            // The option holds the raw FTP command text and is required; any non-null value is
            // turned into text with ToString, so the number 5 is passed as "5", and the helper
            // runs it against the connection's initial directory and its result is returned
            // unchanged.
            if (option == null)
            {
                throw new ArgumentNullException();
            }

            // Ftpコマンドを実行
            return this.ftpHelper.ExecuteFtpCommand(this.ftpHelper.ConnectInfo.InitDirectory, option.ToString());
        }
    }
}
