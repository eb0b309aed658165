/*
 * File transfer parameters: the base paths and overwrite flag, plus a single flag set to true for
 * binary transfer and false for ASCII.
 */
namespace CaoProv.FTPS
{
    /// <summary>
    /// ファイル転送インタフェースで使用されるパラメータを保持するクラスです。
    /// </summary>
    public class TransferFileParameter : AbstractTransferParameter
    {
        /// <summary>
        /// アスキー、バイナリモード取得又は設定します。
        /// </summary>
        public bool UseBinary { get; private set; }

        public TransferFileParameter(string sourcePath, string destPath, bool overwrite, bool useBinary) : 
            base(sourcePath, destPath, overwrite)
        {
            UseBinary = useBinary;
        }
    }
}
