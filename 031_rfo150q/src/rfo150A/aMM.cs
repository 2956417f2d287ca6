/*
 * Calls the Salesforce SOAP describeGlobal operation and lists the objects the session can reach.
 * hF clears earlier error state, builds a fresh aZt for x, takes the session either through d(rs)
 * or from the serverurl and sessionid inputs, and parses the reply with a leH reader that maps
 * each sobjects entry's name and queryable fields as well as the SOAP fault fields. kh takes the
 * current record from rs, passes on those without an error code and stores the code and message of
 * a fault, so hF can throw aRo after parsing.
 */
using System;
namespace rfo150A {

internal class aMM : aMH, va, Ze {
    /// <summary>
    /// Override of va interface.
    /// Return default rsbscript connector info.
    /// </summary>
    public string iF()
    {
        // The inputs match the other SOAP operations; the outputs are objectcount and the repeated
        // objectname# field, followed by aMH.H.
        string info = "<rsb:info desc='Gets the names of all objects available to your Salesforce account.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name='objectcount'   desc='Count of the objects available.' /><output name='objectname#'   desc='Names of the objects available.' />" + aMH.H + "</rsb:info>";
        return info;
    }
    
    public void hF(aRy rs) {
        if (aBo.c())
        {
            aBo.yZ(rs, null);
        }
        ((aMW)this).u = rs;
        // Error state is cleared on every call and x is rebuilt from rs, so nothing from a
        // previous hF on the same instance carries into this one.
        this.errorCode = null;
        errorMessage = null;
        this.x = new aZt(rs);
        // If the aBo.iU check holds for either sessionid or serverurl, d(rs) is called; otherwise
        // both inputs are taken directly as F and u.
        if (aBo.iU(rs.uN("sessionid")) || aBo.iU(rs.uN("serverurl")))
        {
            this.d(rs);
        }
        else
        {
            this.F = rs.uN("serverurl");
            u = rs.uN("sessionid");
        }
        this.x.G("urn:enterprise.soap.sforce.com");
        this.x.j(this.F);
        this.x.s("describeGlobal");
        // Here the SessionHeader replaces the header content outright, unlike the getUserInfo call
        // in aMJ, which appends to it.
        this.x.P("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + u + "</sessionId></SessionHeader>");
        this.x.V("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result");
        this.x.c();
        string xmlSearchResult = this.x.B();
        leH rssXml = new leH(rs);
        aIp fieldMatching = new aIp();
        fieldMatching.B("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
        fieldMatching.B("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
        // Besides the two fault fields, each sobjects entry yields tablename from its name and
        // queryable from its queryable flag.
        fieldMatching.B("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/name", "tablename");
        fieldMatching.B("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/queryable", "queryable");
        rssXml.c(this);
        rssXml.I(xmlSearchResult, fieldMatching, "/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects", false);
        // a and l are read from x after parsing finishes but before the error check, so they are
        // set even when the call returned a fault.
        this.a = this.x.f();
        l = this.x.U();
        // errorCode is set only in kh, which the reader was given through rssXml.c(this); a
        // non-null value becomes an aRo tagged ListObjects.
        if (this.errorCode != null)
        {
            throw new aRo("ListObjects", errorMessage);
        }
    }
    
    public void kh(aRy rs) {
        aso ret = rs.ut();
        // Records without errorcode go straight to rs.ui(); a fault record is stored, not output.
        if (ret.vS("errorcode") == null)
        {
            rs.ui();
            return;
        }
        this.errorCode = ret.vS("errorcode");
        errorMessage = ret.vS("exceptionMessage");
        // Missing fault text falls back to a message built from errorCode.ToString(), since
        // errorCode is held as an object.
        if (aBo.iU(errorMessage))
        {
            errorMessage = "Could not get the list of tables from Salesforce. Error Code: " + this.errorCode.ToString();
        }
    }
    
    /// <summary>
    /// Typed as object and compared only against null in hF.
    /// </summary>
    private System.Object errorCode;

    private string errorMessage;
}
}
