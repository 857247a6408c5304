using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Configuration.Install;

namespace NorroVo
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
            this.BeforeInstall += ProjectInstaller_BeforeInstall;
            this.BeforeUninstall += ProjectInstaller_BeforeUninstall;
            this.AfterInstall += ProjectInstaller_AfterInstall;
        }

        private void ProjectInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {

            try
            {
                ServiceController[] services = ServiceController.GetServices();
                var svc = services.Where(s => s.ServiceName == serviceInstaller1.ServiceName).FirstOrDefault();
                if (svc != null && svc.Status != ServiceControllerStatus.Stopped && svc.Status != ServiceControllerStatus.StopPending)
                    svc.Stop();
            }
            catch (Exception exc)
            {
                throw new InstallException(exc.Message.ToString());
            }
        }

        private void ProjectInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                var svc = services.Where(s => s.ServiceName == serviceInstaller1.ServiceName).FirstOrDefault();

                if (svc != null && svc.Status != ServiceControllerStatus.Stopped && svc.Status != ServiceControllerStatus.StopPending)
                    svc.Stop();
            }
            catch (Exception exc)
            {
                throw new InstallException(exc.Message.ToString());
            }
        }
        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            try
            {
                ServiceController sc = new ServiceController(serviceInstaller1.ServiceName);
                sc.Start();
            }
            catch (Exception)
            {
            }
        }


        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            serviceInstaller1 = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            serviceInstaller1.Description = "FenroDor Service";
            serviceInstaller1.DisplayName = "FenroDor Service";
            serviceInstaller1.ServiceName = "FenroDor";
            serviceInstaller1.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            Installers.AddRange(new Installer[] {
           serviceProcessInstaller1,
           serviceInstaller1});

        }

        #endregion

        #region Private Variables
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        #endregion
    }
}
