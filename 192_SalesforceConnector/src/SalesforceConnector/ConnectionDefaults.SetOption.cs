/*
 * Sets one typed field on this connection-defaults object from an option name and a loosely typed
 * value. SetOption walks a single if/else chain, comparing the name against literal option keys.
 * The first key for which StringUtil.Compare returns 0 picks the field, and the value goes through
 * Convert.ToBoolean, Convert.ToString or Convert.ToInt32 to match that field's type. Names that
 * match no key leave every field unchanged and return false, so the caller can tell unrecognized
 * options apart. Conversion exceptions from Convert are not caught and reach the caller.
 */
namespace SalesforceConnector
{
    using System;

    internal sealed partial class ConnectionDefaults : OptionNameTranslator
    {
        /// <summary>
        /// Returns true only when an assignment branch ran. Each call sets at most one field,
        /// because the else chain stops at the first branch whose comparison yields 0. Setting
        /// several options takes one call per option, and a later call for the same name overwrites
        /// the earlier value.
        /// </summary>
        public override bool SetOption(System.String name, System.Object value)
        {
            // Boolean options use Convert.ToBoolean. A bool passes through, a boxed int 1 gives
            // true and 0 gives false, and the strings "True" and "false" parse in any letter case.
            // A null value gives false, while a string such as "yes" or "1" throws
            // FormatException.
            if (StringUtil.Compare(name, "allornone") == 0) { this.F = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "apiversion") == 0) { this.S = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "archivemode") == 0) { G = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "authscheme") == 0) { X = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "autocache") == 0) { this.U = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "browsableschemas") == 0) { this.Y = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "bulkapiconcurrencymode") == 0) { ns = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "bulkapiversion") == 0) { L = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "bulkpollinginterval") == 0) { H = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "bulkquerytimeout") == 0) { I = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "bulkuploadlimit") == 0) { nu = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "cacheconnection") == 0) { A = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "cachedriver") == 0) { c = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "cachelocation") == 0) { nv = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "cachemetadata") == 0) { nx = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "cacheprovider") == 0) { t = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "cachetolerance") == 0) { this.p = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "callbackurl") == 0) { ny = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "continueonalterexception") == 0) { nz = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "credentialslocation") == 0) { oe = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "defaultdomain") == 0) { this.v = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "enableforeignkeydetection") == 0) { e = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "exposeconceptualentities") == 0) { of = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "filterscope") == 0) { r = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "firewallpassword") == 0) { d = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "firewallport") == 0) { oi = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "firewallserver") == 0) { J = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "firewalltype") == 0) { u = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "firewalluser") == 0) { ok = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "includedualtable") == 0) { b = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "includemetadatadescription") == 0) { this.Q = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "includereports") == 0) { os = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "initiateoauth") == 0) { pe = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "limitkeysize") == 0) { pi = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "location") == 0) { pj = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "logfile") == 0) { B = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "loginurl") == 0) { this.o = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "logmodules") == 0) { N = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "mapbiginttovarchar") == 0) { pl = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "maptoint") == 0) { pn = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "maptolongvarchar") == 0) { z = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "maptowvarchar") == 0) { this.m = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "maximumcolumnsize") == 0) { pq = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "maxlogfilecount") == 0) { W = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "maxlogfilesize") == 0) { this.XS = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "maxrows") == 0) { O = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "oauthaccesstoken") == 0) { this.XX = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthaccesstokenurl") == 0) { this.XY = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthauthorizationurl") == 0) { this.XF = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthclientid") == 0) { this.XL = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthclientsecret") == 0) { XH = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthexpiresin") == 0) { this.XI = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthgranttype") == 0) { XA = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthjwtcert") == 0) { Xc = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthjwtcertpassword") == 0) { Xw = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthjwtcertsubject") == 0) { this.Xt = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthjwtcerttype") == 0) { this.XK = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthjwtissuer") == 0) { XM = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthjwtsubject") == 0) { this.Xv = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthrefreshtoken") == 0) { Xr = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthserverurl") == 0) { Xd = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthsettingslocation") == 0) { this.XJ = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthtokentimestamp") == 0) { Xu = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "oauthverifier") == 0) { XP = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "offline") == 0) { ps = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "other") == 0) { this.XQ = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "password") == 0) { this.XE = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "pkceverifier") == 0) { XG = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "proxyauthscheme") == 0) { XB = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "proxyautodetect") == 0) { px = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "proxyexceptions") == 0) { this.Xo = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "proxypassword") == 0) { this.XN = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "proxyport") == 0) { V = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "proxyserver") == 0) { Xz = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "proxyssltype") == 0) { this.YS = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "proxyuser") == 0) { this.YX = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "pseudocolumns") == 0) { this.YY = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "querypassthrough") == 0) { T = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "readonly") == 0) { py = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "removebomcharacter") == 0) { R = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "removeprivatechar") == 0) { y = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "replaceinvalidutf8chars") == 0) { pz = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "reportexactpicklistlength") == 0) { qb = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "rtk") == 0) { this.YF = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "securitytoken") == 0) { this.YL = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "serversideaggregation") == 0) { qg = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "sessiontimeout") == 0) { YH = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "skipformulafields") == 0) { qh = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "skippicklisttranslation") == 0) { this.YI = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "sortcolumns") == 0) { n = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "sslservercert") == 0) { YA = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "ssoexchangeurl") == 0) { Yc = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "ssologinurl") == 0) { Yw = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "ssoproperties") == 0) { this.Yt = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "tables") == 0) { this.YK = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "timeout") == 0) { f = Convert.ToInt32(value); }
            else if (StringUtil.Compare(name, "translatepicklistfields") == 0) { qo = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "uppercaseidentifiers") == 0) { qz = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "usebulkapi") == 0) { ra = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "usedisplaynames") == 0) { GF = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "user") == 0) { YM = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "userdefinedviews") == 0) { this.Yv = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "usesandbox") == 0) { GG = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "usetoolingapi") == 0) { GU = Convert.ToBoolean(value); }
            else if (StringUtil.Compare(name, "verbosity") == 0) { Yr = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "views") == 0) { Yd = Convert.ToString(value); }
            else if (StringUtil.Compare(name, "waitforbulkresults") == 0) { GX = Convert.ToBoolean(value); }
            else
            {
                // Reached only when the name matched no key. No field has been touched, and false
                // tells the caller the name is not one of these options.
                return false;
            }
            // Reached after exactly one assignment. If the conversion threw, control never gets
            // here, and the field keeps its previous value because the assignment runs only after
            // the conversion succeeds.
            return true;
        }
    }
}
