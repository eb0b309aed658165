/*
 * Robot object of the provider. Its variable names come from the controller's shared
 * systemVariableMap, filtered to robot-level entries, and CreateVariable returns a new
 * CaoManagedProvVariable. The disposal hooks do nothing. All other members, including
 * FinalInitialize, FinalExecute, the properties and the motion calls, throw
 * NotImplementedException.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.FTPS
{
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvRobot : CaoManagedProvRobotBase
    {
        /// <summary>
        /// Declares no fields, so construction leaves all state to the base class.
        /// </summary>
        public CaoManagedProvRobot()
            : base()
        {
        }

        #region CaoManagedProvRobotBase メンバ

        /// <summary>
        /// No name or option is applied; every call throws NotImplementedException.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// No fields are declared, so there is nothing managed or unmanaged to release.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
            ;
        }

        protected override void DisposeUnmanagedObjects()
        {
            ;
        }

        /// <summary>
        /// ロボットの加減速度設定。
        /// </summary>
        /// <param name="lAxis">軸番号</param>
        /// <param name="fAccel">アクセル</param>
        /// <param name="fDecel">デセル</param>
        public override void Accelerate(int lAxis, float fAccel, float fDecel)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override int Attribute
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Change(string bstrName)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Chuck(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// ロボットを、指定した座標系で指定量だけ移動
        /// </summary>
        public override void Drive(int lNo, float fMov, string bstrOpt)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Any command string sent to the robot ends here and throws.
        /// </summary>
        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void GoHome()
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Halt(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Hold(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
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

        public override void Move(int lComp, object vntPose, string bstrOpt)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Speed(int lAxis, float fSpeed)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Unchuck(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Unhold(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Built on every call from the controller's static systemVariableMap, so the list follows
        /// the entries the map holds at that moment and the order its keys enumerate in.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (SystemVariableInfo variableInfo in CaoManagedProvController.systemVariableMap.Keys)
            {
                // Only robot-level entries pass; file-level and task-level entries in the same map
                // are left out.
                if (variableInfo.ParentObject == ParentObjectType.Robot)
                {
                    names.Add(variableInfo.Name);
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// Ignores name and option and returns a fresh CaoManagedProvVariable each time. Nothing
        /// here checks the name against get_VariableNames.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion
    }
}
