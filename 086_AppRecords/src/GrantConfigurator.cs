/*
 * Reads connection, redirect, user and certificate settings through ConfigReader and pushes each
 * value into one ConfigStore kept for the object's lifetime. Configure runs the whole sequence in
 * a single try block and sets the configured flag only once the last store call has returned.
 * Revert makes two further store calls on the same store and clears the flag. IsConfigured
 * therefore reports whether the latest Configure succeeded and has not since been reverted.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace App.Records {
	internal sealed class GrantConfigurator:ConfiguratorBase {
        private IConfigStore store = new ConfigStore();
        private bool configured = false;



        public bool IsConfigurable() {
            return true;
        }

        public bool IsConfigured(){
            return configured;
        }

        /// <summary>
        /// Any exception from a read or store call skips the remaining steps, returns false and
        /// leaves configured unchanged. When silent is false, the message is shown in a box, and a
        /// failure while showing that box is swallowed.
        /// </summary>
        public bool Configure( bool silent){
            int max_conn;
            int port;
            string[] redirs;
            bool with_ssl;
            CertificateInfo cert;
            try{
                port = ConfigReader.S();
                max_conn = ConfigReader.b();
                redirs = ConfigReader.J();
                with_ssl = ConfigReader.U();
                cert = ConfigReader.x();
                this.store.M(port);
                this.store.b(max_conn);
                // Each redirect goes to store.r with the destination ConfigReader.S derives from
                // it. Every entry of that call's out array is then passed to store.t under the
                // same redirect. A null redirect list skips the loop.
                if (null != redirs)
                foreach (string redir in redirs){
                    string[] remote;
                    string dest;
                    dest = ConfigReader.S(redir, out remote);
                    this.store.r(redir ,dest);
                    foreach (string r in remote)
                        store.t(redir, r);
                }
                ServerOption[] users;
                users = ConfigReader.N();
                if (null != users)
                foreach (ServerOption user in users){
                    store.O(user.t(), user.b() );
                }
                // With SSL off, only the RequireSSL=false entry is written. With SSL on but no
                // certificate, no SSL entry is written at all.
                if (!with_ssl) 
                    store.A("RequireSSL=false");
                else if (null != cert){
                    string certData;
                    string caData;
                    string password;
                    certData = cert.Ge();
                    caData = CertificateFormatter.V(cert.N());
                    password = cert.k();
                    this.store.k(1, caData, password, certData);
                }
                // These closing calls run only after every earlier step has succeeded.
                this.store.A("EnableGrant=true");
                store.E(20);
                this.store.wF();
                configured = true;            
                return true;
            }
            catch( Exception ex ){
                try{
                    if ( !silent)
                        System.Windows.Forms.MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand); 
                }
                catch( Exception ){
                }
                return false;
            }
        }
        public void Revert() {
            try{
                if (null != store){
                    store.E(-1);
                    store.g();
                    configured = false;
                }
            }catch{}
        }

    }
}
