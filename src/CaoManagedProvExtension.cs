/*
 * Extension object that the controller creates; it answers variable-name queries from the static
 * systemVariableMap that CaoManagedProvController owns and builds variable objects on request. The
 * map is created in the controller constructor, so a controller must have been constructed before
 * get_VariableNames is called. Keys in that map are told apart by SystemVariableInfo equality,
 * which compares the parent type and the upper-cased name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.FTPS
{
    /// <summary>
    /// エクステンションオブジェクトクラスに関する機能を実装するクラス
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvExtension : CaoManagedProvExtensionBase
    {
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// No fields are held, so there is nothing to release.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        /// <summary>
        /// Attribute プロパティ
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Help プロパティ
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        /// <summary>
        /// ID プロパティ
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public override object ID
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// Extension配下に作成したVariableの変数名一覧を取得する
        /// </summary>
        /// <remarks></remarks>
        public override object get_VariableNames(string bstrOption)
        {
            // Keeps only keys whose parent is Extension, in the dictionary's enumeration order and
            // with names as stored; with keys (Extension, "Foo") and (Controller, "Bar") the
            // result is ["Foo"], and an empty map gives an empty array.
            List<string> retNames = new List<string>();
            // Because keys compare names case-insensitively, "foo" and "FOO" under the same parent
            // cannot both be present, so each name appears at most once.
            foreach (SystemVariableInfo info in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.Extension)
                {
                    retNames.Add(info.Name);
                }
            }

            return retNames.ToArray();
        }

        /// <summary>
        /// Variableオブジェクト生成要求時の処理
        /// </summary>
        /// <param name="name"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            // Name and option are ignored; every call gives a new variable object, whether or not
            // the name appears in the map.
            return new CaoManagedProvVariable();
        }
    }
}
