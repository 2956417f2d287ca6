/*
 * Reads attribute metadata from a stream of element events and turns each attribute into a column
 * description. U runs on every opening tag: an AttributeMetadata or PrimaryIdAttribute element
 * switches ccn on, and while it is on, each normalized name is appended to the path in
 * ((HSV)this).N. v runs on every closing tag: it copies the text buffered in ((HSV)this).t into
 * the matching field, pops the name from the path and clears the buffer. When an AttributeMetadata
 * element closes, the fields are turned into derived values, emitted through G or stored as an
 * HSQ, and then reset.
 */
using System;
using System.Linq;

namespace dratenix {
	internal sealed class HND : HST {

		public override void U(string a, string b, string d, bool e) {
			
			b = n(b);
			// Only these two elements start capture; tags outside them are not tracked, and v
			// ignores them.
			if (b.Equals("AttributeMetadata") || b.Equals("PrimaryIdAttribute")) {
				ccn = true;
			}
			if (ccn) {
				((HSV) this).N.td("/").td(b);
			}
		}


		/// <summary>
		/// Restores the values the field initializers give, so nothing from one attribute carries
		/// into the next.
		/// </summary>
		private void ResetAttribute() {
			primaryIdAttribute = "";
			description = "";
			lookupNote = "";
			displayName = "";
			logicalName = "";
			schemaName = "";
			attributeType = "";
			this.validForCreate = "";
			validForRead = "";
			validForUpdate = "";
			readOnly = "";
			optionValues = new HQQ();
			allowedValues = new HQQ();
			length = 0;
			precision = -1;
			scale = -1;
			precisionSource = "";
			entityName = "";
			maxValue = "";
			minValue = "";
			maxLength = "";
			this.attributeOf = "";
		}

		private string primaryIdAttribute = "";
		private string description = "";
		private string lookupNote = "";
		private string displayName = "";
		private string logicalName = "";
		private string schemaName = "";
		private string attributeType = "";
		private string validForCreate = "";
		private string validForRead = "";
		private string validForUpdate = "";
		private string readOnly = "";
		private HQQ optionValues = new HQQ();
		private HQQ allowedValues = new HQQ();
		private int length = 0;
		private int precision = -1;
		private int scale = -1;
		private string precisionSource = "";
		private string entityName = "";
		private string maxValue = "";
		private string minValue = "";
		private string maxLength = "";
		private string attributeOf = "";

		public override void v(string a, string c, string d, bool r) {
			
			// Fields are matched by bare element name, or by full path where a name such as Label
			// occurs under several parents.
			if (ccn) {
				try {
					c = n(c);
					if (c.Equals("PrimaryIdAttribute")) {
						// Ends capture; if a column with this name is already stored in N, it is
						// flagged as the primary key by setting its G to "true".
						ccn = false;
						primaryIdAttribute = ((HSV) this).t.ToString();
						if (N.ContainsKey(primaryIdAttribute)) {
							HSQ old = (HSQ) N.g(primaryIdAttribute);
							old.G = "true";
						}
					}
					if (c.Equals("EntityLogicalName")) {
						entityName = ((HSV) this).t.ToString();
					}
					if (c.Equals("LogicalName")) {
						logicalName = ((HSV) this).t.ToString();
					}
					if (c.Equals("SchemaName")) {
						schemaName = ((HSV) this).t.ToString();
					}
					if (c.Equals("AttributeType")) {
						attributeType = ((HSV) this).t.ToString();
					}
					if (c.Equals("IsValidForCreate")) {
						this.validForCreate = ((HSV) this).t.ToString();
					}
					if (c.Equals("IsValidForRead")) {
						validForRead = ((HSV) this).t.ToString();
					}
					if (c.Equals("IsValidForUpdate")) {
						validForUpdate = ((HSV) this).t.ToString();
					}
					if (((HSV) this).N.ToString().Equals("/AttributeMetadata/Description/UserLocalizedLabel/Label")) {
						description = ((HSV) this).t.ToString();
					}
					if (((HSV) this).N.ToString().Equals("/AttributeMetadata/DisplayName/UserLocalizedLabel/Label")) {
						displayName = ((HSV) this).t.ToString();
					}
					// The Precision text is parsed into scale; precision is derived later from the
					// value range.
					if (c.Equals("Precision")) {
						scale = HWT.Sb(((HSV) this).t.ToString());
					}
					if (c.Equals("PrecisionSource")) {
						precisionSource = ((HSV) this).t.ToString();
					}
					if (c.Equals("MaxValue")) {
						maxValue = ((HSV) this).t.ToString();
					}
					if (c.Equals("MinValue")) {
						minValue = ((HSV) this).t.ToString();
					}
					if (c.Equals("MaxLength")) {
						length = HWT.Sb(((HSV) this).t.ToString());
					}
					if (c.Equals("AttributeOf")) {
						this.attributeOf = ((HSV) this).t.ToString();
					}
					if (((HSV) this).N.ToString().Equals("/AttributeMetadata/Targets/string") && !attributeType.Equals("PartyList")) {
						if (allowedValues.R() > 0) {
							allowedValues.td(", ");
						}
						allowedValues.td(((HSV) this).t.ToString());
						optionValues.td(((HSV) this).t.ToString());
						optionValues.td("\n");
					}
					// This needs AttributeType to have closed earlier in this attribute, since
					// attributeType is empty until then. When the label closes before the value,
					// each option becomes label, tab, value, an optional tab and state, then the
					// newline written when OptionMetadata closes.
					if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State")) {
						if (((HSV) this).N.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Label/UserLocalizedLabel/Label")) {
							if (allowedValues.R() > 0) {
								allowedValues.td(", ");
							}
							allowedValues.td(((HSV) this).t.ToString());
							optionValues.td(((HSV) this).t.ToString());
							optionValues.td("\t");
						}
						if (((HSV) this).N.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Value")) {
							optionValues.td(((HSV) this).t.ToString());
						}
						if (((HSV) this).N.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/State")) {
							optionValues.td("\t");
							optionValues.td(((HSV) this).t.ToString());
						}
						if (((HSV) this).N.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata")) {
							optionValues.td("\n");
						}
					}
					if (c.Equals("AttributeMetadata")) {
						ccn = false;
						HSQ rcol;
						
						
						if (!HQo.H(logicalName, schemaName)) {
							schemaName = logicalName;
						}
						// Read-only only when both validity texts are exactly "false"; create
						// false with update true gives "false".
						readOnly = (validForCreate.Equals("false") && validForUpdate.Equals("false")) ? "true" : "false";
						if (attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Double")) {
							// HKC.cby is the pricing precision that the describe-entity operations
							// store before sending their request.
							scale = this.x(scale, HKC.cby, precisionSource);
						}
						// Missing bounds get type defaults before o derives precision from range
						// and scale; an Integer with neither bound uses the full 32-bit signed
						// range.
						if (attributeType.Equals("BigInt") || attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Integer")) {
							if (attributeType.Equals("BigInt")) {
								if (HWT.SK(maxValue)) {
									maxValue = "9223372036854775807";
								}
								if (HWT.SK(minValue)) {
									minValue = "-9223372036854775808";
								}
							
							} else if (attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal")) {
								if (HWT.SK(maxValue)) {
									maxValue = "1000000000";
								}
								if (HWT.SK(minValue)) {
									minValue = "0";
								}
							} else if (attributeType.Equals("Integer")) {
								if (HWT.SK(maxValue)) {
									maxValue = "2147483647";
								}
								if (HWT.SK(minValue)) {
									minValue = "-2147483648";
								}
							}
							precision = this.o(maxValue, minValue, scale);
						}
						if (attributeType.Equals("Memo") || attributeType.Equals("String")) {
							if (!HWT.SK(maxLength)) {
								length = HWT.Sb(maxLength);
							}
						}
						// These fixed lengths override any MaxLength value read earlier.
						if (attributeType.Equals("Uniqueidentifier") || attributeType.Equals("PrimaryKey")) {
							length = HKC.d;
						} else if (attributeType.Equals("Status")) {
							length = HKC.cca;
						} else if (attributeType.Equals("State")) {
							length = HKC.C;
						}
						
						// With schema name OwnerId and targets systemuser and team, the note
						// reads: The OwnerId_LogicalName column should have one of the following
						// values (systemuser, team).
						if (attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer")) {
							lookupNote = string.Format(
					                            "The {0} column should have one of the following values ({1}).",
					                            schemaName + "_LogicalName",
					                            allowedValues.ToString());
						} else if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State")) {
							description = description + " " + string.Format(
					                "The {0} column should have one of the following values ({1}).",
					                schemaName,
					                allowedValues.ToString());
						}
						// Only IsValidForRead text of exactly "true" is emitted; columns with
						// AttributeOf set are stored under their logical name as an HSQ whose Q
						// holds that value, and the rest go through G with the primary id.
						if (validForRead.Equals("true")) {
							if (HWT.SK(this.attributeOf)) {
								this.G(entityName, readOnly, logicalName, schemaName, attributeType, description, displayName, precision, scale, length, optionValues.ToString(), lookupNote, primaryIdAttribute);
							} else {
								rcol = new HSQ(entityName, readOnly, "false", logicalName, schemaName,
								               					attributeType, description, displayName, precision, scale, length, optionValues.ToString());
								rcol.Q = this.attributeOf;
						        base.t.k(logicalName, rcol);
						    }

							
						}
						ResetAttribute();
					}
			        // Pops the slash and name; closing LogicalName in
			        // /AttributeMetadata/LogicalName gives 30 - 12 = 18, leaving
			        // /AttributeMetadata.
			        int end = ((HSV) this).N.R() - (c.Length + 1);
    		    	((HSV) this).N.R(end);
            	} catch (Exception e) {
				    // An error is recorded in f rather than stopping the parse, and finally still
				    // replaces the text buffer.
				    this.f.td(HWT.PC(e));
				} finally {
					((HSV) this).t = new HQQ();
				}
			}
		}
    }
}
