using System.Security.Authentication;

namespace CaoProv.FTPS
{
    /// <summary>
    /// Ftpプロバイダ:Ftp接続情報クラス
    /// </summary>
    public class FtpRootInfo
    {
        /// <summary>
        /// ホスト名を取得します。
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// ルートパスを取得します。
        /// </summary>
        public string Root { get; set; }

        /// <summary>
        /// ディレクトリ初期パスを取得します。
        /// </summary>
        public string InitDirectory { get; set; }

        /// <summary>
        /// ユーザーIDを取得します。
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// パスワードを取得します。
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// ポート番号を取得します。
        /// </summary>
        public ushort Port { get; set; }

        /// <summary>
        /// SSL/TLSによる暗号化を行うかどうか。
        /// </summary>
        public bool EnabledSsl { get; set; }

        /// <summary>
        /// データ接続情報と制御接続情報を出力します。
        /// </summary>
        public bool EnableLog { get; set; }

        /// <summary>
        /// Ftp接続時、パッシブモードを行う。
        /// </summary>
        public bool IsPassive { get; set; }

        /// <summary>
        /// ファイル取得時、名称完全一致を必要とするか
        /// </summary>
        public bool NeedMatchName { get; set; }

        /// <summary>
        /// Ftps接続時の使用プロトコル
        /// </summary>
        public SslProtocols SslProtocols { get; set; }

        /// <summary>
        /// ベースアドレスを取得する。
        /// </summary>
        public string BaseUri
        {
            get
            {
                return $"ftp://{Host}:{Port}/";
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FtpRootInfo()
        {
            Host = "127.0.0.1";
            User = "";
            Password = "";
            Port = 21;
            // The default is explicit FTPS on port 21 with active-style data connections, since
            // IsPassive is false.
            EnabledSsl = true;
            IsPassive = false;
            NeedMatchName = false;
            EnableLog = false;
            // Only TLS 1.1 and 1.2 are offered by default. Initialize passes this to the client
            // only when SSL is enabled.
            SslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
        }
    }
}
