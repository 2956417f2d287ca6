/*
 * Reads a second attribute metadata layout, built from Attributes, Attribute and PrimaryKey
 * elements, into column descriptions through the same tag callbacks. U switches capture on at
 * Attributes or PrimaryKey, appends each normalized name to the path in ((HSV)this).N, and picks
 * the option element name when Options opens. v fills the per-attribute fields from the buffered
 * text, pairs option labels with values, and on each Attribute close derives read-only, scale,
 * precision, length and notes before emitting the column. Its finally block pops the path and
 * clears the buffer after every captured close, even after an error.
 */
using System;
using System.Linq;

namespace dratenix {
	internal sealed class HNG : HST {
		/// <summary>
		/// Holds an option value, and is empty when none is held; pendingOptionLabel uses null for
		/// none instead.
		/// </summary>
		private string pendingOptionValue = "";
		private string pendingOptionLabel = null;
		private string primaryKey = "";
		private string description = "";
		private string displayName = "";
		private string logicalName = "";
		private string lookupNote = "";
		private string schemaName = "";
		private string attributeType = "";
		private string validForCreate = "";
		private string validForRead = "";
		private string validForUpdate = "";
		private string readOnly = "";
		private string entityName = "";
		private HQQ optionValues = new HQQ();
		private HQQ allowedValues = new HQQ();
		private int precision = -1;
		private int scale = -1;
		private int length = -1;
		private string precisionSource = "";
		private string maxValue = "";
		private string minValue = "";
		private string optionElement = "";
		private string attributeOf = "";

		public override void U(string cob, string a, string d, bool e) {
		
			// Tested before n normalizes the name; only these two elements start capture.
			if (a.Equals("Attributes")) {
				ccn = true;
			}
			if (a.Equals("PrimaryKey")) {
				ccn = true;
			}
			if (ccn) {
				a = n(a);
				((HSV) this).N.td("/").td(a);
				// attributeType must already be known when Options opens; Status and State use
				// their own element names, and anything else uses Option.
				if (a.Equals("Options")) {
					optionElement = "Option";
					if (attributeType.Equals("Status")) {
						optionElement = "StatusOption";
					}
					if (attributeType.Equals("State")) {
						optionElement = "StateOption";
					}
				}
			}
		}

		private void ResetAttribute() {
			description = "";
			displayName = "";
			this.logicalName = "";
			lookupNote = "";
			schemaName = "";
			attributeType = "";
			validForCreate = "";
			validForRead = "";
			validForUpdate = "";
			readOnly = "";
			entityName = "";
			optionValues = new HQQ();
			allowedValues = new HQQ();
			precision = -1;
			scale = -1;
			length = -1;
			precisionSource = "";
			maxValue = "";
			minValue = "";
			optionElement = "";
			attributeOf = "";
		}

		public override void v(string a, string cob, string d, bool r) {
			
			if (ccn) {
				try {
					// PrimaryKey and Attributes both end capture. The key is flagged on its stored
					// column only when Attributes closes, so PrimaryKey must have closed before
					// then; an empty key flags nothing.
					if (cob.Equals("PrimaryKey")) {
						primaryKey = ((HSV) this).t.ToString();
						ccn = false;
					}
					if (cob.Equals("Attributes")) {
						if (!HWT.SK(primaryKey)) {
							if (base.N.ContainsKey(primaryKey)) {
								HSQ hsq = (HSQ) base.N.g(primaryKey);
								hsq.G = "true";
							}
						}
						ccn = false;
					}
					if (cob.Equals("EntityLogicalName")) {
						entityName = ((HSV) this).t.ToString();
					}
					if (cob.Equals("LogicalName")) {
						this.logicalName = ((HSV) this).t.ToString();
					}
					if (cob.Equals("SchemaName")) {
						schemaName = ((HSV) this).t.ToString();
					}
					if (cob.Equals("ValidForCreate")) {
						validForCreate = ((HSV) this).t.ToString();
					}
					if (cob.Equals("ValidForRead")) {
						validForRead = ((HSV) this).t.ToString();
					}
					if (cob.Equals("ValidForUpdate")) {
						validForUpdate = ((HSV) this).t.ToString();
					}
					if (cob.Equals("Precision")) {
						scale = HWT.Sb(((HSV) this).t.ToString());
					}
					if (cob.Equals("PrecisionSource")) {
						precisionSource = ((HSV) this).t.ToString();
					}
					if (cob.Equals("MaxValue")) {
						maxValue = ((HSV) this).t.ToString();
					}
					if (cob.Equals("MinValue")) {
						minValue = ((HSV) this).t.ToString();
					}
					// Counted only for Memo and String, so a MaxLength that closes before
					// AttributeType is ignored.
					if (cob.Equals("MaxLength") && (this.attributeType.Equals("Memo") || this.attributeType.Equals("String"))) {
						length = HWT.Sb(((HSV) this).t.ToString());
					}
					if (((HSV) this).N.ToString().Equals("/Attributes/Attribute/AttributeType/Value")) {
						attributeType = ((HSV) this).t.ToString();
					}
					if (((HSV) this).N.ToString().Equals("/Attributes/Attribute/Description/UserLocLabel/Label")) {
						description = ((HSV) this).t.ToString();
					}
					if (((HSV) this).N.ToString().Equals("/Attributes/Attribute/DisplayName/UserLocLabel/Label")) {
						displayName = ((HSV) this).t.ToString();
					}
					// Targets are kept only for the three lookup kinds, comma-separated for the
					// note and one per line in optionValues.
					if (cob.Equals("Target")) {
						if (this.attributeType.Equals("Owner") || this.attributeType.Equals("Lookup") || this.attributeType.Equals("Customer")) {
							if (allowedValues.R() > 0) {
								allowedValues.td(", ");
							}
							allowedValues.td(((HSV) this).t.ToString());
							optionValues.td(((HSV) this).t.ToString());
							optionValues.td("\n");
						}
					}
					if (((HSV) this).N.ToString().Equals("/Attributes/Attribute/Options/" + optionElement + "/Label/UserLocLabel/Label")) {
						if (allowedValues.R() > 0) {
							allowedValues.td(", ");
						}
						allowedValues.td(((HSV) this).t.ToString());
						// Whichever of the value and label elements comes first is held back and written
						// when the other arrives, giving label, tab, value.
						if (HWT.SK(this.pendingOptionValue)) {
							pendingOptionLabel = ((HSV) this).t.ToString();
						} else {
							optionValues.td(((HSV) this).t.ToString());
							optionValues.td("\t");
							optionValues.td(this.pendingOptionValue);
							pendingOptionValue = "";
						}
					}
					// Value 1 then label Active: 1 is held, and the label close writes Active,
					// tab, 1; label first gives the same line.
					if (((HSV) this).N.ToString().Equals("/Attributes/Attribute/Options/" + optionElement + "/Value")) {
						if (pendingOptionLabel != null) {
							optionValues.td(pendingOptionLabel);
							optionValues.td("\t");
							optionValues.td(((HSV) this).t.ToString());
							pendingOptionLabel = null;
						} else {
							pendingOptionValue = ((HSV) this).t.ToString();
						}
					}
					if (((HSV) this).N.ToString().Equals("/Attributes/Attribute/Options/" + optionElement)) {
						// A label still held because its option had no value is written with an empty value.
						if (pendingOptionLabel != null) {
							optionValues.td(pendingOptionLabel);
							optionValues.td("\t");
							pendingOptionLabel = null;
						}
						optionValues.td("\n");
					}
					// Only Status options add a tab and their State after the value.
					if (((HSV) this).N.ToString().Equals("/Attributes/Attribute/Options/" + optionElement + "/State")) {
						if (this.attributeType.Equals("Status")) {
							optionValues.td("\t");
							optionValues.td(((HSV) this).t.ToString());
						}
					}
					if (cob.Equals("AttributeOf")) {
						attributeOf = ((HSV) this).t.ToString();
					}
					// Unlike the other attribute parser, missing MaxValue and MinValue get no
					// defaults before o, and Integer skips the scale adjustment with HKC.cby.
					if (cob.Equals("Attribute")) {
						if (!HQo.H(this.logicalName, schemaName)) {
							schemaName = this.logicalName;
						}
						readOnly = (validForCreate.Equals("false") && validForUpdate.Equals("false")) ? "true" : "false";
						if (attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Float") || attributeType.Equals("Integer")) {
							if (!attributeType.Equals("Integer")) {
								scale = this.x(scale, HKC.cby, precisionSource);
							}
							precision = this.o(maxValue, minValue, scale);
						}
						// Fixed lengths from HKC override MaxLength for these types.
						if (attributeType.Equals("UniqueIdentifier") || attributeType.Equals("PrimaryKey")) {
							length = HKC.d;
						} else if (attributeType.Equals("Status")) {
							length = HKC.cca;
						} else if (attributeType.Equals("State")) {
							length = HKC.Q;
						}
						
						// For option-set types, the sentence listing allowedValues is appended to
						// the description; lookups get it in lookupNote, naming the schema name
						// with _LogicalName appended.
						if (attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer")) {
							this.lookupNote = string.Format(
					                            "The {0} column should have one of the following values ({1}).", 
					                            schemaName + "_LogicalName",
					                            allowedValues.ToString());
						} else if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State")) {
							this.description = this.description + " " + string.Format(
					                "The {0} column should have one of the following values ({1}).", 
					                schemaName,
					                allowedValues.ToString());
						}
						if (this.validForRead.Equals("true")) {
							// returnedtypecode on userquery or savedquery is emitted as a String
							// of length HKC.t, whatever its declared type.
							if ((this.entityName.ToLower().Equals("userquery") || this.entityName.Equals("savedquery")) && logicalName.ToLower().Equals("returnedtypecode")) {
								attributeType = "String";
								length = HKC.t;
							}
							// Columns without AttributeOf go through G with the primary key;
							// others are stored under their logical name as an HSQ whose Q holds
							// AttributeOf.
							if (HWT.SK(this.attributeOf)) {
								this.G(entityName, readOnly, logicalName, schemaName, attributeType, description, displayName, precision, scale, length, optionValues.ToString(), lookupNote, primaryKey);
							} else {
								HSQ rcol = new HSQ(entityName, readOnly, "false", this.logicalName, schemaName,
								               					attributeType, description, displayName, precision, scale, length, optionValues.ToString());
								rcol.Q = this.attributeOf;
						        this.t.k(this.logicalName, rcol);
						    }
						}
						ResetAttribute();
					}
				} catch (Exception e) {
				    this.f.td(HWT.PC(e));
					// A failure on the Attribute close discards the half-built attribute so it
					// cannot merge into the next one.
					if (cob.Equals("Attribute")) {
						ResetAttribute();
					}
				} finally {
					// Normalizing here makes the popped length match what U pushed; closing Value
					// under /Attributes/Attribute/AttributeType removes the six characters of
					// /Value.
					cob = n(cob);
			        int end = ((HSV) this).N.R() - (cob.Length + 1);
    		    	((HSV) this).N.R(end);
					((HSV) this).t = new HQQ();
				}
			}
		}
	}
}
