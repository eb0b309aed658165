using System.IO;

namespace CaoProv.FTPS
{
    /// <summary>
    /// Ftpプロバイダ:ファイルサーバ上ファイルノードクラス
    /// </summary>
    public class FtpFileNode : FtpNode
    {
        /// <summary>
        /// 拡張子を取得します。
        /// </summary>
        public string Extension
        {
            // Derived from Name on each read, so "a.tar.gz" gives ".gz" and a name without a dot
            // gives an empty string.
            get
            {
                return System.IO.Path.GetExtension(Name);
            }
        }

        private string extension = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parentPath"></param>
        public FtpFileNode(string name, string parentPath) : base(name, parentPath)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FtpFileNode() { }
    }
}
