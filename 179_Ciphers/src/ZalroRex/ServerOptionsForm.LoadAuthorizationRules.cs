/*
 * Reads the web.config one folder above this assembly's folder and sets up the form's
 * authorization controls from it. A missing file changes nothing. Any authentication mode other
 * than Windows selects the remote option. Windows mode adds each allowed user and role through
 * AddUserEntry and then selects local-only.
 */
namespace ZalroRex
{
    using EvdeFen.AppServer;
    using Microsoft.Win32;
    using MelmeTro.core.auth.idp;
    using MelmeTro.core.Security;
    using MelmeTro.core.settings;
    using MelmeTro.core.util;
    using MelmeTro.util;
    using System;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Web.Configuration;
    using System.Windows.Forms;

    public partial class ServerOptionsForm : Form
    {
        private void LoadAuthorizationRules()
        {
            // The config sits in the parent of the assembly's folder; for example, an assembly in
            // C:\App\bin gives C:\App\web.config.
            string path = Directory.GetParent(Assembly.GetAssembly(typeof(ServerOptionsForm)).Location).Parent.FullName + "\\web.config";
            FileInfo fileInfo = new FileInfo(path);
            if (!fileInfo.Exists)
            {
                System.Diagnostics.Trace.WriteLine("web.config not found: " + fileInfo.FullName);
                return;
            }
            WebConfigurationFileMap map = new WebConfigurationFileMap();
            // Maps the virtual root "/" to that folder as an application root, with this file's
            // name as its config file, so OpenMappedWebConfiguration can read it without a running
            // web server.
            VirtualDirectoryMapping directory = new VirtualDirectoryMapping(fileInfo.Directory.FullName, true, fileInfo.Name);
            map.VirtualDirectories.Add("/", directory);
            System.Configuration.Configuration webConfiguration = System.Web.Configuration.WebConfigurationManager.OpenMappedWebConfiguration(map, "/");
            AuthenticationSection authSection = (AuthenticationSection)webConfiguration.GetSection("system.web/authentication");
            // This return leaves the user entries untouched.
            if (authSection.Mode != System.Web.Configuration.AuthenticationMode.Windows)
            {
                this.RemoteRadio.Checked = true;
                return;
            }
            AuthorizationSection authorizationSection = (AuthorizationSection)webConfiguration.GetSection("system.web/authorization");
            foreach (AuthorizationRule allow in authorizationSection.Rules)
            {
                // Deny rules add no entries.
                if (allow.Action == AuthorizationRuleAction.Allow)
                {
                    foreach (string usr in allow.Users)
                    {
                        // "?" means anonymous users in ASP.NET authorization rules, so it is not
                        // shown as an account.
                        if (!usr.Equals("?", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.AddUserEntry(usr, UIResource.AUTHENTICATION_TYPE_USER);
                        }
                    }
                    foreach (string role in allow.Roles)
                    {
                        this.AddUserEntry(role, UIResource.AUTHENTICATION_TYPE_GROUP);
                    }
                }
            }
            if (this.settings.ItemList.Items.Count <= 0)
            {
                this.AddUserEntry(Environment.UserDomainName + @"\" + Environment.UserName, UIResource.AUTHENTICATION_TYPE_USER);
            }
            this.LocalOnlyRadio.Checked = true;
        }
    }
}
