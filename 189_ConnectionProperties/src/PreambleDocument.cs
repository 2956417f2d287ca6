/*
 * Builds and reads the Preamble segment of an RNIF message, which holds an authority code, a
 * version identifier, a timestamp and an integer usage code. BuildHeaderXml writes the element
 * layout for GetVersion() 1 or 0. ValidateHeader uses the same two layouts, passing each field
 * with its path to WriteFieldValue and turning the GlobalUsageCode text into 0 or 1.
 */
namespace ConnectionProperties
{
    internal sealed class PreambleDocument : RnifSegmentBase
    {
        public PreambleDocument(object context) : base(context, "Preamble")
        {
            this.InitializeDefaults();
        }
        protected internal void InitializeDefaults()
        {
            // Each setter's EdiException is swallowed so setup continues, and YYW() runs in the
            // finally block whether or not an exception was thrown.
            try
            {
                this.SetAuthorityCode("");
                this.SetVersionIdentifier("");
                this.SetUsageCode(0);
                this.SetTimestamp("");
            }
            catch (EdiException)
            {
            }
            finally
            {
                this.YYW();
            }
        }
        protected internal override string BuildHeaderXml()
        {
            TextBuilder builder = new TextBuilder();
            // The XML declaration, with the DOCTYPE for version 1 or 0, is written only when
            // writeDeclaration is set. A GetVersion() of anything other than 0 or 1 produces an
            // empty Preamble element.
            if (this.writeDeclaration)
            {
                builder.G("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                if (this.GetVersion() == 1)
                {
                    builder.G("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
                }
                else
                {
                    if (this.GetVersion() == 0)
                    {
                        builder.G("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
                    }
                }
            }
            this.WriteOpenTag(builder, "Preamble", 0, true);
            // Version 1 nests the authority code and version identifier inside standardName and
            // standardVersion. Version 0 writes DateTimeStamp, the authority code, GlobalUsageCode
            // and VersionIdentifier in that order.
            if (this.GetVersion() == 1)
            {
                this.WriteWrappedElement(builder, "standardName", "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
                this.WriteWrappedElement(builder, "standardVersion", "VersionIdentifier", this.versionIdentifier, 1);
            }
            else
            {
                if (this.GetVersion() == 0)
                {
                    this.WriteNestedElement(builder, "DateTimeStamp", this.timestamp, 1);
                    this.WriteNestedElement(builder, "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
                    // Usage code 0 writes Test and 1 writes Production; any other value leaves out
                    // GlobalUsageCode entirely.
                    switch (this.usageCode)
                    {
                    case 0:
                        this.WriteTextElement(builder, "GlobalUsageCode", "Test", 1);
                        break;
                    case 1:
                        this.WriteTextElement(builder, "GlobalUsageCode", "Production", 1);
                        break;
                    }
                    this.WriteNestedElement(builder, "VersionIdentifier", this.versionIdentifier, 1);
                }
            }
            this.WriteCloseTag(builder, "Preamble", 0);
            return builder.w();
        }
        protected internal override void ValidateHeader()
        {
            // Version 1 has no usage code path, so usageCode keeps its earlier value, and other
            // versions do nothing here. For version 0, the GlobalUsageCode text gathered into a
            // fresh builder is checked with GG against "test" and then "production", giving 0 or
            // 1. Any other text throws EdiException 3008.
            if (this.GetVersion() == 1)
            {
                this.WriteFieldValue(this.authorityCode, "/Preamble/standardName/GlobalAdministeringAuthorityCode", true);
                this.WriteFieldValue(this.versionIdentifier, "/Preamble/standardVersion/VersionIdentifier", true);
            }
            else
            {
                if (this.GetVersion() == 0)
                {
                    this.WriteFieldValue(this.versionIdentifier, "/Preamble/VersionIdentifier", true);
                    this.WriteFieldValue(this.timestamp, "/Preamble/DateTimeStamp", true);
                    this.WriteFieldValue(this.authorityCode, "/Preamble/GlobalAdministeringAuthorityCode", true);
                    TextBuilder usage = new TextBuilder();
                    this.WriteFieldValue(usage, "/Preamble/GlobalUsageCode", true);
                    if (usage.GG("test"))
                    {
                        this.usageCode = 0;
                    }
                    else
                    {
                        if (usage.GG("production"))
                        {
                            this.usageCode = 1;
                        }
                        else
                        {
                            throw new EdiException(3008, "Unknown value for GlobalUsageCode.");
                        }
                    }
                }
            }
        }
        public bool GetWriteDeclaration()
        {
            bool result = this.writeDeclaration;
            return result;
        }
        public void SetWriteDeclaration(bool value)
        {
            this.writeDeclaration = value;
        }
        public void SetAuthorityCode(string value)
        {
            this.WriteText(this.authorityCode, value);
        }
        public void SetVersionIdentifier(string value)
        {
            this.WriteText(this.versionIdentifier, value);
        }
        public void SetUsageCode(int value)
        {
            // Sets base.isWritten itself, because the int is stored directly and not through
            // WriteText like the text fields.
            this.usageCode = value;
            base.isWritten = true;
        }
        public void SetTimestamp(string value)
        {
            this.WriteText(this.timestamp, value);
        }
        private TextBuilder authorityCode = new TextBuilder();
        private TextBuilder versionIdentifier = new TextBuilder();
        private int usageCode = 0;
        private TextBuilder timestamp = new TextBuilder();
        private bool writeDeclaration = true;
    }
}
