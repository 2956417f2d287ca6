/*
 * Lists the table names on a server. It sends a request to the URL built from the server input and
 * MbM.A and reads the response as text through MGL.wh. The parser maps each /name value found from
 * the root path to a tablename output. Any failure is passed to MbM.I with the request and client,
 * then rethrown wrapped in MGM.
 */
namespace taldeza {
    using System;
    
    
    internal class Mbj : qW {
        private MLN input;
        
        public virtual void Va(MLN a) {
            this.input = a;
            pD client = new pD();
            Mbq parser = new Mbq(this.input);
            MyD mappings = new MyD();
            MbM.c(this.input, client);
            if ((MGL.A() == true)) {
                MGL.sl(this.input, null);
                client.Ps("UsePlatformHTTPClient=true");
            }
            try {
                client.Pv(MbM.x(this.input.OL("server"), MbM.A));
                client.Pu(client.z());
                MbM.y(this.input, client);
                string response = MGL.wh(client.q());
                // Only the /name field is mapped, so each parsed entry produces just a tablename
                // value.
                mappings.c("/name", "tablename");
                parser.e(mappings, "/", false);
                // The response text is loaded into the parser before e() runs the parse.
                parser.v(response);
                parser.e();
            }
            catch (Exception ex) {
                MbM.I(this.input, client, ex);
                throw new MGM(ex);
            }
        }
        
        public virtual string QS() {
            string info = this.M();
            return info;
        }
        
        /// <summary>
        /// Metadata text with MbM.R after the opening tag. server is the only request input listed
        /// besides timeout and sslcert.
        /// </summary>
        protected internal virtual string M() {
            string info = ((("<rsb:info desc=\'Gets fields from the specified bucket on the Couchbase server.\'>" + MbM.R) 
                        + "<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' /><input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/><input name=server                desc=\'The address of the Couchbase server.\'/><output name=rows@next            desc=\'The next page token of current result page.\' /><output name=*                    desc=\'Entities may be returned with many values.\'/></rsb:info>"));
            return info;
        }
    }
}
