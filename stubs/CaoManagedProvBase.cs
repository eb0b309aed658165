// Stand-in for the CAO host's library (ORiN2.ManagedCaoProvBase): the base classes that a managed
// CAO provider derives from, with only the members that the provider overrides or calls, and the
// public calls through which the host drives them.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace ORiN2.ManagedCaoProvBase
{
    /// <summary>
    /// A function run by Execute under the command name it was registered with.
    /// </summary>
    public delegate object ExecuteProc(string command, object parameter);

    /// <summary>
    /// Common base of the CAO objects: name, option, parent and the Execute dispatch.
    /// </summary>
    public abstract class CaoManagedProvBase
    {
        private readonly Dictionary<string, ExecuteProc> executeFunctions = new Dictionary<string, ExecuteProc>();

        public string Name { get; private set; }

        public string Option { get; private set; }

        public CaoManagedProvBase Parent { get; private set; }

        public abstract int Attribute { get; }

        public abstract string Help { get; }

        /// <summary>
        /// Sets the name, option and parent, then lets the object initialize itself.
        /// </summary>
        internal CaoManagedProvBase Initialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            Name = bstrName;
            Option = bstrOption;
            Parent = parent;
            FinalInitialize(bstrName, bstrOption, parent);
            return this;
        }

        protected virtual void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        protected virtual void DisposeManagedObjects()
        {
        }

        protected virtual void DisposeUnmanagedObjects()
        {
        }

        protected void RegistExecuteFunction(string command, ExecuteProc proc)
        {
            executeFunctions[command] = proc;
        }

        /// <summary>
        /// Runs the function registered under the command, else FinalExecute.
        /// </summary>
        public object Execute(string bstrCommand, object vntParam)
        {
            ExecuteProc proc;
            if (executeFunctions.TryGetValue(bstrCommand, out proc))
            {
                return proc(bstrCommand, vntParam);
            }

            return FinalExecute(bstrCommand, vntParam);
        }

        protected virtual object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotSupportedException();
        }
    }

    public abstract class CaoManagedProvControllerBase : CaoManagedProvBase
    {
        private const string CLASSES_ROOT = "HKEY_CLASSES_ROOT\\";

        /// <summary>
        /// Connects the controller: the option is kept in Option before FinalConnect runs.
        /// </summary>
        public void Connect(string bstrName, string bstrOption)
        {
            Initialize(bstrName, bstrOption, null);
            FinalConnect(bstrName, bstrOption);
        }

        public void Disconnect()
        {
            FinalDisconnect();
        }

        public CaoManagedProvFileBase AddFile(string bstrName, string bstrOption)
        {
            return (CaoManagedProvFileBase)CreateFile(bstrName, bstrOption).Initialize(bstrName, bstrOption, this);
        }

        protected abstract void FinalConnect(string bstrName, string bstrOption);

        protected abstract void FinalDisconnect();

        public abstract object get_CommandNames(string bstrOption);

        public abstract object get_ExtensionNames(string bstrOption);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_RobotNames(string bstrOption);

        public abstract object get_TaskNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);

        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);

        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);

        /// <summary>
        /// Records the class under HKEY_CLASSES_ROOT: the ProgID with its CLSID, and the CLSID with
        /// the description and the ProgID.
        /// </summary>
        protected static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            string clsid = type.GUID.ToString("B");
            Registry.SetValue(CLASSES_ROOT + progId, "", description);
            Registry.SetValue(CLASSES_ROOT + progId + "\\CLSID", "", clsid);
            Registry.SetValue(CLASSES_ROOT + "CLSID\\" + clsid, "", description);
            Registry.SetValue(CLASSES_ROOT + "CLSID\\" + clsid + "\\ProgId", "", progId);
        }

        /// <summary>
        /// Removes what RegasmRegisterLocalServer recorded for the class.
        /// </summary>
        protected static void RegasmUnregisterLocalServer(Type type)
        {
            string clsidPath = "CLSID\\" + type.GUID.ToString("B");
            string progId = (string)Registry.GetValue(CLASSES_ROOT + clsidPath + "\\ProgId", "", null);
            if (progId != null)
            {
                Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
            }

            Registry.ClassesRoot.DeleteSubKeyTree(clsidPath, false);
        }
    }

    public abstract class CaoManagedProvFileBase : CaoManagedProvBase
    {
        public CaoManagedProvFileBase AddFile(string bstrName, string bstrOption)
        {
            return (CaoManagedProvFileBase)CreateFile(bstrName, bstrOption).Initialize(bstrName, bstrOption, this);
        }

        public abstract string Path { get; }

        public abstract string Type { get; }

        public abstract int Size { get; }

        public abstract object DateCreated { get; }

        public abstract object DateLastAccessed { get; }

        public abstract object DateLastModified { get; }

        public abstract object ID { get; set; }

        public abstract object Value { get; set; }

        public abstract void Copy(string bstrName, string bstrOption);

        public abstract void Delete(string bstrOption);

        public abstract void Move(string bstrName, string bstrOption);

        public abstract string Run(string bstrOption);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvCommandBase : CaoManagedProvBase
    {
        public abstract object ID { get; set; }

        public abstract object Parameters { get; set; }

        public abstract int State { get; }

        public abstract int Timeout { get; set; }

        public abstract void Cancel();

        public abstract object Execute(int lOption);
    }

    public abstract class CaoManagedProvExtensionBase : CaoManagedProvBase
    {
        public abstract object ID { get; set; }

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvRobotBase : CaoManagedProvBase
    {
        public abstract object ID { get; set; }

        public abstract void Accelerate(int lAxis, float fAccel, float fDecel);

        public abstract void Change(string bstrName);

        public abstract void Chuck(string bstrOption);

        public abstract void Drive(int lNo, float fMov, string bstrOpt);

        public abstract void GoHome();

        public abstract void Halt(string bstrOption);

        public abstract void Hold(string bstrOption);

        public abstract void Move(int lComp, object vntPose, string bstrOpt);

        public abstract void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt);

        public abstract void Speed(int lAxis, float fSpeed);

        public abstract void Unchuck(string bstrOption);

        public abstract void Unhold(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvTaskBase : CaoManagedProvBase
    {
        public abstract object ID { get; set; }

        public abstract string FileName { get; }

        public abstract void Delete(string bstrOption);

        public abstract void Start(int lMode, string bstrOption);

        public abstract void Stop(int lMode, string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvVariableBase : CaoManagedProvBase
    {
        public abstract int Microsecond { get; }

        public abstract object Value { get; set; }
    }

    /// <summary>
    /// A message from the controller.
    /// </summary>
    public abstract class CaoManagedProvMessageBase
    {
        protected abstract void DisposeManagedObjects();

        protected abstract void DisposeUnmanagedObjects();

        public abstract void Clear();

        public abstract void Reply(object vntData);

        public abstract object DateTime { get; }

        public abstract string Description { get; }

        public abstract string Destination { get; }

        public abstract int Number { get; }

        public abstract string Source { get; }

        public abstract object Value { get; }
    }

    public static class ManagedCaoProvUtility
    {
        /// <summary>
        /// A decimal comes back as a currency value, anything else as it is.
        /// </summary>
        public static object ConvertDecimalToCy(object value)
        {
            if (value is decimal)
            {
                return new System.Runtime.InteropServices.CurrencyWrapper((decimal)value);
            }

            return value;
        }
    }
}
