using System;
using System.Runtime.InteropServices;

namespace CaoProv.FTPS
{
    /// <summary>
    /// システム変数の情報を格納するクラス
    /// </summary>
    /// <remarks></remarks>
    [ComVisible(false)]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {
        /// <summary>
        /// システム変数名
        /// </summary>
        /// <remarks></remarks>
        private string _name;

        /// <summary>
        /// 親オブジェクトの種類
        /// </summary>
        /// <remarks></remarks>
        private ParentObjectType _parentObject;

        /// <summary>
        /// システム変数名(プロパティ)
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// 親オブジェクトの種類(プロパティ)
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        /// <summary>
        /// システム変数情報を生成する
        /// </summary>
        /// <param name="parent">親オブジェクトの種類</param>
        /// <param name="name">システム変数名</param>
        /// <remarks></remarks>
        public SystemVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        /// <summary>
        /// オブジェクトの同値性を判断する
        /// </summary>
        /// <param name="obj">判断対象オブジェクト</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public override bool Equals(object obj)
        {
            SystemVariableInfo other = obj as SystemVariableInfo;
            if (other == null)
            {
                return false;
            }

            // Names compare case-insensitively within the same parent type, so "abc" and "ABC"
            // under one parent are one dictionary key.
            return (this.ParentObject == other.ParentObject) && (this.Name.ToUpper() == other.Name.ToUpper());
        }

        /// <summary>
        /// オブジェクトのハッシュ値を取得する
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public override int GetHashCode()
        {
            // The hash uses the same upper-cased name and parent as Equals, so equal keys always
            // hash alike; the tab keeps parent and name apart in the joined text.
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// オブジェクトの比較を行う
        /// </summary>
        /// <param name="other">比較対象オブジェクト</param>
        /// <returns>0=比較対象と同じ、-1=比較対象より前、1=比較対象より後</returns>
        /// <remarks></remarks>
        public int CompareTo(SystemVariableInfo other)
        {
            // Sorts by parent type first, then by upper-cased name, matching Equals so that an
            // order of 0 means equal.
            int ret = this.ParentObject.CompareTo(other.ParentObject);
            if (ret == 0)
            {
                // A null Name throws here, as it does in Equals and GetHashCode.
                ret = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }

            return ret;
        }
    }

    /// <summary>
    /// ユーザ変数の情報を格納するクラス
    /// </summary>
    /// <remarks></remarks>
    [ComVisible(false)]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        /// <summary>
        /// ユーザ変数名
        /// </summary>
        /// <remarks></remarks>
        private string _name;

        /// <summary>
        /// 親オブジェクトの種類
        /// </summary>
        /// <remarks></remarks>
        private ParentObjectType _parentObject;

        /// <summary>
        /// ユーザ変数名(プロパティ)
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// 親オブジェクトの種類(プロパティ)
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        /// <summary>
        /// ユーザ変数情報を生成する
        /// </summary>
        /// <param name="parent">親オブジェクトの種類</param>
        /// <param name="name">ユーザ変数名</param>
        /// <remarks></remarks>
        public UserVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        /// <summary>
        /// オブジェクトの同値性を判断する
        /// </summary>
        /// <param name="obj">判断対象オブジェクト</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public override bool Equals(object obj)
        {
            UserVariableInfo other = obj as UserVariableInfo;
            if (other == null)
            {
                return false;
            }

            // Same case-insensitive rule as SystemVariableInfo, so user variable keys differing
            // only in case collide.
            return (this.ParentObject == other.ParentObject) && (this.Name.ToUpper() == other.Name.ToUpper());
        }

        /// <summary>
        /// オブジェクトのハッシュ値を取得する
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public override int GetHashCode()
        {
            // Kept in step with Equals so that case variants land in the same hash bucket.
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// オブジェクトの比較を行う
        /// </summary>
        /// <param name="other">比較対象オブジェクト</param>
        /// <returns>0=比較対象と同じ、-1=比較対象より前、1=比較対象より後</returns>
        /// <remarks></remarks>
        public int CompareTo(UserVariableInfo other)
        {
            // Parent type decides the order before the name is looked at.
            int ret = this.ParentObject.CompareTo(other.ParentObject);
            if (ret == 0)
            {
                ret = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }

            return ret;
        }
    }
}
