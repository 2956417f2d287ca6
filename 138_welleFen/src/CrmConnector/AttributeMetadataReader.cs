/*
 * Builds at most one record per AttributeMetadata element from a stream of element start and end
 * callbacks. While cpp is set, OnStartElement feeds "/" and each local name to n. OnEndElement can
 * then match n's text against full paths as well as match local names, and copies cpo's text into
 * the field for the element that just ended. At the end of each AttributeMetadata the gathered
 * fields yield read-only state, numeric limits, lengths and option descriptions. The record then
 * goes to k or W, and Reset clears the fields for the next attribute.
 */
using System;

namespace CrmConnector
{
sealed class AttributeMetadataReader : MetadataParserBase {
  internal static byte[] CachedBytes;

  private string primaryIdAttribute = "";
  private string description = "";
  private string targetsDescription = "";
  private string displayName = "";
  private string logicalName = "";
  private string schemaName = "";
  private string attributeType = "";
  private string validForCreate = "";
  private string validForRead = "";
  private string validForUpdate = "";
  private string readOnly = "";
  /// <summary>
  /// optionNames collects target names or option labels, separated by ", ", for the description
  /// sentences; optionValues collects one line per target or option and is passed on as the option
  /// text.
  /// </summary>
  private DescriptionBuilder optionValues = new DescriptionBuilder();
  private DescriptionBuilder optionNames = new DescriptionBuilder();
  private int maxLength = 0;
  private int numericSize = -1;
  private int precision = -1;
  private string precisionSource = "";
  private string entityLogicalName = "";
  private string maxValue = "";
  private string minValue = "";
  private string lengthText = "";
  private string attributeOf = "";

  private void Reset() {
    primaryIdAttribute = description = targetsDescription = displayName = logicalName = schemaName = attributeType = validForCreate = validForRead = validForUpdate = readOnly = "";
    optionValues = new DescriptionBuilder();
    optionNames = new DescriptionBuilder();
    maxLength = 0;
    numericSize = precision = -1;
    precisionSource = entityLogicalName = maxValue = minValue = lengthText = attributeOf = "";
  }

  public override void OnStartElement(string t, string ln, string qn, bool ha)
  {
    ln = S(ln);
    if (ln.Equals("AttributeMetadata") || ln.Equals("PrimaryIdAttribute"))
    {
      // cpp stays set for every nested element until OnEndElement clears it at the end of
      // PrimaryIdAttribute or AttributeMetadata; elements outside those two are ignored by both
      // handlers.
      cpp=true;
    }

    if(cpp)
    {
      n.qD("/").qD(ln);
    }
  }

  public override void OnEndElement(string t, string ln, string qn, bool ha)
  {
    if (cpp)
    {
      try
      {
        ln = S(ln);

        if (ln.Equals("PrimaryIdAttribute"))
        {
          // Ending PrimaryIdAttribute sets G to "true" on the entry P already holds under that
          // name; a name P does not hold is passed over, so only entries stored before this point
          // are marked.
          cpp = false;
          primaryIdAttribute = cpo.ToString();
          AttributeEntry ha1;

          if(P.ContainsKey(primaryIdAttribute)) {
            ha1 = (AttributeEntry) P.u(primaryIdAttribute);
            ha1.G = "true";
          }
        }

        if (ln.Equals("EntityLogicalName"))
        {
          entityLogicalName = cpo.ToString();
        }

        if (ln.Equals("LogicalName"))
        {
          logicalName = cpo.ToString();
        }

        if (ln.Equals("SchemaName"))
        {
          schemaName = cpo.ToString();
        }

        if (ln.Equals("AttributeType"))
        {
          attributeType = cpo.ToString();
        }

        if (ln.Equals("IsValidForCreate"))
        {
          validForCreate = cpo.ToString();
        }

        if (ln.Equals("IsValidForRead"))
        {
          validForRead = cpo.ToString();
        }

        if (ln.Equals("IsValidForUpdate"))
        {
          validForUpdate = cpo.ToString();
        }

        if (n.ToString().Equals("/AttributeMetadata/Description/UserLocalizedLabel/Label"))
        {
          description = cpo.ToString();
        }

        if (n.ToString().Equals("/AttributeMetadata/DisplayName/UserLocalizedLabel/Label"))
        {
          displayName = cpo.ToString();
        }

        if (ln.Equals("Precision"))
        {
          precision = StringUtil.NQ(cpo.ToString());
        }

        if(ln.Equals("PrecisionSource"))
        {
          precisionSource = cpo.ToString();
        }

        if (ln.Equals("MaxValue"))
        {
          maxValue = cpo.ToString();
        }

        if (ln.Equals("MinValue"))
        {
          minValue = cpo.ToString();
        }

        if (ln.Equals("MaxLength"))
        {
          maxLength = StringUtil.NQ(cpo.ToString());
        }

        if (ln.Equals("AttributeOf"))
        {
          attributeOf = cpo.ToString();
        }

        // Targets go to optionNames with ", " between them and to optionValues one per line:
        // account and contact give "account, contact" and "account\ncontact\n". The PartyList test
        // relies on the AttributeType element having ended before Targets, since attributeType is
        // "" until then.
        if (n.ToString().Equals("/AttributeMetadata/Targets/string")
              && !attributeType.Equals("PartyList"))
        {
          if (this.optionNames.E() > 0)
          {
            this.optionNames.qD(", ");
          }
          this.optionNames.qD(cpo.ToString());
          this.optionValues.qD(cpo.ToString());
          this.optionValues.qD("\n");
        }
        // Each option becomes a row in optionValues: the label and a tab, then the value, then a
        // tab and the state, then a newline when OptionMetadata ends. With the elements in that
        // order, label Open, value 1 and state 0 give "Open\t1\t0\n".
        if (attributeType.Equals("Picklist")
          || attributeType.Equals("Status")
          || attributeType.Equals("State"))
        {
          if (n.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Label/UserLocalizedLabel/Label"))
          {
            if (this.optionNames.E() > 0)
            {
              this.optionNames.qD(", ");
            }
            this.optionNames.qD(cpo.ToString());

            this.optionValues.qD(cpo.ToString());
            this.optionValues.qD("\t");
          }
          //value
          if (n.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Value"))
          {
            this.optionValues.qD(cpo.ToString());
          }

          //state
          if (n.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/State"))
          {
            this.optionValues.qD("\t");
            this.optionValues.qD(cpo.ToString());
          }

          if (n.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata"))
          {
            this.optionValues.qD("\n");
          }
        }

        if (ln.Equals("AttributeMetadata"))
        {
          cpp = false;
          if(!NameMatcher.J(logicalName, schemaName)) {
            schemaName = logicalName;
          }
          
          // readOnly is "true" only when both IsValidForCreate and IsValidForUpdate read exactly
          // "false"; a missing element leaves "" and so gives "false".
          readOnly = validForCreate.Equals("false") && validForUpdate.Equals("false") ? "true" : "false";

          if(attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Double"))
          {
            // h is given the static ConnectorBase.cou, which the Execute methods set from the
            // PricingDecimalPrecision input before handing the response on.
            precision = h(precision,ConnectorBase.cou,precisionSource);
          }

          if (attributeType.Equals("BigInt")
                     || attributeType.Equals("Double")
                     || attributeType.Equals("Money")
                     || attributeType.Equals("Decimal")
                     || attributeType.Equals("Integer"))
          {
            // Limits for which StringUtil.Na holds take the type's default: the Int64 range for
            // BigInt, 0 to 1000000000 for Double, Money and Decimal, and the Int32 range for
            // Integer. Q then derives numericSize from these limits and precision.
            if (attributeType.Equals("BigInt"))
            {
              if (StringUtil.Na(maxValue))
              {
                maxValue = "9223372036854775807";
              }
              if (StringUtil.Na(minValue))
              {
                minValue = "-9223372036854775808";
              }
            } 
            else if (attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal")) 
            {
              if (StringUtil.Na(maxValue))
              {
                maxValue = "1000000000";
              }
              if (StringUtil.Na(minValue))
              {
                minValue = "0";
              }
            }
            else if (attributeType.Equals("Integer"))
            {
              if (StringUtil.Na(maxValue))
              {
                maxValue = "2147483647";
              }
              if (StringUtil.Na(minValue))
              {
                minValue = "-2147483648";
              }
            }

            numericSize = Q(maxValue, minValue, precision);
          }
          
          if (attributeType.Equals("Memo")
              || attributeType.Equals("String"))
          {
            if (!StringUtil.Na(lengthText))
            {
              maxLength = StringUtil.NQ(lengthText);
            }
          }

          if (attributeType.Equals("Uniqueidentifier")
              || attributeType.Equals("PrimaryKey"))
          {
            // These fixed ConnectorBase lengths replace any MaxLength read from the document.
            maxLength = ConnectorBase.w;
          }
          else if (attributeType.Equals("Status"))
          {
            maxLength = ConnectorBase.v;
          } 
          else if (attributeType.Equals("State"))
          {
            maxLength = ConnectorBase.cox;
          }

          if (attributeType.Equals("Owner")
            || attributeType.Equals("Lookup")
            || attributeType.Equals("Customer"))
          {
            // The targets sentence names the companion column schemaName + "_LogicalName":
            // schemaName CustomerId with targets account and contact gives "The
            // CustomerId_LogicalName column should have one of the following values (account,
            // contact).".
            this.targetsDescription = string.Format("The {0} column should have one of the following values ({1}).", this.schemaName + "_LogicalName", this.optionNames.ToString());
          }
          else if (attributeType.Equals("Picklist")
                   || attributeType.Equals("Status")
                   || attributeType.Equals("State"))
          {
            // The sentence is appended after a space, so an empty description becomes one starting
            // with " The".
            this.description = this.description + " " + string.Format("The {0} column should have one of the following values ({1}).", this.schemaName, this.optionNames.ToString());
          }

          // Attributes whose IsValidForRead text is not exactly "true" are dropped. The rest go to
          // k with the targets sentence and primary id, or, when StringUtil.Na does not hold for
          // attributeOf, into W under the logical name with R set to attributeOf.
          if (validForRead.Equals("true"))
          {
            if (StringUtil.Na(attributeOf))
            {
              k(entityLogicalName, readOnly, logicalName, schemaName, attributeType, description, displayName, numericSize,
                precision, maxLength, this.optionValues.ToString(), targetsDescription, primaryIdAttribute);
            }
            else
            {
              AttributeEntry ha2 = new AttributeEntry(entityLogicalName, readOnly, "false", logicalName, schemaName, attributeType, description, displayName, numericSize,
                precision, maxLength, this.optionValues.ToString());
              ha2.R = attributeOf;
              W.u(logicalName,ha2);
            }
          }

          // Reset is needed because description, optionNames and optionValues build on earlier
          // content; without it one attribute's options would run into the next.
          this.Reset();
        }

        // length is n.E() less ln.Length + 1, the size of the "/" and name fed to n when this
        // element started.
        int length = n.E() - (ln.Length +1);
        n.Q(length);
      }
           catch(Exception e)
      {
        // An exception in one end element is logged to H and not rethrown, so parsing goes on with
        // the next event.
        H.qD(StringUtil.bU(e));
      }
      finally
      {
        // A new cpo after each handled end element means the next end element reads from a new
        // DescriptionBuilder.
        cpo=new DescriptionBuilder();
      }
    }
  }
}

}
