/*
 * Base for the transfer parameter types: it holds a source path, a destination path and an
 * overwrite flag, all fixed when the object is built.
 */
namespace CaoProv.FTPS
{
    /// <summary>
    /// ファイル、ディレクトリ転送インタフェースで使用されるパラメータを保持するクラスです。
    /// </summary>
    public abstract class AbstractTransferParameter
    {
        /// <summary>
        /// 転送元パスを取得又は設定します。
        /// </summary>
        public string SourcePath { get; private set; }

        /// <summary>
        /// 転送先パスを取得又は設定します。
        /// </summary>
        public string DestPath { get; private set; }

        /// <summary>
        /// 上書きフラグを取得又は設定します。
        /// </summary>
        public bool Overwrite { get; private set; }

        public AbstractTransferParameter(string sourcePath, string destPath, bool overwrite)
        {
            // Backslashes become '/', so a Windows-style path such as "a\b" is stored as "a/b". A
            // null path throws here, at the Replace call.
            SourcePath = sourcePath.Replace('\\', '/');
            DestPath = destPath.Replace('\\', '/');
            Overwrite = overwrite;
        }
    }
}
