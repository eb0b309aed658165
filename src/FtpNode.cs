using FluentFTP;

namespace CaoProv.FTPS
{
    /// <summary>
    /// Ftpプロバイダ:Ftpノードクラス
    /// </summary>
    public class FtpNode
    {
        /// <summary>
        /// ノード名を取得します。
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// フルパスを取得します。
        /// </summary>
        /// <example>/Ftp1/Dir/File.txt</example>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Both fields start empty, so the parameterless constructor leaves no nulls.
        /// </summary>
        private string name = string.Empty;

        private string path = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">ノード名を取得</param>
        /// <param name="parentPath">親ノードのフルパスを取得</param>
        public FtpNode(string name, string parentPath)
        {
            Name = name;
            // Path is computed once, here, from the parent path and name; later changes to Name do
            // not update it.
            Path = parentPath.GetFtpPath(name);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FtpNode() { }
    }
}
