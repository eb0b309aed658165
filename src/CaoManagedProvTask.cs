/*
 * Task object of the provider. It lists task-level names from the controller's shared
 * systemVariableMap and returns a new CaoManagedProvVariable for every variable request. The
 * disposal hooks are empty, and all other members, FinalInitialize included, throw
 * NotImplementedException.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.FTPS
{
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvTask : CaoManagedProvTaskBase
    {
        public CaoManagedProvTask()
            : base()
        {            
        }

        #region CaoManagedProvTaskBase メンバ

        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// No fields are declared, so there is nothing to release.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
            ;
        }

        protected override void DisposeUnmanagedObjects()
        {
            ;
        }

        public override int Attribute
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Delete(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Any command sent to the task throws.
        /// </summary>
        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override string FileName
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Help
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override void Start(int lMode, string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Stop(int lMode, string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Rebuilt on every call from the static systemVariableMap, in the order its keys
        /// enumerate.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (SystemVariableInfo variableInfo in CaoManagedProvController.systemVariableMap.Keys)
            {
                // Only entries whose parent type is Task are kept.
                if (variableInfo.ParentObject == ParentObjectType.Task)
                {
                    names.Add(variableInfo.Name);
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// Name and option are not read; each call returns a new variable object.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion
    }
}
