/*
 * Reads Kerberos settings from a krb5 configuration file for the authentication code. Each public
 * method finds the file through GetConfigPath and parses it again with a ProfileParser feeding a
 * ProfileBuilder. It then reads one part of the result: default_realm or the encryption-type keys
 * from libdefaults, or the kdc and master_kdc entries under realms. Parse failures are logged when
 * a logger is present. The realm and KDC lookups then throw DetailedException, while the
 * encryption-type lookup falls back to the built-in list.
 */
using System;
using System.Collections.Generic;
namespace DataProvider {
internal class Krb5Config
{
    private Logger logger;
    /// <summary>
    /// This order is the comma-joined fallback returned when the file yields nothing. It is also
    /// the list that configured encryption types are filtered against.
    /// </summary>
    private static string[] SupportedEncryptionTypes = new string[] { "aes256-cts-hmac-sha1-96", "aes128-cts-hmac-sha1-96", "rc4-hmac", "des-cbc-md5" };
    protected string GetConfigPath()
    {
        string conf = Environment.GetEnvironmentVariable("KRB5_CONFIG");
        // KRB5_CONFIG is used only when it is non-empty and passes StringUtil.Y. Otherwise a
        // platform default is chosen from the StringUtil.o() text. On a platform matching neither
        // prefix, conf keeps the rejected variable value, which may be null.
        if (StringUtil.vO(conf) || !StringUtil.Y(conf))
        {
            string operatingSystem = StringUtil.o();
            if (operatingSystem.StartsWith("Windows"))
            {
                conf = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
            }
            else if (operatingSystem.StartsWith("Unix"))
            {
                conf = "/etc/krb5.conf";
            }
        }
        return conf;
    }
    public string GetDefaultRealm()
    {
        string defaultRealm = null;
        string krb5conf = GetConfigPath();
        // Without a usable config file there is no realm, so null is returned instead of an error.
        if (!StringUtil.Y(krb5conf))
        {
            return defaultRealm;
        }
        try
        {
            ProfileBuilder ctxt = new ProfileBuilder();
            ProfileParser parser = new ProfileParser(ctxt);
            parser.LoadFile(krb5conf);
            ProfileSection libdef = ctxt.FindSection("libdefaults");
            if (libdef != null)
            {
                ItemEnumerator<ProfileRelation> macroLinks = libdef.GetRelations().CreateEnumerator();
                try
                {
                    while (macroLinks.MoveNext())
                    {
                        ProfileRelation macroLink = macroLinks.Current;
                        // The first default_realm relation in libdefaults wins, and any later ones
                        // are ignored.
                        if (StringUtil.tA(macroLink.GetKey(), "default_realm"))
                        {
                            defaultRealm = macroLink.GetValue();
                            break;
                        }
                    }
                }
                finally
                {
                    if (macroLinks != null)
                    {
                        ((IDisposable)macroLinks).Dispose();
                    }
                }
            }
        }
        catch (Exception exc)
        {
            if (this.logger != null)
            {
                logger.a(3, LogEntry.AuthKerberosLog, "Parse krb5conf({0}) failed. Exception: {1}", krb5conf, StringUtil.xB(exc));
            }
            throw new DetailedException("CoreException", StringUtil.xB(exc), exc);
        }
        return defaultRealm;
    }
    public string GetDefaultEncryptionTypes()
    {
        string etypes = StringUtil.UD(",", SupportedEncryptionTypes);
        string krb5conf = GetConfigPath();
        if (!StringUtil.Y(krb5conf))
        {
            return etypes;
        }
        try
        {
            HashSet<string> resultETypes = new HashSet<string>();
            ProfileBuilder ctxt = new ProfileBuilder();
            ProfileParser parser = new ProfileParser(ctxt);
            parser.LoadFile(krb5conf);
            ProfileSection libdef = ctxt.FindSection("libdefaults");
            if (libdef != null)
            {
                ItemEnumerator<ProfileRelation> encTypeMacroLinks = libdef.GetRelations().CreateEnumerator();
                try
                {
                    while (encTypeMacroLinks.MoveNext())
                    {
                        ProfileRelation encTypeMacroLink = encTypeMacroLinks.Current;
                        // Values from all three keys are pooled. For example,
                        // "default_tgs_enctypes = aes256-cts-hmac-sha1-96 des3-cbc-sha1"
                        // contributes only aes256-cts-hmac-sha1-96, because des3-cbc-sha1 is not
                        // in SupportedEncryptionTypes. The HashSet drops repeats across keys.
                        if (StringUtil.tA(encTypeMacroLink.GetKey(), "default_tgs_enctypes") || StringUtil.tA(encTypeMacroLink.GetKey(), "default_tkt_enctypes") || StringUtil.tA(encTypeMacroLink.GetKey(), "permitted_enctypes"))
                        {
                            string[] macroValues = StringUtil.ti(encTypeMacroLink.GetValue(), false, " ");
                            for (int i = 0; i < macroValues.Length; i++)
                            {
                                if (StringUtil.tm(SupportedEncryptionTypes, macroValues[i]))
                                {
                                    resultETypes.Add(macroValues[i]);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (encTypeMacroLinks != null)
                    {
                        ((IDisposable)encTypeMacroLinks).Dispose();
                    }
                }
            }
            // If no supported type was found, the full default list stays. The joined order
            // follows HashSet enumeration, not file order.
            if (resultETypes.Count != 0)
            {
                etypes = String.Join(",", resultETypes);
            }
        }
        catch (Exception exc)
        {
            // A parse failure here is only logged, and the default list is returned.
            if (this.logger != null)
            {
                logger.a(3, LogEntry.AuthKerberosLog, "Parse krb5conf({0}) failed. Exception: {1}", krb5conf, StringUtil.xB(exc));
            }
        }
        return etypes;
    }
    public RecordList2<string> GetKdcHosts(string realm)
    {
        RecordList2<string> kdcs = new RecordList2<string>();
        string krb5conf = GetConfigPath();
        try
        {
            if (StringUtil.Y(krb5conf))
            {
                kdcs = ReadKdcHosts(realm, krb5conf);
            }
            // The not-found exception is thrown inside the try, so the catch below logs it and
            // wraps it in a DetailedException just like a parse error. This also happens when no
            // usable config file exists.
            if (kdcs.Length() == 0)
            {
                throw CreateKdcNotFoundException(realm);
            }
        }
        catch (Exception exc)
        {
            if (this.logger != null)
            {
                logger.a(3, LogEntry.AuthKerberosLog, "Parse krb5conf({0}) failed. Exception: {1}", krb5conf, StringUtil.xB(exc));
            }
            throw new DetailedException("CoreException", StringUtil.xB(exc), exc);
        }
        return kdcs;
    }
    private RecordList2<string> ReadKdcHosts(string realm, String configPath)
    {
        ProfileBuilder ctxt = new ProfileBuilder();
        ProfileParser parser = new ProfileParser(ctxt);
        parser.LoadFile(configPath);
        ProfileSection realmDef = ctxt.FindSection("realms");
        RecordList2<string> servers = new RecordList2<string>();
        if (realmDef != null)
        {
            // kdc entries are appended before master_kdc entries, and the returned list keeps that
            // order.
            realmDef.CollectValues(realm, "kdc", servers);
            realmDef.CollectValues(realm, "master_kdc", servers);
        }
        return servers;
    }
    private static Exception CreateKdcNotFoundException(string realm)
    {
        SqlBuilder sb = new SqlBuilder();
        sb.NM("Kerberos Error: ").
        NM("Cannot find a valid KDC host for Kerberos Realm ").
        NM(realm).
        NM(" from specified properties or krb5.conf/krb5.ini");
        return new Exception(sb.ToString());
    }
}
}
