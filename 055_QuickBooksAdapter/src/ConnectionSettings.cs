/*
 * Turns a connection's options into request settings. ApplyConnectionSettings reads the
 * "connection" argument and builds a space-separated list of name="value" attributes, which it
 * stores under "conn". It then copies further options into the given store as separate entries.
 * AppendSetting and AppendSettingWithDefault write single attributes, and the static key fields
 * name options that the request classes also read. Callers copy the request inputs into the store
 * before calling, because some entries are written only when the inputs lack them.
 */
namespace QuickBooksAdapter {
    using System;

    internal class ConnectionSettings {
        public static void ApplyConnectionSettings(
            RequestContext context,
            IStringStore store) {
            // The "connection" argument is cast to ConnectionInfo, and every option below is read
            // from it.
            ConnectionInfo connection = (ConnectionInfo)context.GetArgValue("connection");
            // True only when both a URL and a company file are set; either one alone, or neither,
            // passes this check.
            bool urlAndFile = !((StringHelper2.IsEmpty(connection.GetValue("url")))
                       || (StringHelper2.IsEmpty(connection.GetValue(CompanyFileKey))));
            if (urlAndFile) {
                throw QueryErrorFactory.CreateBadRequest("500", "You may specify only a URL or a company file. If you are using the RemoteConnector, the Company File parameter will be ignored. Set the company file in the Remote Connector.", new object[0]);
            }
            bool noUrl = (StringHelper2.IsEmpty(connection.GetValue("url")));
            bool connectDirectly = connection.GetBoolValue(ConnectDirectlyKey, false);
            QbXmlBuffer settings = new QbXmlBuffer();
            // Without a URL the connection is local, and UseLocalConnection is added unless
            // ConnectDirectly is true. When ConnectDirectly is true, no connection-mode attribute
            // is written at all.
            if (noUrl) {
                if (!connectDirectly) {
                    settings.Append("UseLocalConnection=\"true\" ");
                }
            }
            else {
                // With a URL, url, user and password are each added only when non-empty, so empty
                // credentials are left out of the list.
                AppendSetting(settings, connection, "url");
                AppendSetting(settings, connection, "user");
                AppendSetting(settings, connection, "password");
            }
            // The remaining attributes follow in a fixed order in both modes, and each
            // AppendSetting call is skipped when its value is empty. For example, no URL,
            // ConnectDirectly false, ApplicationName "Sync" and Timeout "0" give:
            // UseLocalConnection="true" ApplicationName="Sync" Timeout="99999" .
            AppendSetting(settings, connection, ApplicationNameKey);
            AppendSetting(settings, connection, CompanyFileKey);
            AppendSetting(settings, connection, UseRdsKey);
            // Timeout is written on every call: "0" becomes "99999", and any other value is copied
            // as it is.
            AppendSettingWithDefault(settings,
                          connection,
                          "Timeout",
                          "0",
                          "99999"
                         );
            AppendSetting(settings, connection, DelayAfterCloseKey);
            AppendSetting(settings, connection, "FirewallServer");
            AppendSetting(settings, connection, "FirewallPassword");
            AppendSetting(settings, connection, "FirewallUser");
            AppendSetting(settings, connection, "FirewallPort");
            // Named firewall types become numeric codes. They are compared after upper-casing, so
            // "socks5" also maps to 3, and an unrecognized name adds no FirewallType attribute.
            if (!StringHelper2.IsEmpty(connection.GetValue("FirewallType"))) {
                string firewallType = connection.GetValue("FirewallType").ToUpper();
                if (firewallType.Equals("TUNNEL")) {
                    settings.Append("FirewallType=\"1\" ");
                }
                else {
                    if (firewallType.Equals("SOCKS4")) {
                        settings.Append("FirewallType=\"2\" ");
                    }
                    else {
                        if (firewallType.Equals("SOCKS5")) {
                            settings.Append("FirewallType=\"3\" ");
                        }
                    }
                }
            }
            // Proxy authorization names map to 0 through 4 in the order BASIC, DIGEST,
            // PROPRIETARY, NONE, NTLM, compared in upper case; any other name adds nothing.
            if (!StringHelper2.IsEmpty(connection.GetValue("ProxyAuthScheme"))) {
                string authScheme = connection.GetValue(
                                     "ProxyAuthScheme"
                                 ).ToUpper();
                if (authScheme.Equals("BASIC")) {
                    settings.Append("ProxyAuthorization=\"0\" ");
                }
                else {
                    if (authScheme.Equals("DIGEST")) {
                        settings.Append("ProxyAuthorization=\"1\" ");
                    }
                    else {
                        if (authScheme.Equals("PROPRIETARY")) {
                            settings.Append("ProxyAuthorization=\"2\" ");
                        }
                        else {
                            if (authScheme.Equals("NONE")) {
                                settings.Append("ProxyAuthorization=\"3\" ");
                            }
                            else {
                                if (authScheme.Equals("NTLM")) {
                                    settings.Append("ProxyAuthorization=\"4\" ");
                                }
                            }
                        }
                    }
                }
            }
            // Proxy SSL modes map to 0 through 3 in the order AUTO, ALWAYS, NEVER, TUNNEL; any
            // other value adds nothing.
            if (!StringHelper2.IsEmpty(connection.GetValue("ProxySSLType"))) {
                string sslType = connection.GetValue("ProxySSLType").ToUpper();
                if (sslType.Equals("AUTO")) {
                    settings.Append("ProxySSL=\"0\" ");
                }
                else {
                    if (sslType.Equals("ALWAYS")) {
                        settings.Append("ProxySSL=\"1\" ");
                    }
                    else {
                        if (sslType.Equals("NEVER")) {
                            settings.Append("ProxySSL=\"2\" ");
                        }
                        else {
                            if (sslType.Equals("TUNNEL")) {
                                settings.Append("ProxySSL=\"3\" ");
                            }
                        }
                    }
                }
            }
            AppendSetting(settings, connection, "ProxyServer");
            AppendSetting(settings, connection, "ProxyPort");
            AppendSetting(settings, connection, "ProxyUser");
            AppendSetting(settings, connection, "ProxyPassword");
            // The attribute list is complete here; everything after this writes separate store
            // entries rather than attributes.
            store.SetText("conn", settings.ToString());
            // Column formatting options go into the same store only after "conn" has been set.
            ColumnFormatter.ApplyFormatting(store, connection);
            if (!StringHelper2.IsEmpty(connection.GetValue("SSLServerCert"))) {
                store.SetText(
                    "SSLServerCert",
                    connection.GetValue("SSLServerCert")
                );
            }
            // pagesize is written on every call and defaults to "500", so every request carries a
            // page size.
            string pageSize = "500";
            if (!StringHelper2.IsEmpty(connection.GetValue("PageSize"))) {
                pageSize = connection.GetValue("PageSize");
            }
            store.SetText(
                "pagesize",
                pageSize
            );
            // Line-item inclusion is taken from the connection only when the request has no value
            // of its own and no id that targets a single record. The value is lower-cased before
            // it is stored.
            if (!StringHelper2.IsEmpty(connection.GetValue(IncludeLineItemsKey))) {
                if (StringHelper2.IsEmpty(store.GetText(IncludeLineItemsKey))
                          && StringHelper2.IsEmpty(store.GetText("id"))) {
                    store.SetText(
                        "includelineitems",
                        connection.GetValue(
                            IncludeLineItemsKey
                        ).ToLower()
                    );
                }
            }
            // The linked-transaction option follows the same rule as line items: it is skipped
            // when the request already sets it or carries an id.
            if (!StringHelper2.IsEmpty(connection.GetValue(IncludeLinkedTxnsKey))) {
                if (StringHelper2.IsEmpty(store.GetText(IncludeLinkedTxnsKey))
                          && StringHelper2.IsEmpty(store.GetText("id"))) {
                    store.SetText(
                        "includelinkedtxns",
                        connection.GetValue(
                            IncludeLinkedTxnsKey
                        ).ToLower()
                    );
                }
            }
            if (!StringHelper2.IsEmpty(connection.GetValue(WriteToFileKey))) {
                store.SetText(
                    "writetofile",
                    connection.GetValue(
                        WriteToFileKey
                    )
                );
            }
            if (!StringHelper2.IsEmpty(connection.GetValue(DelayAfterOpenKey))) {
                store.SetText(
                    "delayafteropen",
                    connection.GetValue(
                        DelayAfterOpenKey
                    )
                );
            }
            if (!StringHelper2.IsEmpty(connection.GetValue(UseDefaultAddressKey))) {
                store.SetText(
                    "UseDefaultAddress",
                    connection.GetValue(
                        "UseDefaultAddress"
                    )
                );
            }
            if (!StringHelper2.IsEmpty(connection.GetValue(SimplifyAggregatesKey))) {
                store.SetText(
                    "SimplifyAggregates",
                    connection.GetValue(
                        SimplifyAggregatesKey
                    )
                );
            }
            // An explicit culture is passed on as rcculture. Without one, nothing is stored and
            // the connection's locale is set to the current thread culture instead.
            if (!StringHelper2.IsEmpty(connection.GetValue("culture"))) {
                store.SetText(
                    "rcculture",
                    connection.GetValue("culture")
                );
            }
            else {
                connection.GetLocale().SetCulture(
                    System.Globalization.CultureInfo.CurrentCulture
                );
            }
            // The stored location comes from GetLocation; the raw Location value is only tested
            // for emptiness.
            if (!StringHelper2.IsEmpty(connection.GetValue("Location"))) {
                store.SetText("location", connection.GetLocation());
            }
            if (!StringHelper2.IsEmpty(connection.GetValue(PreserveAggregateWhitespaceKey))) {
                store.SetText(
                    "PreserveAggregateWhitespace",
                    connection.GetValue(
                        PreserveAggregateWhitespaceKey
                    )
                );
            }
            // The _userconnection option is forwarded under the name connectionId.
            if (!StringHelper2.IsEmpty(connection.GetValue("_userconnection"))) {
                store.SetText(
                    "connectionId",
                    connection.GetValue("_userconnection")
                );
            }
            if (!StringHelper2.IsEmpty(connection.GetValue(""))) {
                store.SetText(
                    "__httptestfile",
                    connection.GetValue(
                        ""
                    )
                );
            }
        }
        /// <summary>
        /// Appends name="value" followed by a space, using the option name itself as the attribute
        /// name. Empty values add nothing.
        /// </summary>
        public static void AppendSetting(
            QbXmlBuffer settings,
            ConnectionInfo connection,
            string name) {
            if (!StringHelper2.IsEmpty(connection.GetValue(name))) {
                settings.Append(name + "=\"" +
                         (connection.GetValue(name)) + "\" ");
            }
        }
        /// <summary>
        /// Unlike AppendSetting, this always appends an attribute: a value equal to matchValue is
        /// swapped for replacement, and any other value is copied unchanged.
        /// </summary>
        public static void AppendSettingWithDefault(QbXmlBuffer settings,
                ConnectionInfo connection,
                string name,
                string matchValue,
                string replacement) {
            bool matches = (StringHelper2.AreEqual(
                             connection.GetValue(name),
                             matchValue
                         ));
            if (matches) {
                settings.Append(name + "=\"" + replacement + "\" ");
            }
            else {
                settings.Append(name + "=\"" +
                         (connection.GetValue(name)) +
                         "\" ");
            }
        }
        public ConnectionSettings() {
        }
        /// <summary>
        /// Option names read from the connection; CustomFieldModeKey, QbXmlVersionKey and
        /// PreserveAggregateWhitespaceKey are also read by QbRequestBase2.
        /// </summary>
        public static string ApplicationNameKey = "ApplicationName";
        public static string CompanyFileKey = "CompanyFile";
        public static string ConnectDirectlyKey = "ConnectDirectly";
        public static string CustomFieldModeKey = "CustomFieldMode";
        public static string DelayAfterCloseKey = "DelayAfterClose";
        public static string DelayAfterOpenKey = "DelayAfterOpen";
        public static string IncludeLineItemsKey = "IncludeLineItems";
        public static string IncludeLinkedTxnsKey = "IncludeLinkedTxns";
        public static string PreserveAggregateWhitespaceKey =
            "PreserveAggregateWhitespace";
        public static string QbXmlVersionKey = "QBXMLVersion";
        public static string SimplifyAggregatesKey =
            "SimplifyAggregates";
        public static string UseDefaultAddressKey = "UseDefaultAddress";
        public static string UseRdsKey = "UseRDS";
        public static string WriteToFileKey = "WriteToFile";
        /// <summary>
        /// Custom-field output mode used when CustomFieldMode is empty; any mode other than JSON
        /// produces XML.
        /// </summary>
        public static string XmlFormat = "XML";
    }
}
