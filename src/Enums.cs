/*
 * Enumerations shared by the provider: the kind of object to create, the type of object that owns
 * a variable (part of the variable map keys), provider file kinds, and the transfer mode, whose
 * Auto value makes the transfer helper choose ASCII or binary for each file.
 */
namespace CaoProv.FTPS
{
    /// <summary>
    /// 作成対象の種別
    /// </summary>
    public enum CreateTypes
    {
        None = 0,
        File = 1,
        Directory = 2,
        Auto = 3,
    }

    /// <summary>
    /// 変数の親オブジェクトの種別
    /// </summary>
    public enum ParentObjectType
    {
        Controller = 0,
        Task = 1,
        Robot = 2,
        Extension = 3,
        File = 4,
    }

    /// <summary>
    /// プロバイダ上のファイル種別
    /// </summary>
    public enum ProvFileType
    {
        File = 128,
        Directory = 16,
    }

    /// <summary>
    /// 転送モード
    /// </summary>
    public enum TransferModes
    {
        Auto = 0,
        ASCII = 1,
        Binary = 2,
    }
}
