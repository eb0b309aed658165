/*
 * A list of FTP nodes with lookup by exact node name.
 */
using System.Collections.Generic;

namespace CaoProv.FTPS
{
    /// <summary>
    /// FTPノードリストクラス
    /// </summary>
    public class FtpNodeCollection : List<FtpNode>
    {
        /// <summary>
        /// 指定した名前のノードを取得します。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public FtpNode GetFtpNode(string name)
        {
            foreach (FtpNode node in this)
            {
                // Uses ordinal, case-sensitive equality and returns the first node that matches.
                // If no node matches, it returns null.
                if (node.Name == name)
                    return node;
            }

            return null;
        }
    }
}
