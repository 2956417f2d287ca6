/*
 * Builds column metadata for one table. HM reads the connection settings and resolves the object
 * name. It can preload field descriptions, then runs WRD with this object as the row sink, so each
 * described field reaches MN. MN turns each field into an output column with key, type, size,
 * read-only, nullable, description and index attributes, then registers it with Mc. In bulk API
 * mode MN only queues fields, and HM replays them after WRD finishes, dropping compound address
 * and location fields.
 */
namespace rfo200D {
  using System;

  internal class WAi : WAg, jM, Nt {
    /// <summary>
    /// Set at the start of HM; MN writes all column attributes to it, so MN relies on HM having run
    /// first.
    /// </summary>
    private fRY output;
    
    /// <summary>
    /// Set only when IncludeMetadataDescription is Columns or TablesAndColumns; when null, MN falls
    /// back to a generated label sentence.
    /// </summary>
    private WSv descriptions;
    
    /// <summary>
    /// The lower-cased table name, or the table's "internal" attribute when crl or crk is set and
    /// the table has one.
    /// </summary>
    private string objectName;
    
    /// <summary>
    /// True only when skipformulafields is true and _skipformulafields is not false; the latter
    /// defaults to true when unset, and WAh sets it to false to force formula fields in.
    /// </summary>
    private bool skipFormulaFields;
    
    public string HP() {
      string result = "";
      return result;
    }
    
    public void HM(fRY context) {
      output = context;
      L(context);
      // originalTableName keeps the caller's casing for the TableName output, while tableName is
      // lower-cased for comparisons such as the "site" check in MN.
      originalTableName = crh.eu("tableName");
      this.tableName = originalTableName;
      if ((this.tableName != null)) {
        this.tableName = this.tableName.ToLower();
      }
      string columnName = context.eq("ColumnName");
      this.objectName = this.tableName;
      crh.bu("fieldname", columnName);
      this.useBulkApi = Dz.lh(this.e.qH("usebulkapi"), false);
      this.disableDbGenerated = Dz.lh(this.e.qH("disableisdbgenerated"), false);
      this.skipFormulaFields = (Dz.lh(this.e.qH("skipformulafields"), false) 
                  && Dz.lh(this.e.qH("_skipformulafields"), true));
      // -1 means no override; GetPrecision and GetScale apply an override only when it is above
      // zero.
      this.precisionOverride = Dz.z(this.e.qH("precisionoverride"), (0 - 1));
      this.scaleOverride = Dz.z(this.e.qH("scaleoverride"), (0 - 1));
      if ((crl 
            || crk)) {
        XeS table = vR.T(context, this.tableName, true);
        if (((table != null) 
              && (table.ky("internal") != null))) {
          this.objectName = table.ky("internal");
        }
      }
      crh.bu("objectname", this.objectName);
      bool includeDescriptions = ((Dz.ly(crh.eu("IncludeMetadataDescription"), "Columns") == true) 
      || (Dz.ly(crh.eu("IncludeMetadataDescription"), "TablesAndColumns") == true));
      // Descriptions are fetched once for the whole object before any field is processed, so MN
      // can look them up per field.
      if ((includeDescriptions == true)) {
        Xki<string> objectNames = new Xki<string>();
        objectNames.Add(this.objectName);
        this.descriptions = new WSv(objectNames);
        ((fRv)(context)).MG(this.descriptions, crh);
      }
      // WRD delivers each field to MN through this object.
      context.Ny(new WRD(), crh, this, context.dV());
      string pseudoColumns = this.e.qH("pseudocolumns");
      // With pseudocolumns exactly "*=*", two extra writable string pseudo columns, SOQL and
      // ExternalIdColumn, each of size 2000, are added after the real fields.
      if ((!(pseudoColumns == null) 
            && pseudoColumns.Equals("*=*"))) {
        context.Mr("ColumnName", "SOQL");
        context.Mr("IsKey", "false");
        context.Mr("IsNullable", "true");
        context.Mr("ColumnSize", "2000");
        context.Mr("NumericScale", "0");
        context.Mr("DataTypeName", "String");
        context.Mr("IsPseudoColumn", "true");
        context.Mr("IsReadOnly", "false");
        context.Mr("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
        context.Mc("SOQL", "SQOL");
        context.Mr("ColumnName", "ExternalIdColumn");
        context.Mr("IsKey", "false");
        context.Mr("IsNullable", "true");
        context.Mr("ColumnSize", "2000");
        context.Mr("NumericScale", "0");
        context.Mr("DataTypeName", "String");
        context.Mr("IsPseudoColumn", "true");
        context.Mr("IsReadOnly", "false");
        context.Mr("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
        context.Mc("ExternalIdColumn", "ExternalIdColumn");
      }
      // useBulkApi is cleared first so the MN calls below write columns instead of queueing the
      // fields again.
      if ((this.useBulkApi == true)) {
        this.useBulkApi = false;
        fjW<fYC> fields = this.deferredFields.Y();
        try {
          while (fields.MoveNext()) {
            fYC field = fields.Current;
            // A field is dropped when another field named it as its compoundFieldName and its own
            // type is address or location; if some field reports compoundFieldName X, a field
            // named X of type address is not emitted.
            if (!(this.compoundFieldNames.ContainsKey(field.eu("name")) 
                  && (Dz.lq(field.eu("type"), "").Equals("address") 
                    || Dz.lq(field.eu("type"), "").Equals("location")))) {
              this.MN(field);
            }
          }
        }
        finally {
          if ((fields != null)) {
            ((System.IDisposable)(fields)).Dispose();
          }
        }
      }
    }
    
    public void MN(fYC field) {
      // In bulk mode the field is only recorded, and so are the compound names it points to; HM
      // handles it later.
      if ((this.useBulkApi == true)) {
        if ((!(Dz.CT(field.eu("compoundFieldName"))) == true)) {
          this.compoundFieldNames.X(field.eu("compoundFieldName"), "");
        }
        this.deferredFields.Add(field);
        return;
      }
      output.dM().er(null);
      // Calculated fields are dropped only when skipFormulaFields is set.
      if (((this.skipFormulaFields == true) 
            && (Dz.lh(field.eu("calculated"), false) == true))) {
        return;
      }
      output.Mr("relationshipnames", field.eu("relationshipnames"));
      output.Mr("childtableRelatedFields", field.eu("childtableRelatedFields"));
      output.Mr("childtables", field.eu("childtables"));
      output.Mr("compoundfieldname", field.eu("compoundFieldName"));
      output.Mr("BaseCatalogName", this.e.qb());
      output.Mr("BaseSchemaName", this.e.qV());
      output.Mr("TableName", originalTableName);
      string name = field.eu("name");
      if ((fjR.K(name, "ID") == true)) {
        output.Mr("iskey", "true");
        output.Mr("isindexed", "true");
        output.Mr("isunique", "true");
      }
      else  {
        output.Mr("iskey", "false");
      }
      // The crl and crk modes derive a column name unique against usedColumnNames. crl uses the
      // field label, and crk shortens names accepted by WAg.eL by three characters first. Names
      // are stored in lower case, so the check ignores case.
      if ((this.crl == true)) {
        string columnLabel = WAg.Y(this.usedColumnNames, field.eu("label"));
        output.Mr("columnname", columnLabel);
        this.usedColumnNames.Add(columnLabel.ToLower());
      }
      else  {
        if ((this.crk == true)) {
          if ((WAg.eL(name) == true)) {
            string columnName = WAg.E(this.usedColumnNames, fjR.g(name, 0, (name.Length - 3)), name);
            output.Mr("columnname", columnName);
            this.usedColumnNames.Add(columnName.ToLower());
          }
          else  {
            output.Mr("columnName", name);
            this.usedColumnNames.Add(name.ToLower());
          }
        }
        else  {
          output.Mr("columnname", name);
        }
      }
      // The reference targets are joined with commas. A single target such as Account gives
      // references "[Account].[Id]"; two targets such as Account,Contact give an empty references
      // value.
      int referenceCount = System.Convert.ToInt32(field.el("referenceto"));
      fjL references = new fjL();
      for (int index = 0; (index < referenceCount); index ++) {
        if ((index > 0)) {
          references.dV(",");
        }
        references.dV(field.bd("referenceto", index));
      }
      output.Mr("referenceto", references.ToString());
      if (((references.L() > 0) 
            && (references.Y(",") == (0 - 1)))) {
        references = new fjL(("[" + (references + "].[Id]")));
        output.Mr("references", references.ToString());
      }
      else  {
        output.Mr("references", "");
      }
      string relationshipName = field.eu("relationshipname");
      if ((relationshipName == null)) {
        relationshipName = "";
      }
      output.Mr("namepointing", field.eu("namepointing"));
      bool namePointing = Dz.lh(field.eu("namepointing"), false);
      bool polymorphic = Dz.lh(field.eu("polymorphicForeignKey"), false);
      // The relationship name is cleared for a multi-target lookup when exactly one of
      // namepointing and polymorphicForeignKey is true and a name exists. FolderId always keeps
      // its name.
      if ((((((namePointing == true) 
              && (polymorphic == false)) 
              || ((namePointing == false) 
                && (polymorphic == true))) 
              && (Dz.CT(relationshipName) == false)) 
              && (references.ToString().IndexOf(',') > (0 - 1)) 
              && !(name.Equals("FolderId")))) {
        relationshipName = "";
      }
      output.Mr("relationshipName", relationshipName);
      string soapType = field.eu("soaptype");
      string type = field.eu("type");
      // Address fields are emitted only when crm is set; otherwise MN returns before Mc and the
      // column is left out.
      if ((fjR.K(type, "address") == true)) {
        if ((this.crm == true)) {
          output.Mr("isaddresscompoundfield", "true");
        }
        else  {
          return;
        }
      }
      else  {
        if ((fjR.K(type, "complexvalue") == true)) {
          output.Mr("xmlcompoundfieldname", name);
        }
      }
      output.Mr("sf_type", type);
      output.Mr("int_DSType", soapType);
      output.Mr("calculated", System.Convert.ToString(Dz.lh(field.eu("calculated"), false)).ToLower());
      output.Mr("calculatedformula", field.eu("calculatedformula"));
      int picklistCount = System.Convert.ToInt32(field.el("picklistvalues_value"));
      int picklistIndex;
      // Each picklist entry is written as an indexed value, so entry i of active, default, label
      // and value share index i.
      for (picklistIndex = 0; (picklistIndex < picklistCount); picklistIndex ++) {
        output.qx("picklist_isactive", field.bd("picklistvalues_active", picklistIndex), picklistIndex);
        output.qx("picklist_isdefault", field.bd("picklistvalues_defaultvalue", picklistIndex), picklistIndex);
        output.qx("picklist_label", field.bd("picklistvalues_label", picklistIndex), picklistIndex);
        output.qx("picklist_value", field.bd("picklistvalues_value", picklistIndex), picklistIndex);
      }
      bool isString = false;
      // The SOAP type sets DataTypeName; any unlisted type becomes string and sets isString for
      // the size rules below. A currency double is reported as decimal with iscurrency.
      if ((fjR.K(soapType, "xsd:double") == true)) {
        output.Mr("DataTypeName", "double");
        output.Mr("NumericPrecision", this.GetPrecision(field));
        output.Mr("NumericScale", this.GetScale(field));
        if (("currency".Equals(type) == true)) {
          output.Mr("iscurrency", "true");
          output.Mr("DataTypeName", "decimal");
        }
      }
      else  {
        if ((fjR.K(soapType, "xsd:boolean") == true)) {
          output.Mr("DataTypeName", "boolean");
        }
        else  {
          if ((fjR.K(soapType, "xsd:int") == true)) {
            output.Mr("DataTypeName", "int");
            output.Mr("NumericPrecision", field.eu("digits"));
            output.Mr("NumericScale", field.eu("scale"));
          }
          else  {
            if ((fjR.K(soapType, "xsd:date") == true)) {
              output.Mr("DataTypeName", "date");
            }
            else  {
              if ((fjR.K(soapType, "xsd:datetime") == true)) {
                output.Mr("DataTypeName", "datetime");
              }
              else  {
                if ((fjR.K(soapType, "xsd:time") == true)) {
                  output.Mr("DataTypeName", "time");
                  output.Mr("datatype", "time");
                }
                else  {
                  output.Mr("DataTypeName", "string");
                  isString = true;
                }
              }
            }
          }
        }
      }
      string maskType = field.eu("masktype");
      // With a length and a mask type, the size is raised to the mask's minimum: length 9 with ssn
      // gives 11, and length 20 with ssn stays 20. creditCard rises to 19 and nino to 13.
      if ((!(Dz.CT(field.eu("length"))) == true) 
          && !(Dz.CT(maskType))) {
        int size = Dz.z(field.eu("length"), 2000);
        if ((((maskType.Equals("ssn") == true) 
              || maskType.Equals("sin")) 
              && size < 11)) {
          size = 11;
        }
        else  {
          if ((maskType.Equals("creditCard") 
                && size < 19)) {
            size = 19;
          }
          else  {
            if ((maskType.Equals("nino") 
                  && size < 13)) {
              size = 13;
            }
          }
        }
        output.Mr("columnsize", System.Convert.ToString(size));
      }
      else  {
        string length = field.eu("length");
        // For length "0", binary fields get a size per table and strings get 2000; other types get
        // no columnsize at all.
        if ("0".Equals(length)) {
          if (("xsd:base64Binary".Equals(soapType) == true)) {
            output.Mr("columnsize", this.GetBinaryColumnSize());
          }
          else  {
            if ((isString == true)) {
              output.Mr("columnsize", "2000");
            }
          }
        }
        else  {
          // Picklists are always sized 255, whatever length the field reports.
          if ((fjR.K(type, "picklist") == true)) {
            output.Mr("columnsize", System.Convert.ToString(255));
          }
          else  {
            output.Mr("columnsize", length);
          }
        }
      }
      string updateable = field.eu("updateable");
      string nillable = field.eu("nillable");
      string createable = field.eu("createable");
      // A field is writable if it is either updateable or createable; a null flag counts as not
      // true.
      if ((((updateable != null) 
              && fjR.K(updateable, "true")) == true)) {
        output.Mr("isreadonly", "false");
      }
      else  {
        if ((((createable != null) 
                && fjR.K(createable, "true")) == true)) {
          output.Mr("isreadonly", "false");
        }
        else  {
          output.Mr("isreadonly", "true");
        }
      }
      output.Mr("iscreateable", createable);
      // With disableDbGenerated on, a defaultedOnCreate field stays db-generated only when
      // updateable and nillable are both exactly "false"; with updateable "true" it becomes false.
      bool dbGenerated = Dz.lh(field.eu("defaultedOnCreate"), false);
      if ((dbGenerated == true) 
          && (this.disableDbGenerated == true)) {
        dbGenerated = (("false".Equals(updateable) 
                    && "false".Equals(nillable)));
      }
      output.Mr("isdbgenerated", System.Convert.ToString(dbGenerated));
      // A missing nillable value yields isnullable false.
      if ((((nillable == null) 
              || !(fjR.K(nillable, "true"))) == true)) {
        output.Mr("isnullable", "false");
      }
      else  {
        output.Mr("isnullable", "true");
      }
      string labelOnly = this.e.qH("GetLabelOnly");
      string description;
      // GetLabelOnly set to true, in any case, makes the label the description. Otherwise the
      // preloaded description is used if loaded, else a sentence built from the label.
      if ((((labelOnly == null) 
              || !(labelOnly.ToLower().Equals("true"))) == true)) {
        if ((this.descriptions != null)) {
          description = this.descriptions.Q(this.objectName, field.eu("name"));
        }
        else  {
          object[] args = new object[1];
          args[0] = field.eu("label");
          description = Wtk.T("Label {0} corresponds to this field.", args);
        }
      }
      else  {
        description = field.eu("label");
      }
      output.Mr("description", description);
      output.Mr("label", field.eu("label"));
      output.Mr("internal", name);
      output.Mr("isgroupable", field.eu("groupable"));
      output.Mr("filterable", field.eu("filterable"));
      output.Mr("sortable", field.eu("sortable"));
      // tableName is lower-cased, so this matches the Site object whatever its input casing, and
      // two of its usage fields are forced to double(10,2).
      if (this.tableName.Equals("site")) {
        if ((name.ToLower().Equals("dailybandwidthused") 
              || name.ToLower().Equals("dailyrequesttimeused"))) {
          output.Mr("DataTypeName", "double");
          output.Mr("NumericPrecision", "10");
          output.Mr("NumericScale", "2");
        }
      }
      // Name, unique and auto-number fields are marked indexed; only unique ones are also marked
      // isunique.
      if ((Dz.lh(field.eu("nameField"), false) 
              || Dz.lh(field.eu("unique"), false)) 
              || Dz.lh(field.eu("autoNumber"), false)) {
        if ((Dz.lh(field.eu("unique"), false) == true)) {
          output.Mr("isunique", "true");
        }
        output.Mr("isindexed", "true");
      }
      // Every early return above comes before this call, so a skipped field never reaches Mc.
      output.Mc(name, name);
    }
    
    /// <summary>
    /// ContentVersion gets 70000000 and Attachment 35000000. The five listed tables and every other
    /// table get 7000000.
    /// </summary>
    private string GetBinaryColumnSize() {
      if ((Dz.ly(this.tableName, "StaticResource") 
            || (Dz.ly(this.tableName, "Document") 
              || (Dz.ly(this.tableName, "QuoteDocument") 
                || (Dz.ly(this.tableName, "MailmergeTemplate") 
                  || Dz.ly(this.tableName, "Scontrol")))))) {
        return "7000000";
      }
      else  {
        if ((Dz.ly(this.tableName, "ContentVersion") == true)) {
          return "70000000";
        }
        else  {
          if ((Dz.ly(this.tableName, "Attachment") == true)) {
            return "35000000";
          }
          else  {
            return "7000000";
          }
        }
      }
    }
    
    /// <summary>
    /// highScaleNumber forces scale 8, and a positive override wins over both. Scale "2" with
    /// highScaleNumber gives "8", and override 4 then gives "4"; an override of 0 is ignored.
    /// </summary>
    private string GetScale(fYC field) {
      string scale = field.eu("scale");
      if ((Dz.lh(field.eu("highScaleNumber"), false) == true)) {
        scale = "8";
      }
      if ((this.scaleOverride > 0)) {
        scale = System.Convert.ToString(this.scaleOverride);
      }
      return scale;
    }
    
    /// <summary>
    /// The field's precision is kept unless precisionOverride is above zero.
    /// </summary>
    private string GetPrecision(fYC field) {
      string precision = field.eu("precision");
      if ((this.precisionOverride > 0)) {
        precision = System.Convert.ToString(this.precisionOverride);
      }
      return precision;
    }
    
    private string tableName = "";
    
    private string originalTableName = "";
    
    /// <summary>
    /// Fields held back in bulk mode until WRD has delivered every field.
    /// </summary>
    private Xki<fYC> deferredFields = new Xki<fYC>();
    
    /// <summary>
    /// Only the keys matter; each compound name is stored with an empty value.
    /// </summary>
    private fjX compoundFieldNames = new fjX();
    
    private bool useBulkApi = false;
    
    private int precisionOverride = (0 - 1);
    
    private int scaleOverride = (0 - 1);
    
    /// <summary>
    /// Lower-cased column names already issued during this describe, so duplicates in crl and crk
    /// modes get distinct names.
    /// </summary>
    private Xki<string> usedColumnNames = new Xki<string>();
    
    private bool disableDbGenerated = false;
  }
}
