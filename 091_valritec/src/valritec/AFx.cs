/*
 * Parses an entity metadata response shaped as an Attributes list of Attribute elements into
 * column definitions. It mirrors AFW but uses different element names and a separate PrimaryKey
 * element. h pushes element names onto the path L while D is set, and it chooses which option
 * element name to match from the current attributeType. A reads the text collected in v into
 * per-attribute fields. When an Attribute closes, it derives read-only state, precision and sizes,
 * then passes the column to C, or stores it in F when AttributeOf is set. In a finally block A
 * always pops L and clears v, so the path stays balanced even when handling throws.
 */
using System;

namespace valritec
{
internal sealed class AFx : AFy
{
    /// <summary>
    /// Clears the per-attribute state between Attribute elements. optionValue, optionLabel and
    /// primaryKey are not cleared and carry across attributes.
    /// </summary>
    private void ResetAttribute()
    {
        description = "";
        displayName = "";
        logicalName = "";
        lookupDescription = "";
        schemaName = "";
        attributeType = "";
        validForCreate = "";
        validForRead = "";
        validForUpdate = "";
        readOnly = "";
        entityLogicalName = "";
        optionValues = new AUm();
        optionLabels = new AUm();
        numericPrecision = -1;
        decimalPrecision = -1;
        columnSize = -1;
        precisionSource = "";
        maxValue = "";
        minValue = "";
        optionElement = "";
        attributeOf = "";
    }


    /// <summary>
    /// The raw name is checked for Attributes or PrimaryKey before j normalises it, so D only
    /// switches on for those exact names.
    /// </summary>
    public override void h(string nsUri, string lName, string qName, bool attrs)
    {
        if (lName.Equals("Attributes"))
        {
            D = true;
        }
        if (lName.Equals("PrimaryKey"))
        {
            D = true;
        }
        if (D)
        {
            lName = j(lName);
            L.gE("/").gE(lName);
            // The option element name depends on attributeType at the moment Options opens, so
            // AttributeType must close before Options for Status and State options to match.
            // Otherwise "Option" is used.
            if (lName.Equals("Options"))
            {
                optionElement = "Option";
                if (attributeType.Equals("Status"))
                {
                    optionElement = "StatusOption";
                }
                if (attributeType.Equals("State"))
                {
                    optionElement = "StateOption";
                }
            }
        }
    }


    /// <summary>
    /// Compares the raw local name in the try block, while the finally block pops the j-normalised
    /// name from L.
    /// </summary>
    public override void A(string nsUri, string lName, string qName, bool attrs)
    {
        if (D)
        {
            try
            {
                // Closing PrimaryKey stores the key and stops capture until the next Attributes or
                // PrimaryKey element opens.
                if (lName.Equals("PrimaryKey"))
                {
                    primaryKey = v.ToString();
                    D = false;
                }
                // Closing Attributes flags the column already in c under primaryKey as primary.
                // This depends on PrimaryKey having closed first, and nothing is flagged while
                // primaryKey is empty according to Any.Rx.
                if (lName.Equals("Attributes"))
                {
                    if (!Any.Rx(primaryKey))
                    {
                        if (c.ContainsKey(primaryKey))
                        {
                            AFm primaryColumn = (AFm)c.t(primaryKey);
                            primaryColumn.G = "true";
                        }
                    }
                    D = false;
                }
                if (lName.Equals("EntityLogicalName"))
                {
                    entityLogicalName = v.ToString();
                }
                if (lName.Equals("LogicalName"))
                {
                    logicalName = v.ToString();
                }
                if (lName.Equals("SchemaName"))
                {
                    schemaName = v.ToString();
                }
                if (lName.Equals("ValidForCreate"))
                {
                    validForCreate = v.ToString();
                }
                if (lName.Equals("ValidForRead"))
                {
                    validForRead = v.ToString();
                }
                if (lName.Equals("ValidForUpdate"))
                {
                    validForUpdate = v.ToString();
                }
                if (lName.Equals("Precision"))
                {
                    decimalPrecision = Any.RE(v.ToString());
                }
                if (lName.Equals("PrecisionSource"))
                {
                    precisionSource = v.ToString();
                }
                if (lName.Equals("MaxValue"))
                {
                    maxValue = v.ToString();
                }
                if (lName.Equals("MinValue"))
                {
                    minValue = v.ToString();
                }
                // MaxLength counts only once attributeType already reads Memo or String, so
                // AttributeType must close before MaxLength.
                if (lName.Equals("MaxLength") && (attributeType.Equals("Memo") || attributeType.Equals("String")))
                {
                    columnSize = Any.RE(v.ToString());
                }
                // The type is read by full path because "Value" also closes under options.
                if (L.ToString().Equals("/Attributes/Attribute/AttributeType/Value"))
                {
                    attributeType = v.ToString();
                }
                if (L.ToString().Equals("/Attributes/Attribute/Description/UserLocLabel/Label"))
                {
                    description = v.ToString();
                }
                if (L.ToString().Equals("/Attributes/Attribute/DisplayName/UserLocLabel/Label"))
                {
                    displayName = v.ToString();
                }
                // Lookup targets add to both the comma-separated labels and the newline-separated
                // values. For example, targets account and contact give "account\ncontact\n".
                if (lName.Equals("Target"))
                {
                    if (attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer"))
                    {
                        if (optionLabels.I() > 0)
                        {
                            optionLabels.gE(", ");
                        }
                        optionLabels.gE(v.ToString());
                        optionValues.gE(v.ToString());
                        optionValues.gE("\n");
                    }
                }
                // Every option label goes into optionLabels, whatever its order relative to its
                // value.
                if (L.ToString().Equals("/Attributes/Attribute/Options/" + optionElement + "/Label/UserLocLabel/Label"))
                {
                    if (optionLabels.I() > 0)
                    {
                        optionLabels.gE(", ");
                    }
                    optionLabels.gE(v.ToString());
                    // Whichever of the value and label elements comes first is held (in optionValue
                    // or optionLabel) and written when the other closes, as label, tab, value.
                    if (Any.Rx(optionValue))
                    {
                        optionLabel = v.ToString();
                    }
                    else
                    {
                        optionValues.gE(v.ToString());
                        optionValues.gE("\t");
                        optionValues.gE(optionValue);
                        optionValue = "";
                    }
                }
                // If the label came first, the value completes the line. For example, label Open
                // then value 1 writes "Open\t1". Otherwise the value is held until the label
                // closes.
                if (L.ToString().Equals("/Attributes/Attribute/Options/" + optionElement + "/Value"))
                {
                    if (optionLabel != null)
                    {
                        optionValues.gE(optionLabel);
                        optionValues.gE("\t");
                        optionValues.gE(v.ToString());
                        optionLabel = null;
                    }
                    else
                    {
                        optionValue = v.ToString();
                    }
                }
                // Closing the option element ends its line, so each option produces one
                // newline-terminated entry.
                if (L.ToString().Equals("/Attributes/Attribute/Options/" + optionElement))
                {
                    // A label still held because its option had no value is written with an empty
                    // value.
                    if (optionLabel != null)
                    {
                        optionValues.gE(optionLabel);
                        optionValues.gE("\t");
                        optionLabel = null;
                    }
                    optionValues.gE("\n");
                }
                // Only Status options append their State after a tab, for example "Open\t1\t0".
                if (L.ToString().Equals("/Attributes/Attribute/Options/" + optionElement + "/State"))
                {
                    if (attributeType.Equals("Status"))
                    {
                        optionValues.gE("\t");
                        optionValues.gE(v.ToString());
                    }
                }
                if (lName.Equals("AttributeOf"))
                {
                    attributeOf = v.ToString();
                }
                // Closing Attribute turns the collected strings into a column and then resets the
                // fields.
                if (lName.Equals("Attribute"))
                {
                    if (!AUB.m(logicalName, schemaName))
                    {
                        schemaName = logicalName;
                    }
                    readOnly = validForCreate.Equals("false") && validForUpdate.Equals("false") ? "true" : "false";
                    // Integer columns get numericPrecision from x but keep their own Precision,
                    // because U is skipped for them. No default bounds are filled in here, so x
                    // receives whatever MaxValue and MinValue were read.
                    if (attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Float") || attributeType.Equals("Integer"))
                    {
                        if (!attributeType.Equals("Integer"))
                        {
                            decimalPrecision = U(decimalPrecision, AeV.L, precisionSource);
                        }
                        numericPrecision = x(maxValue, minValue, decimalPrecision);
                    }
                    // Fixed sizes from AeV replace any MaxLength value for identifier, status and
                    // state columns.
                    if (attributeType.Equals("UniqueIdentifier") || attributeType.Equals("PrimaryKey"))
                    {
                        columnSize = AeV.P;
                    }
                    else
                    {
                        if (attributeType.Equals("Status"))
                        {
                            columnSize = AeV.s;
                        }
                        else
                        {
                            if (attributeType.Equals("State"))
                            {
                                columnSize = AeV.cgk;
                            }
                        }
                    }
                    // Lookup-style columns describe their targets under the name schemaName plus
                    // "_LogicalName". Option-set columns append their option list to the
                    // description.
                    if (attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer"))
                    {
                        lookupDescription = string.Format("The {0} column should have one of the following values ({1}).", schemaName + "_LogicalName", optionLabels.ToString());
                    }
                    else
                    {
                        if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State"))
                        {
                            description = description + " " + string.Format("The {0} column should have one of the following values ({1}).", schemaName, optionLabels.ToString());
                        }
                    }
                    if (validForRead.Equals("true"))
                    {
                        // In these query entities the returnedtypecode column is exposed as a
                        // string of fixed size.
                        if ((entityLogicalName.ToLower().Equals("userquery") || entityLogicalName.Equals("savedquery")) && logicalName.ToLower().Equals("returnedtypecode"))
                        {
                            attributeType = "String";
                            columnSize = AeV.cgj;
                        }
                        // Only readable attributes reach here. Those with AttributeOf go into F
                        // keyed by logical name, with P set, instead of going to C.
                        if (Any.Rx(attributeOf))
                        {
                            C(entityLogicalName, readOnly, logicalName, schemaName, attributeType, description, displayName, numericPrecision, decimalPrecision, columnSize, optionValues.ToString(), lookupDescription, primaryKey);
                        }
                        else
                        {
                            AFm metadata = new AFm(entityLogicalName, readOnly, "false", logicalName, schemaName, attributeType, description, displayName, numericPrecision, decimalPrecision, columnSize, optionValues.ToString());
                            metadata.P = attributeOf;
                            F.G(logicalName, metadata);
                        }
                    }
                    ResetAttribute();
                }
            }
            catch (System.Exception ex)
            {
                G.gE(Any.Qa(ex));
                // A failure while closing an Attribute still clears its fields, so the partial
                // attribute does not merge into the next one.
                if (lName.Equals("Attribute"))
                {
                    ResetAttribute();
                }
            }
            finally
            {
                lName = j(lName);
                // Removes the closed name and its slash from the end of L. For example,
                // "/Attributes/Attribute/LogicalName" becomes "/Attributes/Attribute".
                int prefixIndex = L.I() - (lName.Length + 1);
                L.G(prefixIndex);
                v = new AUm();
            }
        }
    }


    /// <summary>
    /// Holds an option value that arrived before its label. "" means nothing is held, as tested by
    /// Any.Rx.
    /// </summary>
    private string optionValue = "";
    /// <summary>
    /// Holds an option label that arrived before its value. null means nothing is held, which
    /// differs from optionValue's "" marker.
    /// </summary>
    private string optionLabel = null;
    private string primaryKey = "";
    private string description = "";
    private string displayName = "";
    private string logicalName = "";
    private string lookupDescription = "";
    private string schemaName = "";
    private string attributeType = "";
    private string validForCreate = "";
    private string validForRead = "";
    private string validForUpdate = "";
    private string readOnly = "";
    private string entityLogicalName = "";
    private AUm optionValues = new AUm();
    private AUm optionLabels = new AUm();
    /// <summary>
    /// -1 until x sets it for Money, Decimal, Float and Integer columns.
    /// </summary>
    private int numericPrecision = -1;
    private int decimalPrecision = -1;
    /// <summary>
    /// Starts at -1, and other types keep that value when no size rule applies, unlike AFW's
    /// default of 0.
    /// </summary>
    private int columnSize = -1;
    private string precisionSource = "";
    private string maxValue = "";
    private string minValue = "";
    /// <summary>
    /// "Option", "StatusOption" or "StateOption", set when Options opens. It is inserted into the
    /// option paths matched in A.
    /// </summary>
    private string optionElement = "";
    private string attributeOf = "";


}
}
