/*
 * At install time, registers the service to run as LocalSystem and to start automatically with a
 * delay. It depends on RPCSS when the Windows major version is 5 or lower, and on HTTP otherwise.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.ComponentModel;
using System.Configuration.Install;

namespace ZalroRex
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;
        private IContainer components = null;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Both installers must be added to Installers, or installation does not register them.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller = new ServiceProcessInstaller();
            this.serviceInstaller = new ServiceInstaller();

            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;

            this.serviceInstaller.StartType = ServiceStartMode.Automatic;
            this.serviceInstaller.DelayedAutoStart = true;
            this.serviceInstaller.Description = "Hosts the EvdeFen AppServer.";
            this.serviceInstaller.DisplayName = "EvdeFenAppServer (19.0.9185)";
            this.serviceInstaller.ServiceName = "EvdeFenAppServer (19.0.9185)";

            if (Environment.OSVersion.Version.Major <= 5) // Windows Server 2003 / Windows XP
            {
                this.serviceInstaller.ServicesDependedOn = new string[] { 
                    "RPCSS"
                };
            }
            else
            {
                this.serviceInstaller.ServicesDependedOn = new string[] { 
                    "HTTP"
                };
            }
           
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});
        }
    }
}
