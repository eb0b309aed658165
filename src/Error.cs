using System;
using System.Net.Security;

namespace CaoProv.FTPS
{
    /// <summary>
    /// HRESULT-style codes. Failure codes have the high bit set, so as signed ints they are
    /// negative, which IsFailed relies on.
    /// </summary>
    public static class Error
    {
        /// <summary>
        /// The operation completed successfully.
        /// </summary>
        public const int S_OK = 0x00000000;

        /// <summary>
        /// Uninitialize.
        /// </summary>
        public const int UNINITIALIZE = unchecked((int)0x80110001);

        /// <summary>
        /// One or more arguments are invalid.
        /// </summary>
        public const int E_INVALIDARG = unchecked((int)0x80070057);

        /// <summary>
        /// Access is denied.
        /// </summary>
        public const int E_ACCESSDENIED = unchecked((int)0x80070005);

        /// <summary>
        /// Not enough storage is available to complete this operation.
        /// </summary>
        public const int E_OUTOFMEMORY = unchecked((int)0x80000002);

        /// <summary>
        /// Failed to find the specified path, file, or process occurred.
        /// </summary>
        public const int E_FILENOTFOUND = unchecked((int)0x80110002);

        /// <summary>
        /// The source file or directory cannot be copied over itself or a subdirectory.
        /// </summary>
        public const int E_SOURCEDESTSAME = unchecked((int)0x80110003);

        /// <summary>
        /// FTPSで発生しうるSSLエラーをCAOERRへ変換します。
        /// </summary>
        public static UInt32 ConvertErrorCode(SslPolicyErrors sslError)
        {
            return 0x00000000;
        }

        /// <summary>
        /// Any negative value is a failure; for example, unchecked((int)0x80070057) is below zero.
        /// Zero and positive values count as success.
        /// </summary>
        public static bool IsFailed(int value)
        {
            return value < 0;
        }

        public static bool IsSuccessed(int value)
        {
            return value >= 0;
        }
    }
}
