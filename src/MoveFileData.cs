/*
 * A transfer parameter that also carries the file's bytes. Its paths and overwrite flag are
 * normalized by the base class.
 */
namespace CaoProv.FTPS
{
    /// <summary>
    /// ファイル、ディレクトリ転送インタフェースで使用されるパラメータを保持するクラスです。
    /// </summary>
    public class MoveFileData : AbstractTransferParameter
    {
        /// <summary>
        /// ファイルデータを取得又は設定します。
        /// </summary>
        private byte[] data;
        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
        /// <summary>
        /// Data is not set here, so it remains null until it is assigned.
        /// </summary>
        public MoveFileData(string sourcePath, string destPath, bool overwrite) : base(sourcePath, destPath, overwrite)
        {
        }
    }
}
