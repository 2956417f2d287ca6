/*
 * Reads Kerberos settings by parsing the krb5 configuration file with Krb5ConfigParser into a
 * ConfigBuilder and then looking up sections. GetDefaultRealm and GetDefaultEnctypes read the
 * libdefaults section, and GetKdcs reads the realms section for one realm. The file location comes
 * from the KRB5_CONFIG environment variable or from a default that depends on the platform. Each
 * call parses the file again, and nothing is kept between calls.
 */
using System;
using System.Collections.Generic;

namespace ConnectionProperties
{
    internal class Krb5Config
    {
        private ILogSink2 logger;

        public String GetDefaultRealm()
        {
            String realm = null;
            String path = GetConfigPath();
            // When StringUtil2.j(path) is false, null is returned without parsing.
            if (!StringUtil2.j(path))
            {
                return realm;
            }
            try
            {
                ConfigBuilder builder = new ConfigBuilder();
                Krb5ConfigParser parser = new Krb5ConfigParser(builder);
                parser.ParseFile(path);
                ConfigSection section = builder.GetSection("libdefaults");
                if (null != section)
                {
                    ItemList<ConfigRelation> relations = section.GetRelations();
                    foreach (ConfigRelation relation in relations)
                    {
                        // Only the first relation that StringUtil2.gM matches with default_realm
                        // is used.
                        if (StringUtil2.gM(relation.GetKey(), "default_realm"))
                        {
                            realm = relation.GetValue();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures are logged and then rethrown wrapped in a ProviderException,
                // unlike GetDefaultEnctypes, which falls back to its default.
                if (null != logger)
                {
                    logger.WriteLog(3, LogCategory.p, "Parse krb5conf({0}) failed. Exception: {1}", path, StringUtil2.IY(ex));
                }
                throw new ProviderException("CoreException", StringUtil2.IY(ex), ex);
            }
            return realm;
        }

        public String GetDefaultEnctypes()
        {
            // Starts as all supported types joined by commas,
            // "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5", and this is
            // returned unchanged when there is no file or no supported entry.
            String enctypes = StringUtil2.oR(",", SupportedEnctypes);
            String path = GetConfigPath();
            if (!StringUtil2.j(path))
            {
                return enctypes;
            }
            try
            {
                HashSet<String> found = new HashSet<String>();
                ConfigBuilder builder = new ConfigBuilder();
                Krb5ConfigParser parser = new Krb5ConfigParser(builder);
                parser.ParseFile(path);
                ConfigSection section = builder.GetSection("libdefaults");
                if (null != section)
                {
                    ItemList<ConfigRelation> relations = section.GetRelations();
                    foreach (ConfigRelation relation in relations)
                    {
                        // Entries from all three keys are merged. A value such as
                        // "aes256-cts-hmac-sha1-96 arcfour-hmac" is split on spaces, and only the
                        // names that StringUtil2.gF accepts against SupportedEnctypes are kept.
                        if (StringUtil2.gM(relation.GetKey(), "default_tgs_enctypes") || StringUtil2.gM(relation.GetKey(), "default_tkt_enctypes") || StringUtil2.gM(relation.GetKey(), "permitted_enctypes"))
                        {
                            String[] values = StringUtil2.gx(relation.GetValue(), false, " ");
                            for (int i = 0; i < values.Length; i++)
                            {
                                if (StringUtil2.gF(SupportedEnctypes, values[i]))
                                {
                                    found.Add(values[i]);
                                }
                            }
                        }
                    }
                    if (0 != found.Count)
                    {
                        // The HashSet removes duplicates across keys, but its enumeration order
                        // need not follow the order in the file.
                        enctypes = string.Join(",", found);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, and the default list is still returned.
                if (null != logger)
                {
                    logger.WriteLog(3, LogCategory.p, "Parse krb5conf({0}) failed. Exception: {1}", path, StringUtil2.IY(ex));
                }
            }
            return enctypes;
        }

        public ItemList<String> GetKdcs(String realm)
        {
            ItemList<String> kdcs = new ItemList<String>();
            String path = GetConfigPath();
            try
            {
                if (StringUtil2.j(path))
                {
                    kdcs = ReadKdcs(realm, path);
                }
                // An empty result, whether from a missing file or from a realm with no entries,
                // becomes an error that the catch below wraps in a ProviderException.
                if (0 == kdcs.fs())
                {
                    throw CreateKdcError(realm);
                }
            }
            catch (Exception ex)
            {
                if (null != logger)
                {
                    logger.WriteLog(3, LogCategory.p, "Parse krb5conf({0}) failed. Exception: {1}", path, StringUtil2.IY(ex));
                }
                throw new ProviderException("CoreException", StringUtil2.IY(ex), ex);
            }
            ItemList<String> result = kdcs;
            return result;
        }

        protected String GetConfigPath()
        {
            String path = System.Environment.GetEnvironmentVariable("KRB5_CONFIG");
            // The variable is used only when it is set and StringUtil2.j accepts it. Otherwise the
            // platform name from StringUtil2.G picks a default, and on any other platform the
            // variable's value is returned as it is.
            if (StringUtil2.Ak(path) || false == StringUtil2.j(path))
            {
                String os = StringUtil2.G();
                if (os.StartsWith("Windows"))
                {
                    path = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
                }
                else
                {
                    if (os.StartsWith("Unix"))
                    {
                        path = "/etc/krb5.conf";
                    }
                }
            }
            String result = path;
            return result;
        }

        private ItemList<String> ReadKdcs(String realm, String path)
        {
            ConfigBuilder builder = new ConfigBuilder();
            Krb5ConfigParser parser = new Krb5ConfigParser(builder);
            parser.ParseFile(path);
            ConfigSection section = builder.GetSection("realms");
            ItemList<String> kdcs = new ItemList<String>();
            if (null != section)
            {
                // kdc values come before master_kdc values, and both are gathered from each
                // subsection named by realm.
                section.CollectValues(realm, "kdc", kdcs);
                section.CollectValues(realm, "master_kdc", kdcs);
            }
            ItemList<String> result = kdcs;
            return result;
        }

        private static Exception CreateKdcError(String realm)
        {
            SqlBuilder message = new SqlBuilder();
            message.Av("Kerberos Error: ").Av("Cannot find a valid KDC host for Kerberos Realm ").Av(realm).Av(" from specified properties or krb5.conf/krb5.ini");
            throw new Exception(message.ToString());
        }

        private static String[] SupportedEnctypes = new String[] { "aes256-cts-hmac-sha1-96", "aes128-cts-hmac-sha1-96", "rc4-hmac", "des-cbc-md5" };
    }
}
