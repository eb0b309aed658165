/*
 * A CAO provider variable whose name decides its kind: a name starting with "@" is a system
 * variable, and any other name is a user variable. Initialization and each value read or write
 * build a key from the parent object's type and the name. They look that key up in the
 * controller's static systemVariableMap or userVariableMap. A pair that is not registered there
 * raises NotImplementedException. A value that is read passes through ConvertDecimalToCy before it
 * is returned.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.FTPS
{
    /// <summary>
    /// Serializable, but kept out of COM visibility for this managed type.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvVariable : CaoManagedProvVariableBase
    {
        /// <summary>
        /// Runs once the base has set Name and Parent. It returns quietly only if the (parent type,
        /// name) pair is registered in the matching map, so creating an unknown variable fails here
        /// instead of on first use.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            // The "@" prefix is the one test that separates system variables from user variables.
            // The same check is repeated in Value get, Value set and here, and all of them must
            // agree.
            if (this.Name.StartsWith("@"))
            {
                var key = new SystemVariableInfo(this.GetObjectType(), this.Name);
                if (CaoManagedProvController.systemVariableMap.ContainsKey(key))
                {
                    return;
                }
            }
            else
            {
                var key = new UserVariableInfo(this.GetObjectType(), this.Name);
                if (CaoManagedProvController.userVariableMap.ContainsKey(key))
                {
                    return;
                }
            }
            // Reached only when the key was absent from the map chosen by the prefix.
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Neither dispose hook releases anything, because the object itself holds no resources.
        /// </summary>
        protected override void DisposeManagedObjects() { }
        protected override void DisposeUnmanagedObjects() { }


        /// <summary>
        /// Fixed attribute and help text, whatever the variable's name or parent.
        /// </summary>
        public override int Attribute => 0;

        public override string Help => "";

        public override int Microsecond => throw new NotImplementedException("The method or operation is not implemented.");

        /// <summary>
        /// The same "@" test routes reads and writes to the system or user path. Both paths first
        /// repeat the map lookup, so a variable that passed FinalInitialize still gets its key
        /// rebuilt on each access.
        /// </summary>
        public override object Value
        {
            get
            {
                object value = null;
                if (this.Name.StartsWith("@"))
                {
                    value = this.GetSystemVariableValue();
                }
                else
                {
                    value = this.GetUserVariableValue();
                }
                // The raw value goes through ConvertDecimalToCy before the caller sees it. This
                // also applies when the value is null.
                return ManagedCaoProvUtility.ConvertDecimalToCy(value);
            }
            set
            {
                if (this.Name.StartsWith("@"))
                {
                    this.PutSystemVariableValue(value);
                }
                else
                {
                    this.PutUserVariableValue(value);
                }
            }
        }

        /// <summary>
        /// The order of the type tests matters only if one parent class derives from another, since
        /// the first match wins. A parent of any other type throws InvalidOperationException, which
        /// also makes FinalInitialize and every value access fail.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if (this.Parent is CaoManagedProvController)
            {
                return ParentObjectType.Controller;
            }
            else if (this.Parent is CaoManagedProvTask)
            {
                return ParentObjectType.Task;
            }
            else if (this.Parent is CaoManagedProvRobot)
            {
                return ParentObjectType.Robot;
            }
            else if (this.Parent is CaoManagedProvExtension)
            {
                return ParentObjectType.Extension;
            }
            else if (this.Parent is CaoManagedProvFile)
            {
                return ParentObjectType.File;
            }
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Builds the key the same way FinalInitialize does. It throws NotImplementedException when
        /// the key is missing, so callers can use the result without checking again.
        /// </summary>
        private SystemVariableInfo GetSystemVariableInfo()
        {
            var key = new SystemVariableInfo(this.GetObjectType(), this.Name);
            if (!CaoManagedProvController.systemVariableMap.ContainsKey(key))
            {
                throw new NotImplementedException();
            }
            return key;
        }

        /// <summary>
        /// The user-variable twin of GetSystemVariableInfo: it checks userVariableMap instead of
        /// systemVariableMap.
        /// </summary>
        private UserVariableInfo GetUserVariableInfo()
        {
            var key = new UserVariableInfo(this.GetObjectType(), this.Name);
            if (!CaoManagedProvController.userVariableMap.ContainsKey(key))
            {
                throw new NotImplementedException();
            }
            return key;
        }

        private object GetSystemVariableValue()
        {
            // The map check runs before the switch on the parent type, so an unregistered name
            // fails inside GetSystemVariableInfo.
            var info = this.GetSystemVariableInfo();
            var flag = false;
            object value = null;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    flag = true;
                    break;
                case ParentObjectType.Extension:
                    flag = true;
                    break;
                case ParentObjectType.File:
                    flag = true;
                    break;
                case ParentObjectType.Robot:
                    flag = true;
                    break;
                case ParentObjectType.Task:
                    flag = true;
                    break;
                default:
                    flag = true;
                    break;
            }
            if (flag)
            {
                throw new NotImplementedException();
            }
            return value;
        }

        private object GetUserVariableValue()
        {
            // As in the system path, the key lookup comes before any branching on the parent type.
            var info = this.GetUserVariableInfo();
            var flag = false;
            object value = null;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    flag = true;
                    break;
                case ParentObjectType.Extension:
                    flag = true;
                    break;
                case ParentObjectType.File:
                    flag = true;
                    break;
                case ParentObjectType.Robot:
                    flag = true;
                    break;
                case ParentObjectType.Task:
                    flag = true;
                    break;
                default:
                    flag = true;
                    break;
            }
            if (flag)
            {
                throw new NotImplementedException();
            }
            return value;
        }
        private void PutSystemVariableValue(object value)
        {
            // The setter's key check also runs first, so writing to an unregistered name throws
            // before the value is looked at.
            var info = this.GetSystemVariableInfo();
            var flag = false;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    flag = true;
                    break;
                case ParentObjectType.Extension:
                    flag = true;
                    break;
                case ParentObjectType.File:
                    flag = true;
                    break;
                case ParentObjectType.Robot:
                    flag = true;
                    break;
                case ParentObjectType.Task:
                    flag = true;
                    break;
                default:
                    flag = true;
                    break;
            }
            if (flag)
            {
                throw new NotImplementedException();
            }
        }

        private void PutUserVariableValue(object value)
        {
            // The user-variable setter follows the same order: key lookup first, then the switch
            // on ParentObject.
            var info = this.GetUserVariableInfo();
            var flag = false;
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    flag = true;
                    break;
                case ParentObjectType.Extension:
                    flag = true;
                    break;
                case ParentObjectType.File:
                    flag = true;
                    break;
                case ParentObjectType.Robot:
                    flag = true;
                    break;
                case ParentObjectType.Task:
                    flag = true;
                    break;
                default:
                    flag = true;
                    break;
            }
            if (flag)
            {
                throw new NotImplementedException();
            }
        }
    }
}
