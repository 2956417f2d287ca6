/*
 * Supplies a connection factory that creates new, empty settings, options and credentials objects
 * and hands out three object lists held in fields. BuildConnectionString handles two named
 * properties itself, GoogleProjectId and OAuthAuthorization, as get or set requests, and passes
 * every other property to the base class. The six Write methods forward logging, counters, events
 * and records to a listener field, and drop them when no listener is assigned.
 */
namespace DataProviderSettings
{
    internal sealed class CloudConnectionFactory : ConnectionFactoryBase<ConnectionSettings, ConnectionOptions, ConnectionCredentials>
    {
        /// <summary>
        /// Each call builds a new instance, so callers never share settings, options or credentials
        /// objects through this factory.
        /// </summary>
        protected internal override ConnectionSettings CreateSettings()
        {
            ConnectionSettings settings = new ConnectionSettings();
            return settings;
        }

        protected internal override ConnectionOptions CreateOptions()
        {
            ConnectionOptions options = new ConnectionOptions();
            return options;
        }

        protected internal override ConnectionCredentials CreateCredentials()
        {
            ConnectionCredentials credentials = new ConnectionCredentials();
            return credentials;
        }

        /// <summary>
        /// Returns the list held in the field, not a copy, so changes made by the caller show up in
        /// later calls.
        /// </summary>
        protected internal override ObjectList GetPrimaryResource()
        {
            ObjectList primaryResource = this.primaryResource;
            return primaryResource;
        }

        protected internal override ObjectList GetSecondaryResource()
        {
            ObjectList secondaryResource = this.secondaryResource;
            return secondaryResource;
        }

        protected internal override ObjectList GetDefaultResource()
        {
            ObjectList defaultResource = this.defaultResource;
            return defaultResource;
        }

        /// <summary>
        /// Dispatches on the property name carried by the options. A get returns the current value,
        /// and a set stores options.GetValue() and returns an empty string.
        /// </summary>
        protected internal override string BuildConnectionString(ServerOptions options)
        {
            string text;
            // The two property checks run in order, and only a name matching neither one reaches
            // the base implementation.
            if (options.IsProperty("GoogleProjectId"))
            {
                if (options.IsGet())
                {
                    text = this.GetGoogleProjectId();
                }
                else
                {
                    this.SetGoogleProjectId(options.GetValue());
                    // A set request has no value to report, so the empty string is what callers
                    // receive.
                    text = "";
                }
            }
            else
            {
                if (options.IsProperty("OAuthAuthorization"))
                {
                    if (options.IsGet())
                    {
                        text = this.GetOAuthAuthorization();
                    }
                    else
                    {
                        this.SetOAuthAuthorization(options.GetValue());
                        text = "";
                    }
                }
                else
                {
                    // Every property not handled above is resolved by the base class, including
                    // its own get and set handling.
                    text = base.BuildConnectionString(options);
                }
            }
            return text;
        }

        /// <summary>
        /// The listener is optional. When it is null the entry is discarded with no error, and the
        /// other Write methods follow the same rule.
        /// </summary>
        public override void WriteLogEntry(string s, string s2, string s3, string s4)
        {
            if (this.listener != null)
            {
                this.listener.WriteLogEntry(s, s2, s3, s4);
            }
        }

        public override void WriteCounter(int n, int n2, bool[] flags)
        {
            if (this.listener != null)
            {
                this.listener.WriteCounter(n, n2, flags);
            }
        }

        public override void WriteMessage(string s, string s2)
        {
            if (this.listener != null)
            {
                this.listener.WriteMessage(s, s2);
            }
        }

        public override void WriteEvent(string s, string s2, string s3, long n, string s4, string s5, string s6, string s7, string s8, bool flag, bool flag2)
        {
            if (this.listener != null)
            {
                this.listener.WriteEvent(s, s2, s3, n, s4, s5, s6, s7, s8, flag, flag2);
            }
        }

        public override void WriteRecord(int n, string s, string s2, long n2, string s3, string s4, string s5)
        {
            if (this.listener != null)
            {
                this.listener.WriteRecord(n, s, s2, n2, s3, s4, s5);
            }
        }

        public override void WriteWarning(string s, string s2)
        {
            if (this.listener != null)
            {
                this.listener.WriteWarning(s, s2);
            }
        }
    }
}
