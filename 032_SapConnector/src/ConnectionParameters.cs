/*
 * Holds the settings of one RFC logon, mostly as one RfcTraceBuilder per text setting plus a few
 * int and bool values, and writes them out as one connection string of space-separated KEY=value
 * pairs. Getters read each builder through w() and setters pass the new value to p().
 * BuildConnectionString reads every value back through those getters, so it emits whatever was
 * last set. Text settings are written only when non-empty. Whether a message host is set chooses
 * between the system-number key and the message-server keys. SNC keys appear only after SNC has
 * been enabled.
 */
using System.Runtime.CompilerServices;

namespace SapConnector
{
    internal sealed class ConnectionParameters : IRecordSource
    {
        internal RfcTraceBuilder clientPart = new RfcTraceBuilder();
        internal RfcTraceBuilder destinationPart = new RfcTraceBuilder();
        internal RfcTraceBuilder gatewayHostPart = new RfcTraceBuilder();
        internal RfcTraceBuilder gatewayServicePart = new RfcTraceBuilder();
        internal RfcTraceBuilder appServerHostPart = new RfcTraceBuilder();
        internal RfcTraceBuilder passwordPart = new RfcTraceBuilder();
        /// <summary>
        /// Written as SYSNR only when no message host is set. 0 is an ordinary value here, not a
        /// marker, so a fresh instance emits SYSNR=0.
        /// </summary>
        internal int systemNumberValue = 0;
        internal RfcTraceBuilder userPart = new RfcTraceBuilder();
        internal RfcTraceBuilder languagePart = new RfcTraceBuilder();
        internal RfcTraceBuilder messageServerPart = new RfcTraceBuilder();
        internal RfcTraceBuilder messageHostPart = new RfcTraceBuilder();
        internal RfcTraceBuilder groupPart = new RfcTraceBuilder();
        internal RfcTraceBuilder systemNamePart = new RfcTraceBuilder();
        internal RfcTraceBuilder sncMyNamePart = new RfcTraceBuilder();
        internal RfcTraceBuilder sncPartnerNamePart = new RfcTraceBuilder();
        internal RfcTraceBuilder sncLibraryPart = new RfcTraceBuilder();
        /// <summary>
        /// Stored and returned by GetConnectionType, but BuildConnectionString writes the fixed
        /// prefix TYPE=3 and does not read this field.
        /// </summary>
        internal int connectionTypeValue = 0;
        /// <summary>
        /// Gates every SNC_ key in BuildConnectionString. It starts false, so a fresh instance
        /// emits no SNC settings.
        /// </summary>
        private bool sncEnabled = false;
        /// <summary>
        /// -1 marks that no quality of protection was chosen. BuildConnectionString leaves SNC_QOP
        /// out while the field holds -1 and writes any other value, including 0.
        /// </summary>
        private int sncQop = -1;

        /// <summary>
        /// AppendValue uses this to skip empty settings. A null argument throws
        /// NullReferenceException instead of counting as empty.
        /// </summary>
        public int LengthOf(string text)
        {
            int size = text.Length;
            return size;
        }
        public ConnectionParameters()
        {
            this.systemNumberValue = 0;
            // Language is the only text setting given a value at construction, so a fresh instance
            // still emits LANG=EN.
            this.languagePart.p("EN");
            this.connectionTypeValue = 0;
            this.sncEnabled = false;
            this.sncQop = -1;
        }

        public string GetClient()
        {
            string value = this.clientPart.w();
            return value;
        }

        public string GetDestination()
        {
            string value = this.destinationPart.w();
            return value;
        }

        public string GetGatewayHost()
        {
            string value = this.gatewayHostPart.w();
            return value;
        }

        public string GetGatewayService()
        {
            string value = this.gatewayServicePart.w();
            return value;
        }

        public string GetAppServerHost()
        {
            string value = this.appServerHostPart.w();
            return value;
        }

        public string GetPassword()
        {
            string value = this.passwordPart.w();
            return value;
        }

        public int GetSystemNumber()
        {
            int value = this.systemNumberValue;
            return value;
        }

        public string GetUser()
        {
            string value = this.userPart.w();
            return value;
        }

        public string GetLanguage()
        {
            string value = this.languagePart.w();
            return value;
        }

        public string GetMessageServer()
        {
            string value = this.messageServerPart.w();
            return value;
        }

        public int GetConnectionType()
        {
            int value = this.connectionTypeValue;
            return value;
        }

        public string GetMessageHost()
        {
            string value = this.messageHostPart.w();
            return value;
        }

        public string GetGroup()
        {
            string value = this.groupPart.w();
            return value;
        }

        public string GetSystemName()
        {
            string value = this.systemNamePart.w();
            return value;
        }

        public string GetSncMyName()
        {
            string value = this.sncMyNamePart.w();
            return value;
        }

        public string GetSncPartnerName()
        {
            string value = this.sncPartnerNamePart.w();
            return value;
        }

        public string GetSncLibrary()
        {
            string value = this.sncLibraryPart.w();
            return value;
        }

        public bool IsSncEnabled()
        {
            bool value = this.sncEnabled;
            return value;
        }

        public int GetSncQop()
        {
            int value = this.sncQop;
            return value;
        }

        /// <summary>
        /// Each string setter returns whatever the builder's p() returns. The int and bool setters
        /// return 0 after storing the value.
        /// </summary>
        public int SetClient(string value)
        {
            int result = this.clientPart.p(value);
            return result;
        }

        public int SetDestination(string value)
        {
            int result = this.destinationPart.p(value);
            return result;
        }

        public int SetGatewayHost(string value)
        {
            int result = this.gatewayHostPart.p(value);
            return result;
        }

        public int SetGatewayService(string value)
        {
            int result = this.gatewayServicePart.p(value);
            return result;
        }

        public int SetAppServerHost(string value)
        {
            int result = this.appServerHostPart.p(value);
            return result;
        }

        public int SetPassword(string value)
        {
            int result = this.passwordPart.p(value);
            return result;
        }

        /// <summary>
        /// There is no range check: any int is stored and later written verbatim as SYSNR.
        /// </summary>
        public int SetSystemNumber(int value)
        {
            this.systemNumberValue = value;
            int result = 0;
            return result;
        }

        public int SetUser(string value)
        {
            int result = this.userPart.p(value);
            return result;
        }

        public int SetLanguage(string value)
        {
            int result = this.languagePart.p(value);
            return result;
        }

        public int SetMessageServer(string value)
        {
            int result = this.messageServerPart.p(value);
            return result;
        }

        public int SetMessageHost(string value)
        {
            int result = this.messageHostPart.p(value);
            return result;
        }

        public int SetGroup(string value)
        {
            int result = this.groupPart.p(value);
            return result;
        }

        public int SetSystemName(string value)
        {
            int result = this.systemNamePart.p(value);
            return result;
        }

        public int SetSncEnabled(bool value)
        {
            this.sncEnabled = value;
            int result = 0;
            return result;
        }

        public int SetSncQop(int value)
        {
            this.sncQop = value;
            int result = 0;
            return result;
        }

        public int SetSncMyName(string value)
        {
            int result = this.sncMyNamePart.p(value);
            return result;
        }

        public int SetSncPartnerName(string value)
        {
            int result = this.sncPartnerNamePart.p(value);
            return result;
        }

        public int SetSncLibrary(string value)
        {
            int result = this.sncLibraryPart.p(value);
            return result;
        }

        public int SetConnectionType(int value)
        {
            bool invalid = value < 0 && value > 4;
            int result;
            if (invalid)
            {
                throw new RfcException2(817, "Invalid connection type value.");
            }
            this.connectionTypeValue = value;
            result = 0;
            return result;
        }

        /// <summary>
        /// Calls B() on most text builders, sets the system number back to 0 and gives the language
        /// builder "EN" again, so LANG is still emitted after a reset. Connection type, message
        /// server and all SNC settings are not touched here.
        /// </summary>
        public int ResetParameters()
        {
            this.clientPart.B();
            this.destinationPart.B();
            this.gatewayHostPart.B();
            this.gatewayServicePart.B();
            this.appServerHostPart.B();
            this.passwordPart.B();
            this.systemNumberValue = 0;
            this.userPart.B();
            this.messageHostPart.B();
            this.groupPart.B();
            this.systemNamePart.B();
            this.languagePart.p("EN");
            int result = 0;
            return result;
        }

        /// <summary>
        /// Unlike AppendValue there is no emptiness test, so the key is always written, even for 0
        /// or a negative number.
        /// </summary>
        private int AppendNumber(RfcTraceBuilder builder, string key, int value)
        {
            int status = 0;
            builder.f(' ');
            builder.e(key);
            builder.f('=');
            builder.w(value);
            int result = status;
            return result;
        }

        private int AppendValue(RfcTraceBuilder builder, string key, string value)
        {
            int result = this.AppendValue(builder, key, value, false);
            return result;
        }

        /// <summary>
        /// An empty value makes no builder calls and returns 0, so an unset setting leaves no key
        /// behind. Otherwise the builder receives, in this order: a space, the key, '=', an
        /// optional double quote, the value and the matching closing quote.
        /// </summary>
        private int AppendValue(RfcTraceBuilder builder, string key, string value, bool quoted)
        {
            int status = 0;
            bool empty = this.LengthOf(value) == 0;
            int result;
            if (empty)
            {
                result = 0;
            }
            else
            {
                builder.f(' ');
                builder.e(key);
                builder.f('=');
                // The variable empty is reused from here on to hold the quoting choice; it no
                // longer means the value is empty.
                empty = quoted;
                if (empty)
                {
                    builder.f('"');
                }
                builder.e(value);
                empty = quoted;
                if (empty)
                {
                    builder.f('"');
                }
                result = status;
            }
            return result;
        }

        /// <summary>
        /// Calls B() on the caller's builder, then passes it the fixed TYPE=3 prefix. Keys follow
        /// in a fixed order: CLIENT, USER, PASSWD, LANG, DEST, GWHOST, GWSERV, ASHOST, then either
        /// SYSNR or MSHOST/R3NAME/GROUP, then the SNC keys. The results of the Append calls are
        /// ignored and the method returns 0.
        /// </summary>
        public int BuildConnectionString(RfcTraceBuilder builder)
        {
            int status = 0;
            builder.B();
            builder.p("TYPE=3 ");
            this.AppendValue(builder, "CLIENT", this.GetClient());
            this.AppendValue(builder, "USER", this.GetUser());
            this.AppendValue(builder, "PASSWD", this.GetPassword());
            this.AppendValue(builder, "LANG", this.GetLanguage());
            this.AppendValue(builder, "DEST", this.GetDestination());
            this.AppendValue(builder, "GWHOST", this.GetGatewayHost());
            this.AppendValue(builder, "GWSERV", this.GetGatewayService());
            this.AppendValue(builder, "ASHOST", this.GetAppServerHost());
            // The message host chooses the branch. When it is empty, SYSNR is written from
            // GetSystemNumber. When it is non-empty, MSHOST, R3NAME and a quoted GROUP are written
            // and SYSNR is left out. For example, an empty message host and system number 0 give
            // SYSNR=0 and none of the three message-server keys.
            bool flag = this.LengthOf(this.GetMessageHost()) == 0;
            if (flag)
            {
                this.AppendNumber(builder, "SYSNR", this.GetSystemNumber());
            }
            else
            {
                this.AppendValue(builder, "MSHOST", this.GetMessageHost());
                this.AppendValue(builder, "R3NAME", this.GetSystemName());
                this.AppendValue(builder, "GROUP", this.GetGroup(), true);
            }
            flag = this.IsSncEnabled();
            if (flag)
            {
                // When SNC is on, SNC_MODE is written as 1. The SNC names and a quoted SNC_LIB
                // follow, each only if non-empty.
                this.AppendNumber(builder, "SNC_MODE", 1);
                flag = (this.GetSncQop() != -1);
                if (flag)
                {
                    this.AppendNumber(builder, "SNC_QOP", this.GetSncQop());
                }
                this.AppendValue(builder, "SNC_MYNAME", this.GetSncMyName());
                this.AppendValue(builder, "SNC_PARTNERNAME", this.GetSncPartnerName());
                this.AppendValue(builder, "SNC_LIB", this.GetSncLibrary(), true);
            }
            int result = status;
            return result;
        }
    }
}
