/*
 * Checks connection options on a context and then fills in defaults before passing them on. fK
 * throws a qX exception when DK.cr is true for authorize_url or client_id. It also throws when an
 * enumerated option (version, sign_method, grant_type, proxy_auto, proxy_ssltype or firewall_type)
 * is neither DK.cr nor a DK.cx match for one of its listed values. Only after every check passes
 * does it build a wfl from the context, give fixed values to getters for which DK.cr holds, and
 * hand the result to wfi.I. The checks read the context while the defaults are written into the
 * wfl, so validation sees only the values the context itself holds.
 */
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJG : evdefen.odbc.core.oS
    {
        public string iU()
        {
            string result = "";
            return result;
        }

        public void fK(RoP context)
        {
            wfl settings;
            // These two options are required: each throws when DK.cr is true for its value, and
            // neither gets a default below.
            if (DK.cr(context.nn("authorize_url")))
            {
                throw new evdefen.odbc.core.qX("authorize_url is required");
            }
            if (DK.cr(context.nn("client_id")))
            {
                throw new evdefen.odbc.core.qX("client_id is required");
            }
            // An enumerated option passes when DK.cr holds for its value or DK.cx matches one
            // listed value. For example, version "3.0" matches neither "1.0" nor "2.0", so unless
            // DK.cr holds for it, the qX is thrown and nothing after this point runs.
            if (!(DK.cr(context.nn("version")) || DK.cx(context.nn("version"), "1.0") || DK.cx(context.nn("version"), "2.0")))
            {
                throw new evdefen.odbc.core.qX("version should be set to one of these values: 1.0,2.0");
            }
            if (!(DK.cr(context.nn("sign_method")) || DK.cx(context.nn("sign_method"), "HMAC-SHA1") || DK.cx(context.nn("sign_method"), "RSA-SHA1") || DK.cx(context.nn("sign_method"), "PLAINTEXT")))
            {
                throw new evdefen.odbc.core.qX("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            }
            if (!(DK.cr(context.nn("grant_type")) || DK.cx(context.nn("grant_type"), "Code") || DK.cx(context.nn("grant_type"), "Implicit")))
            {
                throw new evdefen.odbc.core.qX("grant_type should be set to one of these values: Code,Implicit");
            }
            if (!(DK.cr(context.nn("proxy_auto")) || DK.cx(context.nn("proxy_auto"), "TRUE") || DK.cx(context.nn("proxy_auto"), "FALSE")))
            {
                throw new evdefen.odbc.core.qX("proxy_auto should be set to one of these values: TRUE,FALSE");
            }
            if (!(DK.cr(context.nn("")) || DK.cx(context.nn(""), "BASIC") || DK.cx(context.nn(""), "DIGEST") || DK.cx(context.nn(""), "PROPRIETARY") || DK.cx(context.nn(""), "NONE") || DK.cx(context.nn(""), "NTLM") || DK.cx(context.nn(""), "NEGOTIATE")))
            {
                throw new evdefen.odbc.core.qX("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            }
            if (!(DK.cr(context.nn("proxy_ssltype")) || DK.cx(context.nn("proxy_ssltype"), "AUTO") || DK.cx(context.nn("proxy_ssltype"), "ALWAYS") || DK.cx(context.nn("proxy_ssltype"), "NEVER") || DK.cx(context.nn("proxy_ssltype"), "TUNNEL")))
            {
                throw new evdefen.odbc.core.qX("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }
            if (!(DK.cr(context.nn("firewall_type")) || DK.cx(context.nn("firewall_type"), "NONE") || DK.cx(context.nn("firewall_type"), "TUNNEL") || DK.cx(context.nn("firewall_type"), "SOCKS4") || DK.cx(context.nn("firewall_type"), "SOCKS5")))
            {
                throw new evdefen.odbc.core.qX("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
            }
            // Each getter for which DK.cr holds is given a fixed value through its paired setter.
            // For example, G is given k("1.0"), ak is given vk("CODE"), MM is given JI("BASIC")
            // and kZ is given JL("NONE"). Getters that already hold a value keep it.
            settings = wfl.Jp(context);
            if (DK.cr(settings.G()))
            {
                settings.k("1.0");
            }
            if (DK.cr(settings.nP()))
            {
                settings.k("");
            }
            if (DK.cr(settings.ak()))
            {
                settings.vk("CODE");
            }
            if (DK.cr(settings.Mk()))
            {
                settings.Js("FALSE");
            }
            if (DK.cr(settings.MM()))
            {
                settings.JI("BASIC");
            }
            if (DK.cr(settings.Mh()))
            {
                settings.Ju("AUTO");
            }
            if (DK.cr(settings.kZ()))
            {
                settings.JL("NONE");
            }
            // Runs last, after all validation and defaulting, with both the filled wfl and the
            // original context.
            wfi.I(settings, context, false);
        }
    }
}
