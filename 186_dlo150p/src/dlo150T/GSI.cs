/*
 * Lists the Google Talk contacts of an account as one output record per contact. oC stops with SKO
 * when SKh.m() is true; otherwise it creates a yD client that receives this object cast to ya and
 * completes a bare username with @gmail.com. It then applies the shared settings through GSJ.R,
 * logs in, calls client.i(), and reads group, id, name, nickname and subscription for each index
 * below client.x(), calling this.B() after each set. The empty methods are the ya members and take
 * no action, and uQ returns the declared inputs and outputs.
 */
using System;

namespace dlo150T {
    internal class GSI : GSJ, yU, ya {
        public GSI() {
        }

        public void oC(SaO request) {
            if (SKh.m()) {
                throw new SKO("Oops! This operation doesn't work in GAE platform.");
            }

            this.C = request;
            // The client is created before the email is completed; the order does not matter
            // because the email is only used at login.
            yD client = new yD((ya) this);
            String email = request.ph("email");
            if (email.IndexOf('@') == -1) {
                email += "@gmail.com";
            }

            // GSJ.R also forwards the domain input, so unlike GSE this class needs no separate
            // domain call.
            GSJ.R(request, client);
            client.f(email, request.ph("password"));
            // client.i() runs after login and before the loop, and the loop bound client.x() is
            // read again on every pass.
            client.i();
            // An account with no contacts gives x() of zero, so no records are written and only y
            // is called.
            for (int i = 0; i < client.x(); i++) {
                request.EA("group", client.e(i));
                request.EA("id", client.K(i));
                request.EA("name", client.y(i));
                request.EA("nickname", client.s(i));
                // Concatenating with "" turns the P(i) result into text; uQ documents the codes
                // 0=none through 4=remove.
                request.EA("subscription", "" + client.P(i));
                // this.B() is called once per contact, after all five values for that index have
                // been added.
                this.B();
            }

            // y is the last client call and is reached only when login and the loop finish without
            // throwing.
            client.y();
        }

        /// <summary>
        /// The subscription output description lists the numeric codes that the loop writes as
        /// text.
        /// </summary>
        public String uQ() {
            SID n = new SID();
            n.Xp("<rsb:info desc='Get a list of Google Talk contacts.'>");
            n.Xp(SNM.V);
            n.Xp("<input name=email           source=google_email desc='Your Google Talk email address (ie, myaccount@gmail.com).'  required=true />");
            n.Xp("<input name=password        source=google_password desc='Your account password.'  required=true />");
            n.Xp("<input name=domain          desc='The domain under which the user will be authenticated. When using a Google Apps account specify the account&apos;s domain.' />");
            n.Xp("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            n.Xp("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            n.Xp("<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>");
            n.Xp("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            n.Xp("<output name=group          desc='The group your contact belongs to.' />");
            n.Xp("<output name=id             desc='Username of your contact.' />");
            n.Xp("<output name=name           desc='The real name of the buddy.' />");
            n.Xp("<output name=nickname       desc='The nickname of the buddy, if one exists.' />");
            n.Xp("<output name=subscription   desc='The subscription status of your contact (0=none, 1=to, 2=from, 3=both, 4=remove).' />");
            n.Xp("<output name=error#              desc='List of any non-fatal errors encountered during the operation.'/>");
            n.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
            n.Xp("</rsb:info>");
            return n.ToString();
        }

        /// <summary>
        /// This and the following members exist to satisfy ya; each has an empty body, so this
        /// operation records nothing through them.
        /// </summary>
        public void oT(int n) {
        }

        public void rr(int n, String s) {
        }

        public void rE(int n, String s) {
        }

        public void V(int n, String s, String w, bool z) {
        }

        public void T(String n, String s, String w, String z, bool[] ad) {
        }

        public void G(String n, String s, String w, String z, int ad, String ai, String ak, String al, String an, String ao) {
        }

        public void J(String n, String s, String w, int z, String ad) {
        }

        public void uA() {
        }

        public void p(int n, String s, String w, String z, String ad, String[] ai, String ak, long al, bool[] an) {
        }

        public void GQ(String n, String s, bool[] w) {
        }

        public void uC() {
        }

        public void G(int n, String s, String w, long z, int ad, byte[] ai, bool[] ak) {
        }
    }
}
