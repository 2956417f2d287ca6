/*
 * Applies the authentication choice from the options form to a web-style server config file found
 * one directory above the assembly's folder. LoadAuthenticationLists opens that file, sets the
 * authentication mode from the radio buttons and builds the user and group lists.
 * SaveAuthorizationRules then rebuilds the authorization rules from those lists. After the config
 * is saved, SaveUserListFile writes the same names into a second config file with a regex replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalroRex;
using System.Security.AccessControl;
using System.Configuration.Install;
using System.Configuration;
using System.Web.Configuration;
using AuthorizationRule = System.Web.Configuration.AuthorizationRule;
using System.IO;
using System.Web;
using MelmeTro.core;

namespace ZalroRex
{
    public partial class ServerOptionsForm : Form
    {
        void LoadAuthenticationLists()
        {
            // Both config files are resolved against the parent of the directory that holds the
            // assembly.
            string path = Directory.GetParent(typeof(TraceSink.AssemblyAnchorType).Assembly.Location).Parent.FullName;
            FileInfo file = new FileInfo(Path.Combine(path, MIROREL32ProxyV4.SERVER_CONFIG_FILE));
            // If the server config is missing, the error is shown and nothing is changed or
            // written.
            if (!file.Exists)
            {

                UIMessages.ShowError(UIResource.DISABLE_CONTROL_NOFILE + file.FullName);
                return;
            }
            // Mapping the virtual root to the file's own directory and name lets
            // WebConfigurationManager open a standalone file without a hosted site.
            VirtualDirectoryMapping mapping = new VirtualDirectoryMapping(file.DirectoryName, true, file.Name);
            WebConfigurationFileMap fileMap = new WebConfigurationFileMap();
            fileMap.VirtualDirectories.Add("/", mapping);
            var config = WebConfigurationManager.OpenMappedWebConfiguration(fileMap, "/");
            var authenticationSection = (AuthenticationSection)config.GetSection("system.web/authentication");
            List<string> lstUserName = new List<string>();
            List<string> lstGroupName = new List<string>();
            if (LocalOnlyRadio.Checked)
            {
                // In Windows mode the users and groups come from FindMatchingItems, filtered by
                // the user and group type resources.
                authenticationSection.Mode = AuthenticationMode.Windows;
                lstUserName.AddRange(FindMatchingItems(UIResource.AUTHENTICATION_TYPE_USER));
                lstGroupName.AddRange(FindMatchingItems(UIResource.AUTHENTICATION_TYPE_GROUP));

            }
            else if (RemoteRadio.Checked)
            {
                authenticationSection.Mode = AuthenticationMode.Forms;
                // In Forms mode the names come from credentials already stored in the config, and
                // the group list stays empty. With no stored users, a single "admin" entry keeps
                // the allow rule from being empty.
                if (authenticationSection.Forms.Credentials.Users.Count > 0)
                {
                    foreach (FormsAuthenticationUser item in authenticationSection.Forms.Credentials.Users)
                        lstUserName.Add(item.Name);
                }
                else
                {
                    lstUserName.Add("admin");
                }
            }
            else
            {
                // With neither radio checked, the method logs and returns before anything is
                // saved.
                TraceSink.ErrorLogger.U("Haven't defined authentication mode");
                return;
            }

            // Passing LocalOnlyRadio.Checked as denyAnonymous means group roles are only written
            // in Windows mode.
            SaveAuthorizationRules(config.GetSection("system.web/authorization"), lstUserName, lstGroupName, LocalOnlyRadio.Checked);

            // The config is saved before SaveUserListFile runs, because that method rewrites
            // entries of both lists in place.
            config.Save();
            SaveUserListFile(Path.Combine(path, MIROREL32ProxyV3.BE_JAR_CONF), lstUserName, lstGroupName, LocalOnlyRadio.Checked);

        }


        /// <summary>
        /// Rebuilds the rules as one user allow, an optional role allow, then every earlier deny
        /// rule in its old order, and drops earlier allow rules. For example, [allow a, deny ?]
        /// with users x,y becomes [allow x,y; deny ?], so the allows match before the denies.
        /// </summary>
        private void SaveAuthorizationRules(ConfigurationSection section, List<string> lstUserName, List<string> lstGroupName, bool denyAnonymous)
        {

            // Any other section type is ignored without error.
            if (!(section is AuthorizationSection))
            {
                return;
            }
            AuthorizationSection authorizationSection = (AuthorizationSection)section;

            List<AuthorizationRule> lstDeny = new List<AuthorizationRule>();
            foreach (AuthorizationRule item in authorizationSection.Rules)
            {
                if (item.Action == AuthorizationRuleAction.Deny)
                    lstDeny.Add(item);
            }
            // Deny rules are copied out before Clear so they can be re-added after the new allow
            // rules.
            authorizationSection.Rules.Clear();
            AuthorizationRule authRule = new AuthorizationRule(AuthorizationRuleAction.Allow);
            foreach (string userName in lstUserName)
                authRule.Users.Add(userName);
            // An empty user list adds no allow rule.
            if (authRule.Users.Count > 0)
                authorizationSection.Rules.Add(authRule);
            // Only the group list is null-checked, and lstUserName is not.
            if (denyAnonymous && null != lstGroupName)
            {
                AuthorizationRule groupRule = new AuthorizationRule(AuthorizationRuleAction.Allow);
                foreach (string groupName in lstGroupName)
                    groupRule.Roles.Add(groupName);
                if (groupRule.Roles.Count > 0)
                    authorizationSection.Rules.Add(groupRule);
            }
            foreach (AuthorizationRule item in lstDeny)
            {
                authorizationSection.Rules.Add(item);
            }
        }

        static void SaveUserListFile(string confPath, List<string> lstUserName, List<string> lstGroupName, bool isAnonymousDenyClient)
        {
            // Unlike the server config, a missing file here is skipped silently.
            if (!File.Exists(confPath))
            {
                return;
            }
            StringBuilder sbUser = new StringBuilder();
            // These separator characters are handed to EscapeSpecialChar for every name.
            char[] sp = new char[5];
            sp[0] = (char)44;
            sp[1] = (char)59;
            sp[2] = (char)32;
            sp[3] = (char)9;
            sp[4] = (char)10;
            // Each user name is rewritten in the caller's list and then escaped. Names after the
            // first are preceded by a decoded separator.
            for (int i = 0; i < lstUserName.Count; i++)
            {
                if (sbUser.Length > 0)
                    sbUser.Append(Ciphers.StringTable.DecodeString(1115145576, 3, null));
                lstUserName[i] = lstUserName[i].Replace(Ciphers.Program.DecryptString(620696347, typeof(Ciphers.ClipboardReader), 7, confPath), Ciphers.StringResolver.DecodeString(null, 2, null, 985235726));
                sbUser.Append(EscapeSpecialChar(lstUserName[i], sp));
            }
            // One extra entry is appended to the caller's group list, so the group loop always
            // runs at least once.
            lstGroupName.Add(Ciphers.ConfigWriter.DecodeString(1221373259, 2L, 7));
            StringBuilder sbGroup = new StringBuilder();
            for (int i = 0; i < lstGroupName.Count; i++)
            {
                if (sbGroup.Length > 0)
                    sbGroup.Append(Ciphers.StringTable.DecodeString(1115145577, 2, confPath));
                lstGroupName[i] = lstGroupName[i].Replace(Ciphers.Program.DecryptString(620696349, typeof(Ciphers.Sha512Managed), 1, confPath), Ciphers.StringResolver.DecodeString(null, 7, null, 985235723));
                sbGroup.Append(EscapeSpecialChar(lstGroupName[i], sp));
            }
            // Carries the joined users, joined groups and the flag into the replacement for each
            // regex match.
            ReplacementContext o = new ReplacementContext();
            o.Ⴅ = sbUser.ToString();
            o.Ⴄ = sbGroup.ToString();
            o.Ⴈ = isAnonymousDenyClient;
            // The whole file is read, replaced and written back, so it is rewritten even when the
            // pattern finds no match.
            string s = System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(confPath), ZalroRex.UIResource.REGEX_OPTIONS_AUTH, o.ႥႷ);
            File.WriteAllText(confPath, s);
        }
    }
}
