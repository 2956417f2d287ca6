/*
 * Turns a 2011-style RetrieveEntity reply into column records as a streaming XML handler.
 * startElement switches collection on at an AttributeMetadata or PrimaryIdAttribute element and,
 * while it is on, pushes each cleaned element name onto the slash-separated path in xmlqname.
 * endElement copies the buffered element text into per-attribute fields by name or by full path,
 * then pops the path. When an AttributeMetadata element closes, the fields are combined into a
 * filterable flag, precision, value range, length and descriptive text, the record is added, and
 * the fields are reset for the next attribute.
 */
using System;

namespace welleFen
{
	internal sealed class CEntityMetadataHandler : RsContentHandler
	{
		private String Description = "";
		private String FilterColumn = "";
		private String DisplayName = "";
		private String LogicalName = "";
		private String SchemaName = "";
		private String AttributeType = "";
		private String IsValidForCreate = "";
		private String IsValidForRead = "";
		private String IsValidForUpdate = "";
		private String IsFilterable = "";
		
		/// <summary>
		/// sb collects the value list stored on the record: lookup targets one per line, or option
		/// lines. sbTargets collects the same names comma-separated for the readable sentences
		/// built at the end of each attribute.
		/// </summary>
		private CTCStringBuilder sb = new CTCStringBuilder();
		private CTCStringBuilder sbTargets = new CTCStringBuilder();
		/// <summary>
		/// Length starts at 0 and both precisions at -1; these are the values a record gets when
		/// the reply carries none.
		/// </summary>
		private int Length = 0;
		private int DecimalPrecision = -1;
		private int Precision = -1;
		private String PrecisionSource = "";
		private String EntityLogicalName = "";
		private String MaxValue = "";
		private String MinValue = "";
		private String IsPrimaryId = "";
		private String MaxLengthFor2013 = "";
		private String AttributeOf = "";
		
		/// <summary>
		/// Called after each AttributeMetadata closes so that one attribute's values do not carry
		/// into the next; IsPrimaryId is cleared as well.
		/// </summary>
		private void resetValues()
		{
			Description = "";
			FilterColumn = "";
			DisplayName = "";
			LogicalName = "";
			SchemaName = "";
			AttributeType = "";
			IsValidForCreate = "";
			IsValidForRead = "";
			IsValidForUpdate = "";
			IsFilterable = "";
			sb = new CTCStringBuilder();
			sbTargets = new CTCStringBuilder();
			Length = 0;
			DecimalPrecision = -1;
			Precision = -1;
			PrecisionSource = "";
			EntityLogicalName = "";
			MaxValue = "";
			MinValue = "";
			IsPrimaryId = "";
			MaxLengthFor2013 = "";
			AttributeOf = "";
		}
		
		public override void startElement(String namespaceURI, String sName, String qName, bool elementAttributes)
		{
			// Names are compared only after clean. The same cleaned name is what endElement later
			// subtracts from the path, so the lengths pushed and popped stay equal.
			sName = clean(sName);
			
			bool isItemNode =	sName.Equals("AttributeMetadata") ||
									sName.Equals("PrimaryIdAttribute");
			
			// Elements outside these two containers are ignored, and nothing is added to the path,
			// until one of them opens.
			if (isItemNode)
			{
				isItemActive = true;
			}
			
			if (isItemActive)
			{
				// Example: opening AttributeMetadata, DisplayName, UserLocalizedLabel and Label in
				// turn gives the path /AttributeMetadata/DisplayName/UserLocalizedLabel/Label,
				// which endElement matches to pick up the display name.
				xmlqname.append("/").append(sName);
			}
		}
		
		public override void endElement(String namespaceURI, String sName, String qName, bool elementAttributes)
		{
			if (isItemActive)
			{
				try
				{
					try
					{
						sName = clean(sName);
						
						// Closing PrimaryIdAttribute ends collection and stores the key name. Only
						// a record already in attributes under that name is marked; otherwise
						// nothing is marked.
						if (sName.Equals("PrimaryIdAttribute"))
						{
							isItemActive = false;
							IsPrimaryId = result.ToString();
							
							if (attributes.ContainsKey(IsPrimaryId))
							{
								CRecord rec1 = (CRecord)attributes.Get(IsPrimaryId);
								rec1.isPrimaryKey = "true";
							}
						}
						
						// These fields match on the element name alone, at any depth under the
						// attribute, and a later element of the same name replaces the earlier
						// value.
						if (sName.Equals("EntityLogicalName"))
						{
							EntityLogicalName = result.ToString();
						}
						
						if (sName.Equals("LogicalName"))
						{
							LogicalName = result.ToString();
						}
						
						if (sName.Equals("SchemaName"))
						{
							SchemaName = result.ToString();
						}
						
						if (sName.Equals("AttributeType"))
						{
							AttributeType = result.ToString();
						}
						
						if (sName.Equals("IsValidForCreate"))
						{
							IsValidForCreate = result.ToString();
						}
						
						if (sName.Equals("IsValidForRead"))
						{
							IsValidForRead = result.ToString();
						}
						
						if (sName.Equals("IsValidForUpdate"))
						{
							IsValidForUpdate = result.ToString();
						}
						
						// Labels are matched by full path because Label also occurs under option
						// sets; only the user-localized label directly under Description or
						// DisplayName is taken.
						if (xmlqname.ToString().Equals("/AttributeMetadata/Description/UserLocalizedLabel/Label"))
						{
							Description = result.ToString();
						}
						
						if (xmlqname.ToString().Equals("/AttributeMetadata/DisplayName/UserLocalizedLabel/Label"))
						{
							DisplayName = result.ToString();
						}
						
						// Precision and MaxLength go through CStrings.parseInt, while MaxValue and
						// MinValue stay as text for getFilteringPrecision.
						if (sName.Equals("Precision"))
						{
							Precision = CStrings.parseInt(result.ToString());
						}
						
						if (sName.Equals("PrecisionSource"))
						{
							PrecisionSource = result.ToString();
						}
						
						if (sName.Equals("MaxValue"))
						{
							MaxValue = result.ToString();
						}
						
						if (sName.Equals("MinValue"))
						{
							MinValue = result.ToString();
						}
						
						if (sName.Equals("MaxLength"))
						{
							Length = CStrings.parseInt(result.ToString());
						}
						
						if (sName.Equals("AttributeOf"))
						{
							AttributeOf = result.ToString();
						}
						
						// Each lookup target name goes to sbTargets comma-separated and to sb one
						// per line. PartyList attributes are skipped, which depends on
						// AttributeType having been read before the Targets element.
						if (xmlqname.ToString().Equals("/AttributeMetadata/Targets/string")) 
						{
							if(!AttributeType.Equals("PartyList"))
							{
								if(sbTargets.length() > 0)
								{
									sbTargets.append(", ");
								}
								
								sbTargets.append(result.ToString());
								sb.append(result.ToString()).append("\n");
							}
						}
						
						// For option-set types, each option's text is written in arrival order:
						// the label and a tab, the value, a tab and the State if one appears, then
						// a newline when OptionMetadata closes. Example: label Active, value 0,
						// state 1 gives "Active\t0\t1\n". As with targets, AttributeType must
						// already be known.
						if (AttributeType.Equals("Picklist") || AttributeType.Equals("Status") || AttributeType.Equals("State"))
						{
							if (xmlqname.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Label/UserLocalizedLabel/Label"))
							{
								if(sbTargets.length() > 0)
								{
									sbTargets.append(", ");
								}
								
								sbTargets.append(result.ToString());
								sb.append(result.ToString()).append("\t");
							}
							
							if (xmlqname.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Value"))
							{
								sb.append(result.ToString());
							}
							
							if (xmlqname.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/State"))
							{
								sb.append("\t");
								sb.append(result.ToString());
							}
							
							if (xmlqname.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata"))
							{
								sb.append("\n");
							}
						}
						
						// Closing AttributeMetadata finishes one attribute and turns collection
						// off until the next AttributeMetadata or PrimaryIdAttribute opens.
						if (sName.Equals("AttributeMetadata"))
						{
							isItemActive = false;
							
							// SchemaName is replaced by LogicalName whenever CUtils.stringsEqual
							// reports them different, so the record carries the logical name in
							// both places.
							if (!CUtils.stringsEqual(LogicalName, SchemaName))
							{
								SchemaName = LogicalName;
							}
							
							// An attribute is flagged filterable only when both validity values
							// are exactly "false". Example: create "false" with update "true"
							// gives "false", and a missing value also gives "false".
							IsFilterable = IsValidForCreate.Equals("false") && IsValidForUpdate.Equals("false") ? "true" : "false";
							
							if(AttributeType.Equals("Money") || AttributeType.Equals("Decimal") || AttributeType.Equals("Double"))
							{
								// Precision for Money, Decimal and Double is adjusted first, from
								// the stored pricing precision and PrecisionSource, so
								// getFilteringPrecision below receives the adjusted value.
								Precision = getDecimalPrecision(Precision, CConstants.pricingDecimalPrecision, PrecisionSource);
							}
							
							
							if (AttributeType.Equals("BigInt") || AttributeType.Equals("Double") || AttributeType.Equals("Money") || AttributeType.Equals("Decimal") || AttributeType.Equals("Integer"))
							{
								// Missing bounds get type defaults before the filtering precision
								// is computed: the 64-bit signed range for BigInt, 0 to 1000000000
								// for Double, Money and Decimal, and the 32-bit signed range for
								// Integer. A bound that the reply does give is kept as it is.
								if(AttributeType.Equals("BigInt"))
								{
									if(CStrings.isNullOrEmpty(MaxValue))
									{
										MaxValue = "9223372036854775807";
									}
									if(CStrings.isNullOrEmpty(MinValue))
									{
										MinValue = "-9223372036854775808";
									}
								}
								else if(AttributeType.Equals("Double") || AttributeType.Equals("Money") || AttributeType.Equals("Decimal"))
								{
									if(CStrings.isNullOrEmpty(MaxValue))
									{
										MaxValue = "1000000000";
									}
									if(CStrings.isNullOrEmpty(MinValue))
									{
										MinValue = "0";
									}
								}
								else if(AttributeType.Equals("Integer"))
								{
									if(CStrings.isNullOrEmpty(MaxValue))
									{
										MaxValue = "2147483647";
									}
									
									if(CStrings.isNullOrEmpty(MinValue))
									{
										MinValue = "-2147483648";
									}
								}
								
								DecimalPrecision = getFilteringPrecision(MaxValue, MinValue, Precision);
							}
							
							if (AttributeType.Equals("Memo") || AttributeType.Equals("String"))
							{
								if(!CStrings.isNullOrEmpty(MaxLengthFor2013))
								{
									Length = CStrings.parseInt(MaxLengthFor2013);
								}
							}
							
							// Identifier, Status and State columns get fixed lengths from
							// CConstants, replacing any MaxLength read from the reply.
							if (AttributeType.Equals("Uniqueidentifier") || AttributeType.Equals("PrimaryKey"))
							{
								Length = CConstants.C_GUID_LENGTH;
							}
							else if(AttributeType.Equals("Status"))
							{
								Length = CConstants.C_STATUS_LENGTH;
							}
							else if(AttributeType.Equals("State"))
							{
								Length = CConstants.C_STATE_LENGTH;
							}
							
							// Example: a Lookup named parentaccountid with target account gets the
							// FilterColumn text "The parentaccountid_LogicalName column should
							// have one of the following values (account)." Option-set types
							// instead extend Description with the same sentence about the column
							// itself.
							if (AttributeType.Equals("Owner") || AttributeType.Equals("Lookup") || AttributeType.Equals("Customer"))
							{
								FilterColumn = "The " + (SchemaName+"_LogicalName") + " column should have one of the following values (" + sbTargets.ToString() + ").";
							}
							else if(AttributeType.Equals("Picklist") || AttributeType.Equals("Status") || AttributeType.Equals("State"))
							{
								Description = Description + " " + "The " + SchemaName + " column should have one of the following values (" + sbTargets.ToString() + ").";
							}
							
							// Only attributes whose read validity is "true" become columns. Those
							// with no AttributeOf go through addColumn with the filter text and
							// IsPrimaryId. The rest are stored directly in rows under their
							// logical name, with "false" as the third argument and no
							// FilterColumn.
							if (IsValidForRead.Equals("true"))
							{
								if(CStrings.isNullOrEmpty(AttributeOf))
								{
									addColumn(EntityLogicalName, IsFilterable, LogicalName, SchemaName, AttributeType,
										Description, DisplayName, DecimalPrecision, Precision, Length, sb.ToString(),
										FilterColumn, IsPrimaryId);
								}
								else
								{
									CRecord record = new CRecord(EntityLogicalName, IsFilterable, "false", LogicalName,
									SchemaName, AttributeType, Description, DisplayName, DecimalPrecision, Precision, Length, sb.ToString());
									
									record.attributeOf = AttributeOf;
									
									rows.add(LogicalName, record);
								}
							}
							
							resetValues();
						}
						
						// Pops the closing element from the path. Example: with
						// /AttributeMetadata/DisplayName and sName DisplayName, 30 - (11 + 1) = 18
						// leaves /AttributeMetadata.
						int grp = xmlqname.length() - (sName.Length + 1);
						xmlqname.setLength(grp);
					} catch (Exception e)
					{
						// An error inside one element is recorded as text in exception rather than
						// thrown, so the remaining elements are still processed.
						exception.append(CStrings.exceptionToString(e));
					}
				} finally
				{
					// result is replaced after every element that closes while collection is on,
					// so each element's text starts from an empty buffer.
					result = new CTCStringBuilder();
				}
			}
		}
	}
}
