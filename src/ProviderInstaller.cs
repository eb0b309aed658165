/*
 * An installer hook that registers the provider's controller type when an installation is
 * committed. It unregisters that type on rollback and on uninstall.
 */
using System.Configuration.Install;
using System.ComponentModel;
using ORiN2.ManagedCaoProvBase;
using System.Collections.Generic;

using CAOPROVLib;

namespace CaoProv.FTPS
{
    /// <summary>
    /// RunInstaller(true) makes installer tools pick up this class and call its overrides.
    /// </summary>
    [RunInstaller(true)]
    public class ProviderInstaller : Installer
    {
        public override void Commit(System.Collections.IDictionary stateSaver)
        {
            //登録処理
            CaoManagedProvController.RegisterFunction(typeof(CaoManagedProvController));
        }

        /// <summary>
        /// A failed install and an uninstall both undo the same registration that Commit performs.
        /// </summary>
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            //rollback処理
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            //uninstall処理
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }
    }
}
