/*
 * Turns an older-service RetrieveEntity reply into column records as a streaming XML handler,
 * shaped like the 2011 handler but with different element names. Collection switches on at an
 * Attributes or PrimaryKey element. While it is on, startElement pushes cleaned names onto the
 * xmlqname path and, on an Options element, picks the option element name from the attribute type.
 * endElement copies element text into per-attribute fields, pairs option labels with values, and
 * on each closing Attribute derives flags, precision and length, adds the record and resets. Its
 * finally block pops the path and clears the text buffer.
 */
using System;

namespace welleFen
{
	internal sealed class CEntityMetadataV4Handler : RsContentHandler
	{
		/// <summary>
		/// sValue and sLabel hold one half of an option pair until the other half arrives; an empty
		/// sValue and a null sLabel mean nothing is pending. resetValues does not touch either of
		/// them.
		/// </summary>
		private String sValue = "";
		private String sLabel = null;
		private String Description = "";
		private String DisplayName = "";
		private String FilterColumn = "";
		private String isPrimaryId = "";
		private String LogicalName = "";
		private String AttributeType = "";
		private String SchemaName = "";
		private String IsValidForCreate = "";
		private String IsValidForRead = "";
		private String IsValidForUpdate = "";
		private String IsFilterable = "";
		private String EntitySet = "";
		
		private CTCStringBuilder sb = new CTCStringBuilder();
		private CTCStringBuilder sbTargets = new CTCStringBuilder();
		private int DecimalPrecision = -1;
		private int Precision = -1;
		/// <summary>
		/// Length starts at -1, so a string or memo column whose MaxLength never arrives keeps -1.
		/// </summary>
		private int Length = -1;
		private String PrecisionSource = "";
		private String MaxValue = "";
		private String MinValue = "";
		/// <summary>
		/// Element name of one option under Options, chosen in startElement; the option paths in
		/// endElement are built from it.
		/// </summary>
		private  String optiontype = "";
		private String AttributeOf = "";
		
		void resetValues()
		{
			Description = "";
			DisplayName = "";
			FilterColumn = "";
			LogicalName = "";
			AttributeType = "";
			SchemaName = "";
			IsValidForCreate = "";
			IsValidForRead = "";
			IsValidForUpdate = "";
			IsFilterable = "";
			EntitySet = "";
			sb = new CTCStringBuilder();
			sbTargets = new CTCStringBuilder();
			DecimalPrecision = -1;
			Precision = -1;
			Length = -1;
			PrecisionSource = "";
			MaxValue = "";
			MinValue = "";
			optiontype = "";
			AttributeOf = "";
		}
		
		public override void startElement(String namespaceURI, String sName, String qName, bool elementAttributes)
		{
			// These two checks use the raw element name, before clean is applied for the path.
			if(sName.Equals("Attributes"))
			{
				isItemActive = true;
			}
			
			if(sName.Equals("PrimaryKey"))
			{
				isItemActive = true;
			}
			
			if (isItemActive)
			{
				sName = clean(sName);
				
				xmlqname.append("/").append(sName);
				
				// Example: for an attribute of type Status, options are matched under
				// /Attributes/Attribute/Options/StatusOption; State uses StateOption and every
				// other type uses Option. This works only when AttributeType was read before
				// Options opened.
				if(sName.Equals("Options"))
				{
					optiontype = "Option";
					
					if (AttributeType.Equals("Status"))
					{
						optiontype = "StatusOption";
					}
					
					if (AttributeType.Equals("State"))
					{
						optiontype = "StateOption";
					}
				}
				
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
						// Closing PrimaryKey stores the key name and stops collection. It has to
						// be seen before the Attributes element closes for the marking below to
						// happen.
						if (sName.Equals("PrimaryKey"))
						{
							isPrimaryId = result.ToString();
							isItemActive = false;
						}
						
						// Closing Attributes marks the record in attributes whose name equals the
						// stored primary key; an empty key or an unknown name marks nothing.
						if (sName.Equals("Attributes"))
						{
							
							if (!CStrings.isNullOrEmpty(isPrimaryId))
							{
								if (attributes.ContainsKey(isPrimaryId))
								{
									CRecord rec1 = (CRecord)attributes.Get(isPrimaryId);
									rec1.isPrimaryKey = "true";
								}
							}
							
							isItemActive = false;
						}
						
						// EntityLogicalName becomes EntitySet, which is passed to each record and
						// checked for the returnedtypecode case.
						if(sName.Equals("EntityLogicalName"))
						{
							EntitySet = result.ToString();
						}
						
						if (sName.Equals("LogicalName"))
						{
							LogicalName = result.ToString();
						}
						
						if (sName.Equals("SchemaName"))
						{
							SchemaName = result.ToString();
						}
						
						// Create, read and update validity come from ValidForCreate, ValidForRead
						// and ValidForUpdate, matched by name at any depth.
						if (sName.Equals("ValidForCreate"))
						{
							IsValidForCreate = result.ToString();
						}
						
						if (sName.Equals("ValidForRead"))
						{
							IsValidForRead = result.ToString();
						}
						
						if (sName.Equals("ValidForUpdate"))
						{
							IsValidForUpdate = result.ToString();
						}
						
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
						// MaxLength is kept only for Memo and String, so the type must already be
						// known. For other types Length stays -1 or is set from a constant when
						// the attribute closes.
						if (sName.Equals("MaxLength"))
						{
							if(AttributeType.Equals("Memo") || AttributeType.Equals("String"))
							{
								Length = CStrings.parseInt(result.ToString());
							}
						}
						
						// AttributeType is read from the Value child of AttributeType, matched by
						// full path so that other Value elements, such as option values, do not
						// overwrite it.
						if (xmlqname.ToString().Equals("/Attributes/Attribute/AttributeType/Value"))
						{
							AttributeType = result.ToString();
						}
						
						if (xmlqname.ToString().Equals("/Attributes/Attribute/Description/UserLocLabel/Label"))
						{
							Description = result.ToString();
						}
						
						if (xmlqname.ToString().Equals("/Attributes/Attribute/DisplayName/UserLocLabel/Label"))
						{
							DisplayName = result.ToString();
						}
						
						// Targets are collected only for Owner, Lookup and Customer:
						// comma-separated in sbTargets and one per line in sb.
						if (sName.Equals("Target"))
						{
							if(AttributeType.Equals("Owner") || AttributeType.Equals("Lookup") || AttributeType.Equals("Customer"))
							{
								if(sbTargets.length() > 0)
								{
									sbTargets.append(", ");
								}
								
								sbTargets.append(result.ToString());
								sb.append(result.ToString()).append("\n");
							}
						}
						
						// Whichever of the option value and label arrives first is held in sValue or
						// sLabel until the other arrives, so each line comes out as "label<TAB>value"
						// whatever order the two elements appear in.
						if (xmlqname.ToString().Equals("/Attributes/Attribute/Options/" + optiontype + "/Label/UserLocLabel/Label"))
						{
							// Every label goes into the comma list straight away, whether or not
							// its value has arrived.
							if(sbTargets.length() > 0)
							{
								sbTargets.append(", ");
							}
							
							sbTargets.append(result.ToString());
							
							// Example: value 2 arrives first and is held in sValue; then label
							// Open arrives here and writes "Open\t2", clearing sValue.
							if (CStrings.isNullOrEmpty(sValue))
							{
								sLabel = result.ToString();
							}
							else
							{
								sb.append(result.ToString()).append("\t");
								sb.append(sValue);
								sValue = "";
							}
						}
						
						if (xmlqname.ToString().Equals("/Attributes/Attribute/Options/" + optiontype + "/Value"))
						{
							// A label is already held, so label, tab and value are written
							// together and sLabel is cleared.
							if (sLabel != null)
							{
								sb.append(sLabel).append("\t");
								sb.append(result.ToString());
								sLabel = null;
							}
							else
							{
								sValue = result.ToString();
							}
						}
						
						if (xmlqname.ToString().Equals("/Attributes/Attribute/Options/" + optiontype))
						{
							// A label still held because its option had no value is written with an empty
							// value, so it is not paired with the next option's value.
							if (sLabel != null)
							{
								sb.append(sLabel).append("\t");
								sLabel = null;
							}
							sb.append("\n");
						}
						
						// For Status attributes, a tab and the State value follow on the same
						// line; for other types the State element is ignored.
						if (xmlqname.ToString().Equals("/Attributes/Attribute/Options/" + optiontype + "/State"))
						{
							if(AttributeType.Equals("Status"))
							{
								sb.append("\t");
								sb.append(result.ToString());
							}
						}
						
						if (sName.Equals("AttributeOf"))
						{
							AttributeOf = result.ToString();
						}
						
						if (sName.Equals("Attribute"))
						{
							// SchemaName is replaced by LogicalName when they differ, and the
							// filterable flag is "true" only when both create and update validity
							// are exactly "false".
							if (!CUtils.stringsEqual(LogicalName, SchemaName))
							{
								SchemaName = LogicalName;
							}
							
							IsFilterable = IsValidForCreate.Equals("false") && IsValidForUpdate.Equals("false") ? "true" : "false";
							
							// Money, Decimal and Float get their precision adjusted from the
							// pricing precision and PrecisionSource, while Integer keeps the
							// precision read from the reply. All four then get the filtering
							// precision from MaxValue and MinValue as read, with no default bounds
							// filled in.
							if (AttributeType.Equals("Money") || AttributeType.Equals("Decimal") || AttributeType.Equals("Float") || AttributeType.Equals("Integer"))
							{
								if(!AttributeType.Equals("Integer"))
								{
									Precision = getDecimalPrecision(Precision, CConstants.pricingDecimalPrecision, PrecisionSource);
								}
								
								DecimalPrecision = getFilteringPrecision(MaxValue, MinValue, Precision);
							}
							
							// Fixed lengths from CConstants for identifiers, Status, and State
							// (the V4 constant), overriding any length read earlier.
							if (AttributeType.Equals("UniqueIdentifier")  || AttributeType.Equals("PrimaryKey"))
							{
								Length = CConstants.C_GUID_LENGTH;
							}
							else if(AttributeType.Equals("Status"))
							{
								Length = CConstants.C_STATUS_LENGTH;
							}
							else if(AttributeType.Equals("State"))
							{
								Length = CConstants.C_STATE_LENGTH_V4;
							}
							
							if (AttributeType.Equals("Owner") || AttributeType.Equals("Lookup") || AttributeType.Equals("Customer"))
							{
								FilterColumn = "The " + (SchemaName+"_LogicalName") + " column should have one of the following values (" + sbTargets.ToString() + ").";
							}
							else if(AttributeType.Equals("Picklist") || AttributeType.Equals("Status") || AttributeType.Equals("State"))
							{
								Description = Description + " " + "The " + SchemaName + " column should have one of the following values (" + sbTargets.ToString() + ").";
							}
							
							if (IsValidForRead.Equals("true"))
							{
								// For the returnedtypecode attribute of userquery (compared
								// lowercased) or savedquery, the column is reported as a String of
								// length C_RETURNEDSTRCODE_LENGTH. This happens after the
								// descriptive text above was built with the original type.
								if ((EntitySet.ToLower().Equals("userquery") || EntitySet.Equals("savedquery"))
								&& (LogicalName.ToLower().Equals("returnedtypecode")))
								{
									AttributeType = "String";
									Length = CConstants.C_RETURNEDSTRCODE_LENGTH;
								}
								
								// Records with no AttributeOf go through addColumn with the filter
								// text and primary key. The others are stored in rows under their
								// logical name, with "false" as the third argument.
								if(CStrings.isNullOrEmpty(AttributeOf))
								{
									addColumn(EntitySet, IsFilterable, LogicalName, SchemaName, AttributeType,
									Description, DisplayName, DecimalPrecision, Precision, Length, sb.ToString(),
									FilterColumn, isPrimaryId);
								}
								else
								{
									CRecord record = new CRecord(EntitySet, IsFilterable, "false", LogicalName, SchemaName,
									AttributeType, Description, DisplayName, DecimalPrecision, Precision, Length, sb.ToString());
									
									record.attributeOf = AttributeOf;
									
									rows.add(LogicalName, record);
								}
							}
							
							resetValues();
						}
					} catch (Exception e)
					{
						// Errors are recorded as text and parsing goes on. If the failure happened
						// while closing an Attribute, its fields are reset so they do not mix into
						// the next attribute.
						exception.append(CStrings.exceptionToString(e));
						if (sName.Equals("Attribute"))
						{
							resetValues();
						}
					}
				} finally
				{
					// Runs for every element closed while collecting, even after an error: the
					// name is cleaned to match what startElement pushed, its segment is popped,
					// and the text buffer is cleared. Example: path /Attributes/Attribute and name
					// Attribute give 21 - 10 = 11, leaving /Attributes.
					sName = clean(sName);
					
					int grp = xmlqname.length() - (sName.Length + 1);
					xmlqname.setLength(grp);
					result = new CTCStringBuilder();
				}
			}
		}
	}
}
