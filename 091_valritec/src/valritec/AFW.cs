/*
 * Parses a RetrieveEntity response, one AttributeMetadata element at a time, into column
 * definitions. h pushes each element name onto the path L while the flag D is set. A reads the
 * element text collected in v, stores it in the per-attribute fields, and pops the name off L.
 * When an AttributeMetadata element closes, A derives read-only state, precision, size and range
 * defaults and a values description. It then passes a readable attribute to C, or stores it in F
 * when it is a sub-attribute, and clears the fields for the next one. Exceptions do not stop
 * parsing: their text is appended to G.
 */
using System;

namespace valritec
{
internal sealed class AFW : AFy
{
    /// <summary>
    /// Returns every per-attribute field to its starting value so nothing carries from one
    /// AttributeMetadata into the next. The -1 precisions mean not yet computed.
    /// </summary>
    private void ResetAttribute()
    {
        primaryIdAttribute = "";
        description = "";
        lookupDescription = "";
        displayName = "";
        logicalName = "";
        schemaName = "";
        attributeType = "";
        validForCreate = "";
        validForRead = "";
        validForUpdate = "";
        readOnly = "";
        optionValues = new AUm();
        optionLabels = new AUm();
        columnSize = 0;
        numericPrecision = -1;
        decimalPrecision = -1;
        precisionSource = "";
        entityLogicalName = "";
        maxValue = "";
        minValue = "";
        maxLengthValue = "";
        attributeOf = "";
    }


    /// <summary>
    /// D switches on only at AttributeMetadata or PrimaryIdAttribute, so elements outside these are
    /// not pushed onto L. Paths therefore start at "/AttributeMetadata".
    /// </summary>
    public override void h(string nsUri, string lName, string qName, bool attrs)
    {
        lName = j(lName);
        if (lName.Equals("AttributeMetadata") || lName.Equals("PrimaryIdAttribute"))
        {
            D = true;
        }
        if (D)
        {
            // For example, after AttributeMetadata, DisplayName and UserLocalizedLabel open, L
            // reads "/AttributeMetadata/DisplayName/UserLocalizedLabel".
            L.gE("/").gE(lName);
        }
    }


    /// <summary>
    /// Nothing is captured while D is false. Each match below compares either the normalised local
    /// name or the full path in L, depending on whether the name alone is unambiguous.
    /// </summary>
    public override void A(string nsUri, string lName, string qName, bool attrs)
    {
        if (D)
        {
            try
            {
                lName = j(lName);
                // PrimaryIdAttribute ends capture. A column that C has already placed in c under
                // that name is flagged primary by setting G to "true".
                if (lName.Equals("PrimaryIdAttribute"))
                {
                    D = false;
                    primaryIdAttribute = v.ToString();
                    if (c.ContainsKey(primaryIdAttribute))
                    {
                        AFm primaryColumn = (AFm)c.t(primaryIdAttribute);
                        primaryColumn.G = "true";
                    }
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
                if (lName.Equals("AttributeType"))
                {
                    attributeType = v.ToString();
                }
                if (lName.Equals("IsValidForCreate"))
                {
                    validForCreate = v.ToString();
                }
                if (lName.Equals("IsValidForRead"))
                {
                    validForRead = v.ToString();
                }
                if (lName.Equals("IsValidForUpdate"))
                {
                    validForUpdate = v.ToString();
                }
                // These labels are matched by full path because a bare "Label" also appears under
                // options and other elements.
                if (L.ToString().Equals("/AttributeMetadata/Description/UserLocalizedLabel/Label"))
                {
                    description = v.ToString();
                }
                if (L.ToString().Equals("/AttributeMetadata/DisplayName/UserLocalizedLabel/Label"))
                {
                    displayName = v.ToString();
                }
                // Precision and MaxLength go through Any.RE, so a text value becomes an int before
                // it is used in the size and precision calculations below.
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
                if (lName.Equals("MaxLength"))
                {
                    columnSize = Any.RE(v.ToString());
                }
                if (lName.Equals("AttributeOf"))
                {
                    attributeOf = v.ToString();
                }
                // Each lookup target becomes one comma-separated label and one newline-ended value
                // line, for example targets account and contact give labels "account, contact" and
                // values "account\ncontact\n". PartyList attributes are skipped.
                if (L.ToString().Equals("/AttributeMetadata/Targets/string") && !attributeType.Equals("PartyList"))
                {
                    if (optionLabels.I() > 0)
                    {
                        optionLabels.gE(", ");
                    }
                    optionLabels.gE(v.ToString());
                    optionValues.gE(v.ToString());
                    optionValues.gE("\n");
                }
                // Builds one line per option in optionValues: the label, a tab, the value, and,
                // when present, a tab and the State. For example, label Open, value 1 and state 0
                // give "Open\t1\t0\n".
                if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State"))
                {
                    if (L.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Label/UserLocalizedLabel/Label"))
                    {
                        if (optionLabels.I() > 0)
                        {
                            optionLabels.gE(", ");
                        }
                        optionLabels.gE(v.ToString());
                        optionValues.gE(v.ToString());
                        optionValues.gE("\t");
                    }
                    if (L.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Value"))
                    {
                        optionValues.gE(v.ToString());
                    }
                    if (L.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/State"))
                    {
                        optionValues.gE("\t");
                        optionValues.gE(v.ToString());
                    }
                    // The closing OptionMetadata element ends the current option's line.
                    if (L.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata"))
                    {
                        optionValues.gE("\n");
                    }
                }
                // Closing AttributeMetadata ends capture and turns the collected strings into one
                // column.
                if (lName.Equals("AttributeMetadata"))
                {
                    D = false;
                    // When AUB.m(logicalName, schemaName) is false, schemaName is replaced by
                    // logicalName.
                    if (!AUB.m(logicalName, schemaName))
                    {
                        schemaName = logicalName;
                    }
                    // An attribute is read-only only when both create and update are the literal
                    // "false". Any other value, including empty, gives "false".
                    readOnly = validForCreate.Equals("false") && validForUpdate.Equals("false") ? "true" : "false";
                    if (attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Double"))
                    {
                        // U combines the element's Precision with the precision stored in AeV.L by
                        // fT, according to PrecisionSource.
                        decimalPrecision = U(decimalPrecision, AeV.L, precisionSource);
                    }
                    // Empty bounds get type defaults: BigInt uses the 64-bit limits, Double, Money
                    // and Decimal use 0 to 1000000000, and Integer uses the 32-bit limits. x then
                    // derives numericPrecision from the bounds and decimal precision.
                    if (attributeType.Equals("BigInt") || attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Integer"))
                    {
                        if (attributeType.Equals("BigInt"))
                        {
                            if (Any.Rx(maxValue))
                            {
                                maxValue = "9223372036854775807";
                            }
                            if (Any.Rx(minValue))
                            {
                                minValue = "-9223372036854775808";
                            }
                        }
                        else
                        {
                            if (attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal"))
                            {
                                if (Any.Rx(maxValue))
                                {
                                    maxValue = "1000000000";
                                }
                                if (Any.Rx(minValue))
                                {
                                    minValue = "0";
                                }
                            }
                            else
                            {
                                if (attributeType.Equals("Integer"))
                                {
                                    if (Any.Rx(maxValue))
                                    {
                                        maxValue = "2147483647";
                                    }
                                    if (Any.Rx(minValue))
                                    {
                                        minValue = "-2147483648";
                                    }
                                }
                            }
                        }
                        numericPrecision = x(maxValue, minValue, decimalPrecision);
                    }
                    if (attributeType.Equals("Memo") || attributeType.Equals("String"))
                    {
                        if (!Any.Rx(maxLengthValue))
                        {
                            columnSize = Any.RE(maxLengthValue);
                        }
                    }
                    // Fixed sizes from AeV override any MaxLength read earlier for these types.
                    // Other types keep their MaxLength value or 0.
                    if (attributeType.Equals("Uniqueidentifier") || attributeType.Equals("PrimaryKey"))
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
                                columnSize = AeV.cgl;
                            }
                        }
                    }
                    // Lookup-style columns describe their targets in lookupDescription under the
                    // name schemaName plus "_LogicalName". Option-set columns append the option
                    // list to their own description.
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
                    // Only readable attributes are emitted. An attribute with an AttributeOf value
                    // is stored in F under its logical name, with "false" in the third constructor
                    // slot, instead of going to C.
                    if (validForRead.Equals("true"))
                    {
                        if (Any.Rx(attributeOf))
                        {
                            C(entityLogicalName, readOnly, logicalName, schemaName, attributeType, description, displayName, numericPrecision, decimalPrecision, columnSize, optionValues.ToString(), lookupDescription, primaryIdAttribute);
                        }
                        else
                        {
                            AFm metadata = new AFm(entityLogicalName, readOnly, "false", logicalName, schemaName, attributeType, description, displayName, numericPrecision, decimalPrecision, columnSize, optionValues.ToString());
                            metadata.P = attributeOf;
                            F.G(logicalName, metadata);
                        }
                    }
                    // Clears the fields even when the attribute was not readable, so they cannot
                    // leak into the next attribute.
                    ResetAttribute();
                }
                // Pops the name just closed together with its leading slash. For example, closing
                // Label on "/AttributeMetadata/Description/Label" leaves
                // "/AttributeMetadata/Description".
                int prefixIndex = L.I() - (lName.Length + 1);
                L.G(prefixIndex);
            }
            catch (System.Exception ex)
            {
                // The error text from Any.Qa is collected in G, and parsing continues with the
                // next element.
                G.gE(Any.Qa(ex));
            }
            finally
            {
                // Each element's text starts empty, so text gathered for one element is not added
                // to the next one's text.
                v = new AUm();
            }
        }
    }


    private string primaryIdAttribute = "";
    private string description = "";
    private string lookupDescription = "";
    private string displayName = "";
    private string logicalName = "";
    private string schemaName = "";
    private string attributeType = "";
    private string validForCreate = "";
    private string validForRead = "";
    private string validForUpdate = "";
    private string readOnly = "";
    /// <summary>
    /// Holds option or target lines separated by tabs and newlines. The whole text is passed as one
    /// string to C or AFm.
    /// </summary>
    private AUm optionValues = new AUm();
    /// <summary>
    /// A comma-separated list of labels, used only in the values sentence added to the description.
    /// </summary>
    private AUm optionLabels = new AUm();
    private int columnSize = 0;
    /// <summary>
    /// -1 until x computes a value for the numeric types. Other types pass -1 through.
    /// </summary>
    private int numericPrecision = -1;
    private int decimalPrecision = -1;
    private string precisionSource = "";
    private string entityLogicalName = "";
    private string maxValue = "";
    private string minValue = "";
    private string maxLengthValue = "";
    private string attributeOf = "";


}
}
