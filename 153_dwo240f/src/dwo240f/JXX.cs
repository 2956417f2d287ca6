/*
 * Reads a JWT application settings JSON, given either as a file path or as inline text, and
 * returns its six credential fields keyed by short names. LoadCertificate parses and validates the
 * JSON, then S reads each field by path into a DPL map. Because validation runs first, S only
 * reads paths already checked to exist.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JXX
    {
        private MelmeTro.RSBContext context;
        private string certificate;

        public JXX(MelmeTro.RSBContext context, string certificate)
        {
            this.context = context;
            this.certificate = certificate;
        }

        public DPL<string, string> S()
        {
            // When is_blob is true, the certificate string is taken as the JSON itself instead of
            // being passed to LA.e.
            bool blob = LA.LS(context.GetInput("is_blob"), false);
            Dr conf = LoadCertificate(certificate, blob);
            DPL<string, string> res = new DPL<string, string>();
            // Each field is read by selecting its JSON path with C and then taking the value with
            // T. The results are keyed clientId, clientSecret, publicKeyId, privateKey, passphrase
            // and enterpriseId.
            conf.C("/json/boxAppSettings/clientID");
            string client_id = LA.NI(conf.T(), true);
            res.e("clientId", client_id);

            conf.C("/json/boxAppSettings/clientSecret");
            string client_secret = LA.NI(conf.T(), true);
            res.e("clientSecret", client_secret);

            conf.C("/json/boxAppSettings/appAuth/publicKeyID");
            string pub_key_id = LA.NI(conf.T(), true);
            res.e("publicKeyId", pub_key_id);

            conf.C("/json/boxAppSettings/appAuth/privateKey");
            string priv_key = LA.NI(conf.T(), true);
            res.e("privateKey", priv_key);

            conf.C("/json/boxAppSettings/appAuth/passphrase");
            string pass = LA.NI(conf.T(), true);
            res.e("passphrase", pass);
            conf.C("/json/enterpriseID");
            string ent_id = LA.NI(conf.T(), true);
            res.e("enterpriseId", ent_id);

            return res;
        }

        private static Dr LoadCertificate(string certificate, bool isBlob)
        {
            // A blank certificate fails at once, whatever is_blob says.
            if (LA.Gh(certificate))
            {
                throw JXY.c("GetOAuthAccessTokenException", "The OAuthJWTCert must be specified.");
            }
            string return_data;
            if (isBlob)
            {
                return_data = certificate;
            }
            else
            {
                try
                {
                    // A failure here, or later while parsing, is rethrown as a
                    // GetOAuthAccessTokenException. That exception keeps the original one as its
                    // cause and puts its text into the message.
                    return_data = LA.e(certificate);
                }
                catch (Exception e_rr)
                {
                    throw JXY.o(e_rr, "GetOAuthAccessTokenException", "Could not open JWT certificate file: {0}", LA.hx(e_rr));
                }
            }
            Dr obj = new Dr();
            obj.f(true);
            obj.p(return_data);
            try
            {
                obj.gs();
            }
            catch (Exception e_rr)
            {
                throw JXY.o(e_rr, "GetOAuthAccessTokenException", "Could not read JWT certificate file: {0}", LA.hx(e_rr));
            }

            // The fields are checked in a fixed order, so the error names only the first missing
            // one; a JSON lacking both privateKey and enterpriseID reports privateKey.
            if (!obj.T("/json/boxAppSettings/clientID"))
            {
                throw JXY.c("GetOAuthAccessTokenException", "The JWT certificate is missing a field: {0}.", "clientID");
            }
            if (!obj.T("/json/boxAppSettings/clientSecret"))
            {
                throw JXY.c("GetOAuthAccessTokenException", "The JWT certificate is missing a field: {0}.", "clientSecret");
            }
            if (!obj.T("/json/boxAppSettings/appAuth/publicKeyID"))
            {
                throw JXY.c("GetOAuthAccessTokenException", "The JWT certificate is missing a field: {0}.", "publicKeyID");
            }
            if (!obj.T("/json/boxAppSettings/appAuth/privateKey"))
            {
                throw JXY.c("GetOAuthAccessTokenException", "The JWT certificate is missing a field: {0}.", "privateKey");
            }
            if (!obj.T("/json/boxAppSettings/appAuth/passphrase"))
            {
                throw JXY.c("GetOAuthAccessTokenException", "The JWT certificate is missing a field: {0}.", "passphrase");
            }
            if (!obj.T("/json/enterpriseID"))
            {
                throw JXY.c("GetOAuthAccessTokenException", "The JWT certificate is missing a field: {0}.", "enterpriseID");
            }
            return obj;
        }
    }
}
