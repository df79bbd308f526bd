/*
 * Registers the process as an automatically starting Windows service named "NCIndex" under
 * NetworkService; RunInstaller lets install tools find this class.
 */
namespace NCIndex
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller NCIndexProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller NCIndexInstaller;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Both installers go into Installers: one sets the account, the other the name and start
        /// mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.NCIndexProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.NCIndexInstaller = new System.ServiceProcess.ServiceInstaller();
            this.NCIndexProcessInstaller1.Account = ServiceAccount.NetworkService;
            this.NCIndexProcessInstaller1.Password = null;
            this.NCIndexProcessInstaller1.Username = null;
            this.NCIndexInstaller.ServiceName = "NCIndex";
            this.NCIndexInstaller.StartType = ServiceStartMode.Automatic;
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.NCIndexProcessInstaller1,
            this.NCIndexInstaller});
        }
        private IContainer components = null;
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
