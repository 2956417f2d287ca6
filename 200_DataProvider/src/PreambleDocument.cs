namespace DataProvider {
	/// <summary>
	/// Represents the Preamble element of an RNIF message.
	/// </summary>
	internal sealed class PreambleDocument : RnifDocumentBase {
		private TextBuilder authorityCode = new TextBuilder();
		private TextBuilder versionIdentifier = new TextBuilder();
		private int usageCode = 0;
		private TextBuilder timeStamp = new TextBuilder();
		private bool writeDeclaration = true;

		/// <summary>
		/// Creates a new instance loaded with default values.
		/// </summary>
		public PreambleDocument(object owner) : base(owner, "Preamble") {
			InitializeFields();
		}

		/// <summary>
		/// Loads the structure with default values.
		/// </summary>
		protected internal void InitializeFields() {
			try {
				// Defaults are written through the setters. ArchiveException is swallowed, and
				// ResetState runs in finally, so construction leaves a cleared document either
				// way.
				SetAuthorityCode("");
				SetVersionIdentifier("");
				this.SetUsageCode(0);
				SetTimeStamp("");
			} catch (ArchiveException) {
			} finally {
				base.ResetState();
			}
		} //InitializeFields

		/// <summary>
		/// Gets the XML from all the child elements.
		/// </summary>
		/// <returns>The XML of the Preamble element.</returns>
		protected internal override string BuildDocument() {
			TextBuilder builder = new TextBuilder();
			if (writeDeclaration) {
				builder.q("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				// The DOCTYPE depends on the layout value. Any value other than 0 or 1 writes the
				// declaration with no DOCTYPE.
				if (GetDisableEntityEvent() == 1) {
					builder.q("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
				} else if (GetDisableEntityEvent() == 0) {
					builder.q("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
				}
			}
			WriteStartElement(builder, "Preamble", 0, true);
			// Value 1 nests the two fields under standardName and standardVersion, and value 0
			// writes the flat layout. Any other value writes an empty Preamble element.
			if (GetDisableEntityEvent() == 1) {
				this.WriteNestedElement(builder, "standardName", "GlobalAdministeringAuthorityCode", authorityCode, 1);
				this.WriteNestedElement(builder, "standardVersion", "VersionIdentifier", versionIdentifier, 1);
			} else if (GetDisableEntityEvent() == 0) {
				WriteChildElement(builder, "DateTimeStamp", timeStamp, 1);
				WriteChildElement(builder, "GlobalAdministeringAuthorityCode", authorityCode, 1);
				// A usage code other than 0 or 1 leaves out the GlobalUsageCode element.
				switch (usageCode) {
					case 0:
						WriteElement(builder, "GlobalUsageCode", "Test", 1);
						break;
					case 1:
						WriteElement(builder, "GlobalUsageCode", "Production", 1);
						break;
				}

				WriteChildElement(builder, "VersionIdentifier", versionIdentifier, 1);
			}
			WriteEndElement(builder, "Preamble", 0);
			string result = builder.E();
			return result;
		} //BuildDocument

		/// <summary>
		/// Loads the child elements from the XML document.
		/// </summary>
		protected internal override void ValidateContent() {
			if (GetDisableEntityEvent() == 1) {
				this.WriteField(authorityCode, "/Preamble/standardName/GlobalAdministeringAuthorityCode", true);
				this.WriteField(versionIdentifier, "/Preamble/standardVersion/VersionIdentifier", true);
			} else if (GetDisableEntityEvent() == 0) {
				// The read paths mirror the layouts written by BuildDocument for the same value.
				this.WriteField(versionIdentifier, "/Preamble/VersionIdentifier", true);
				this.WriteField(timeStamp, "/Preamble/DateTimeStamp", true);
				this.WriteField(authorityCode, "/Preamble/GlobalAdministeringAuthorityCode", true);
				TextBuilder usage = new TextBuilder();
				this.WriteField(usage, "/Preamble/GlobalUsageCode", true);
				// Only "test" and "production" are accepted. Anything else throws 3008, which
				// matches the two codes BuildDocument can write.
				if (usage.NK("test")) {
					usageCode = 0;
				} else if (usage.NK("production")) {
					usageCode = 1;
				} else {
					throw new ArchiveException(3008, "Unknown value for GlobalUsageCode.");
				}
			}
		} //ValidateContent

		/// <summary>
		/// Whether to add the XML declaration and DOCTYPE.
		/// </summary>
		public bool GetIgnoreBadAttributePrefixes() {
			bool value = writeDeclaration;
			return value;
		} //GetIgnoreBadAttributePrefixes

		/// <summary>
		/// Whether to add the XML declaration and DOCTYPE.
		/// </summary>
		public void SetWriteDeclaration(bool value) {
			writeDeclaration = value;
		} //SetWriteDeclaration

		/// <summary>
		/// The GlobalAdministeringAuthorityCode.
		/// </summary>
		public void SetAuthorityCode(string value) {
			this.WriteText(authorityCode, value);
		} //SetAuthorityCode

		/// <summary>
		/// The VersionIdentifier.
		/// </summary>
		public void SetVersionIdentifier(string value) {
			this.WriteText(versionIdentifier, value);
		} //SetVersionIdentifier

		/// <summary>
		/// The GlobalUsageCode.
		/// </summary>
		public void SetUsageCode(int value) {
			usageCode = value;
			// The code is stored directly rather than through WriteText, so the content flag is
			// set here by hand.
			base.hasContent = true;
		} //SetUsageCode

		/// <summary>
		/// The DateTimeStamp.
		/// </summary>
		public void SetTimeStamp(string value) {
			this.WriteText(timeStamp, value);
		} //SetTimeStamp
	} //PreambleDocument
}
