/*
 * Reads the attribute metadata of one entity from element start and end callbacks. cpp turns on at
 * the Attributes or PrimaryKey element. While it is on, OnStartElement feeds "/" and each name to
 * n and picks the option element name for the current type, and OnEndElement copies cpo's text
 * into per-attribute fields by local name or full path. Each Attribute end derives read-only
 * state, numeric size, lengths, option rows and description sentences, hands the attribute to k or
 * W, and resets the fields. The end of Attributes marks the primary key entry in P.
 */
using System;

namespace CrmConnector
{
sealed class EntityAttributesReader : MetadataParserBase
{
  private string optionValue = "";
  /// <summary>
  /// optionLabel and optionValue hold whichever half of an option arrives first; null, not "",
  /// marks that no label is held, so an empty label can still be held.
  /// </summary>
  private string optionLabel = null;
  /// <summary>
  /// Reset leaves primaryKey alone, so once read it is passed to k with every attribute after it.
  /// </summary>
  private string primaryKey = "";
  private string description = "";
  private string displayName = "";
  private string logicalName = "";
  private string targetsDescription = "";
  private string schemaName = "";
  private string attributeType = "";
  private string validForCreate = "";
  private string validForRead = "";
  private string validForUpdate = "";
  private string readOnly = "";
  private string entityLogicalName = "";

  private DescriptionBuilder optionValues = new DescriptionBuilder();
  private DescriptionBuilder optionNames = new DescriptionBuilder();
  private int numericSize = -1;
  private int precision = -1;
  /// <summary>
  /// maxLength is set only from MaxLength for Memo and String types, or by the fixed lengths at the
  /// end of an attribute; otherwise it stays -1.
  /// </summary>
  private int maxLength = -1;
  private string precisionSource = "";
  private string maxValue = "";
  private string minValue = "";
  private string optionElement = "";
  private string attributeOf = "";

  private void Reset() {
    description = displayName = logicalName = targetsDescription = schemaName = attributeType = validForCreate = validForRead = validForUpdate = readOnly = entityLogicalName = "";
    optionValues = new DescriptionBuilder();
    optionNames = new DescriptionBuilder();
    numericSize = precision = maxLength = -1;
    precisionSource = maxValue = minValue = optionElement = attributeOf = "";
  }


  public override void OnStartElement(string t, string ln, string qn, bool ha)
  {
    if (ln.Equals("Attributes") || ln.Equals("PrimaryKey"))
    {
      cpp=true;
    }
    if(cpp)
    {
      ln = S(ln);
      n.qD("/").qD(ln);
      // Option elements are named by type: StatusOption for Status, StateOption for State, Option
      // otherwise, so a Status attribute's labels match
      // "/Attributes/Attribute/Options/StatusOption/Label/UserLocLabel/Label". This relies on
      // AttributeType having ended before Options.
      if (ln.Equals("Options")) {
        this.optionElement = "Option";

        if (this.attributeType.Equals("Status"))
        {
          this.optionElement = "StatusOption";
        }

        if (this.attributeType.Equals("State"))
        {
          this.optionElement = "StateOption";
        }
      }
    }
  }

public override void OnEndElement(string t, string ln, string qn, bool ha)
  {
    if (cpp)
    {
      try
      {
        
        // Ending PrimaryKey turns cpp off, so later elements are ignored until the next Attributes
        // or PrimaryKey start.
        if (ln.Equals("PrimaryKey"))
        {
          primaryKey = cpo.ToString(); 
          cpp = false;
        }
          if (ln.Equals("Attributes"))
          {
            // Marking waits until Attributes ends, after all its Attribute elements were handled;
            // a primary key that P does not hold is passed over.
            if (!StringUtil.Na(primaryKey))
            {
              // if it is primary key column.
              if (P.ContainsKey(primaryKey))
              {
                AttributeEntry ha1 = (AttributeEntry) P.u(primaryKey);
                ha1.G="true";
              }
            }
            cpp = false;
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

        if (ln.Equals("ValidForCreate"))
        {
          validForCreate = cpo.ToString(); 
        }

        if (ln.Equals("ValidForRead"))
        {
          validForRead = cpo.ToString(); 
        }

        if (ln.Equals("ValidForUpdate"))
        {
          validForUpdate = cpo.ToString();
        }

        if (ln.Equals("Precision"))
        {
          precision = StringUtil.NQ(cpo.ToString()); 
        }

        if (ln.Equals("PrecisionSource"))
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

        // MaxLength is kept only for Memo and String, so it counts on the type having been read
        // earlier in the same Attribute.
        if (ln.Equals("MaxLength")
          && (this.attributeType.Equals("Memo") || this.attributeType.Equals("String")))
        {
          maxLength = StringUtil.NQ(cpo.ToString()); 
        }

        // The type comes from the Value child of AttributeType, matched by full path because
        // option values are also named Value.
        if (n.ToString().Equals("/Attributes/Attribute/AttributeType/Value"))
        {
          attributeType = cpo.ToString();
        }

        if (n.ToString().Equals("/Attributes/Attribute/Description/UserLocLabel/Label"))
        {
          description = cpo.ToString();
        }

        if (n.ToString().Equals("/Attributes/Attribute/DisplayName/UserLocLabel/Label"))
        {
          displayName = cpo.ToString();
        }

        // Only lookup-style types collect targets: names joined by ", " in optionNames, and one
        // per line in optionValues, as "account\ncontact\n".
        if (ln.Equals("Target"))
        {
          if ((this.attributeType.Equals("Owner")
            || this.attributeType.Equals("Lookup")
            || this.attributeType.Equals("Customer"))
            )
          {
            if (this.optionNames.E() > 0)
            {
              this.optionNames.qD(", ");
            }
            this.optionNames.qD(cpo.ToString());

            this.optionValues.qD(cpo.ToString());
            this.optionValues.qD("\n");
          }
        }

        if (n.ToString().Equals("/Attributes/Attribute/Options/"+this.optionElement+"/Label/" +
          "UserLocLabel/Label"))
        {
          if (this.optionNames.E() > 0)
          {
            this.optionNames.qD(", ");
          }
          this.optionNames.qD(cpo.ToString());

          // Whichever of the option value and label arrives first is held until the other
          // arrives, giving "label\tvalue"; the value is cleared so it cannot reuse a previous
          // option's value.
          if (StringUtil.Na(optionValue))
          {
            optionLabel = cpo.ToString();
          }
          else
          {
            this.optionValues.qD(cpo.ToString());
            this.optionValues.qD("\t");
            this.optionValues.qD(optionValue);
            optionValue = "";
          }
        }

        //value
        if (n.ToString().Equals("/Attributes/Attribute/Options/"+this.optionElement+"/Value"))
        {
          if (optionLabel != null)
          {
            this.optionValues.qD(optionLabel);
            this.optionValues.qD("\t");
            this.optionValues.qD(cpo.ToString());
            optionLabel = null;
          }
          else
          {
            optionValue = cpo.ToString();
          }
        }

        if (n.ToString().Equals("/Attributes/Attribute/Options/"+this.optionElement))
        {
          // A label still held because its option had no value is written with an empty value.
          if (optionLabel != null)
          {
            this.optionValues.qD(optionLabel);
            this.optionValues.qD("\t");
            optionLabel = null;
          }
          this.optionValues.qD("\n");
        }

        //state
        if (n.ToString().Equals("/Attributes/Attribute/Options/"+this.optionElement+"/State"))
        {
          // State text with a leading tab is added only for Status; with label and value first
          // this gives rows such as "Active\t1\t0" ahead of the newline written when the option
          // ends.
          if (this.attributeType.Equals("Status")) {
            this.optionValues.qD("\t");
            this.optionValues.qD(cpo.ToString()); 
          }
        }

        if (ln.Equals("AttributeOf"))
        {
          attributeOf = cpo.ToString();
        }

        if (ln.Equals("Attribute"))
        {
          if(!NameMatcher.J(logicalName, schemaName)) {
            schemaName = logicalName;
          }
          
          readOnly = validForCreate.Equals("false") && validForUpdate.Equals("false") ? "true" : "false";

          // Money, Decimal and Float precision goes through h with the static ConnectorBase.cou,
          // while Integer keeps the precision read. Q gets the limits as read, with no per-type
          // defaults.
          if(this.attributeType.Equals("Money") || this.attributeType.Equals("Decimal")
            || this.attributeType.Equals("Float") || this.attributeType.Equals("Integer"))
          {
            if(!this.attributeType.Equals("Integer")) {
              precision = h(precision, ConnectorBase.cou, precisionSource);
            }

            numericSize = Q(maxValue, minValue, precision);
          }

          // These fixed ConnectorBase lengths replace any value taken from MaxLength.
          if (this.attributeType.Equals("UniqueIdentifier")
              || this.attributeType.Equals("PrimaryKey"))
          {
            maxLength = ConnectorBase.w;
          }
          else if (this.attributeType.Equals("Status")) 
          {
            maxLength = ConnectorBase.v; 
          } 
          else if (this.attributeType.Equals("State")) 
          {
            maxLength = ConnectorBase.cow; 
          }

          if (this.attributeType.Equals("Owner")
            || this.attributeType.Equals("Lookup")
            || this.attributeType.Equals("Customer"))
          {
            this.targetsDescription = string.Format("The {0} column should have one of the following values ({1}).", this.schemaName + "_LogicalName", this.optionNames.ToString());
          }
          else if (this.attributeType.Equals("Picklist")
                   || this.attributeType.Equals("Status")
                   || this.attributeType.Equals("State"))
          {
            this.description = this.description + " " + string.Format("The {0} column should have one of the following values ({1}).", this.schemaName, this.optionNames.ToString());
          }

          if (validForRead.Equals("true"))
          {
            // For returnedtypecode on userquery or savedquery, the type passed on becomes String
            // with length ConnectorBase.K. This runs after the numeric, length and description
            // steps, so those used the original type.
            if((entityLogicalName.ToLower().Equals("userquery") || entityLogicalName.Equals("savedquery"))
              && logicalName.ToLower().Equals("returnedtypecode")) {
                this.attributeType = "String";
                maxLength = ConnectorBase.K;
            }

            // An attribute with attributeOf text goes to W under its logical name with R holding
            // attributeOf and "false" as the third constructor argument; others go to k with the
            // targets sentence and primary key.
            if (StringUtil.Na(attributeOf))
            {
              k(entityLogicalName, readOnly, logicalName, schemaName, attributeType, description, displayName,
                  numericSize, precision, maxLength, optionValues.ToString(), targetsDescription, primaryKey);
            }
            else
            {
              AttributeEntry ha2 = new AttributeEntry(entityLogicalName, readOnly, "false", logicalName, schemaName, attributeType, description, displayName,
                  numericSize, precision, maxLength, optionValues.ToString());
              ha2.R = attributeOf;
              W.u(logicalName,ha2);
            }
          }
          this.Reset();
        }

        
      }
           catch(Exception e)
      {
        H.qD(StringUtil.bU(e));
        // After a failure at the end of an Attribute, Reset discards that attribute's partial
        // values so they do not mix into the next one.
        if (ln.Equals("Attribute"))
        {
          this.Reset();
        }
      }
      finally
      {
        // Trimming n and replacing cpo in finally keeps n in step with the nesting even when the
        // body throws; length removes ln.Length + 1, the "/" and S(ln) fed to n at the matching
        // start.
        ln = S(ln);
        int length = n.E() - (ln.Length +1);
        n.Q(length);
        cpo=new DescriptionBuilder();
      }
    }
  }
  }
}
