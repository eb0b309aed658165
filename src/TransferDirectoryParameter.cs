/*
 * Directory transfer parameters: the base paths and overwrite flag, plus the TransferModes value
 * that the helper turns into an ASCII or binary choice for each file.
 */
namespace CaoProv.FTPS
{
	/// <summary>
	/// ディレクトリ転送インタフェースで使用されるパラメータを保持するクラスです。
	/// </summary>
	public class TransferDirectoryParameter : AbstractTransferParameter
	{
		/// <summary>
		/// 転送モードを取得又は設定します。
		/// </summary>
		public TransferModes TransferMode { get; private set; }

        public TransferDirectoryParameter(string sourcePath, string destPath, bool overwrite, TransferModes transferMode) : base(sourcePath, destPath, overwrite)
		{
            TransferMode = transferMode;
		}
	}
}
