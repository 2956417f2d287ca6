/*
 * Reports column metadata for a Salesforce object. Iu saves the context and connection, sets
 * objectname and fieldname on l, and runs kgJ through input.E. Each field that comes back reaches
 * jN, which writes one column's attributes into the saved context and commits them with Yx, so jN
 * depends on Iu having stored context, connection and tableName first. After the real fields, a
 * pseudocolumns setting of exactly *=* adds the SOQL and ExternalIdColumn pseudo columns the same
 * way.
 */
using System;
using System.Linq;
namespace rfo150e {
internal
class kyZ : kyT, aT, yf
{
    /// <summary>
    /// Set by Iu so the jN callbacks write their columns into the same context.
    /// </summary>
    private kfZ context;

    public
    string Lu()
    {
        string result = "";
        return result;
    }

    private string tableName = "";
    private kVh connection = null;
    public
    void Iu(kfZ input)
    {
        context = input;
        kWS service=(kWS)input.OE("language.service");
        this.connection=service.OC("_connection");
        d(input);
        tableName = input.Oa("tableName");
        // Lowercased so the comparison with site in jN matches any casing.
        tableName = tableName != null ? tableName.ToLower() : tableName;
        string columnName = input.Oa("ColumnName");

        l.SetAttr("objectname", tableName);
        l.SetAttr("fieldname", columnName);
        input.E(new kgJ(), l, this, input.OY());

        string pseudoColumns = this.connection.GetAttr("pseudocolumns");
        // Each pseudo column is a run of Ya calls followed by Yx, which commits the row; the
        // second run reuses the same attribute names.
        if( pseudoColumns != null && pseudoColumns.Equals("*=*"))
        {
            input.Ya("ColumnName", "SOQL");
            input.Ya("IsKey", "false");
            input.Ya("IsNullable", "false");
            input.Ya("ColumnSize", "2000");
            input.Ya("NumericScale", "0");
            input.Ya("SystemDataType", "String");
            input.Ya("IsPseudoColumn", "true");
            input.Ya("IsReadOnly", "false");
            input.Ya("Description", "Specifies the SOQL query to execute against the Salesforce servers. "+
                "If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
            input.Yx("SOQL", "SQOL");
            input.Ya("ColumnName", "ExternalIdColumn");
            input.Ya("IsKey", "false");
            input.Ya("IsNullable", "false");
            input.Ya("ColumnSize", "2000");
            input.Ya("NumericScale", "0");
            input.Ya("SystemDataType", "String");
            input.Ya("IsPseudoColumn", "true");
            input.Ya("IsReadOnly", "false");
            input.Ya("Description", "Specifies the external Id column to use if performing an insert. " +
                "If this value is specified, upsert will be used when the INSERT command is called.");
            input.Yx("ExternalIdColumn", "ExternalIdColumn");
        }
    }

    public
    void jN(kVh field)
    {
        // Clears the attributes left by the previous field, so values it set, such as picklist
        // entries or references, do not carry into this one.
        context.Of().ClearAttrs((string[])null);

        context.Ya("relationshipnames", field.GetAttr("relationshipnames"));
        context.Ya("childtableRelatedFields", field.GetAttr("childtableRelatedFields"));
        context.Ya("childtables", field.GetAttr("childtables"));

        string name=field.GetAttr("name");
        if( klu.Lv(name,"ID"))
            context.Ya("iskey","true");
        else
            context.Ya("iskey","false");

        context.Ya("columnname", name);

        int referenceCount = field.GetAttrCount("referenceto");
        string referenceTo="";
        // Joins every referenceto value with commas, so Account and Contact give Account,Contact.
        // Only a single target yields references, as Account.Id; several targets or none leave
        // references empty.
        for( int index=0; index<referenceCount; index++ )
        {
            if( index > 0 )
                referenceTo = referenceTo + ",";
            referenceTo += field.GetAttr("referenceto",index);
        }

        context.Ya("referenceto",referenceTo);
        if( referenceTo.Length > 0 && referenceTo.IndexOf(",")==-1 )
        {
            referenceTo = referenceTo+".Id";
            context.Ya("references",referenceTo);
        } else{
            context.Ya("references","");
        }
        
        string relationshipName = field.GetAttr("relationshipname");
        if( relationshipName == null ) relationshipName = "";
        context.Ya("relationshipName",relationshipName);
        string soapType=field.GetAttr("soaptype");
		string type=field.GetAttr("type");

        // Returning here skips Yx, so address fields are not listed as columns at all.
        if( klu.Lv(type,"address") ) // address complex type is not supported
            return;

        context.Ya("int_DSType",soapType);
        context.Ya("numericscale","0");
		context.Ya("isdbgenerated",""+kIh.Z(field.GetAttr("defaultedOnCreate"),false));

        // Picklist entries are written by index, with four attributes for each
        // picklistvalues_value entry.
        int picklistCount = field.GetAttrCount("picklistvalues_value");
        for( int index=0; index<picklistCount; index++ )
        {
            context.fR("picklist_isactive",field.GetAttr("picklistvalues_active",index),index);
            context.fR("picklist_isdefault",field.GetAttr("picklistvalues_defaultvalue",index),index);
            context.fR("picklist_label",field.GetAttr("picklistvalues_label",index),index);
            context.fR("picklist_value",field.GetAttr("picklistvalues_value",index),index);
        }

        // A connection-level columnsize replaces each field's length, but the double and int
        // branches below overwrite it again with precision or digits.
        string columnSize=this.connection.GetAttr("columnsize");
        if( columnSize!= null && !columnSize.Equals("") ) 
            context.Ya("columnsize",columnSize);
        else
        	context.Ya("columnsize",field.GetAttr("length"));

        // Both xsd:date and xsd:datetime map to systemdatatype datetime while datatype keeps them
        // apart; any soap type not matched falls back to string.
        if( klu.Lv(soapType,"xsd:double") )
        {
            context.Ya("systemdatatype","double");
            context.Ya("datatype","double");
            context.Ya("columnsize",field.GetAttr("precision"));
			context.Ya("numericscale",field.GetAttr("scale"));
        } 
        else if( klu.Lv(soapType,"xsd:boolean") )
        {
            context.Ya("systemdatatype","boolean");
			context.Ya("datatype","boolean");
        }
        else if( klu.Lv(soapType,"xsd:int") )
        {
            context.Ya("systemdatatype","int");
            context.Ya("datatype","int");
            context.Ya("columnsize",field.GetAttr("digits"));
			context.Ya("numericscale",field.GetAttr("scale"));
        }
        else if( klu.Lv(soapType,"xsd:date") )
        {
            context.Ya("systemdatatype","datetime");
			context.Ya("datatype","date");
        }
        else if( klu.Lv(soapType,"xsd:datetime") )
        {
            context.Ya("systemdatatype","datetime");
			context.Ya("datatype","datetime");
        }
        else
        {
            context.Ya("systemdatatype","string");
			context.Ya("datatype","string");
        }

        string updatable=field.GetAttr("updatable");
        string nillable=field.GetAttr("nillable");
        string createable=field.GetAttr("createable");

        // A field is writable if it is either updatable or createable, and read-only only when
        // neither is true.
        if( updatable != null && klu.Lv(updatable,"true"))
        {
            context.Ya("isreadonly","false");
        }
        else if( createable != null && klu.Lv(createable,"true"))
        {
            context.Ya("isreadonly","false");
        }
        else{
            context.Ya("isreadonly","true");
        }

        if( nillable != null && klu.Lv(nillable,"true"))
        {
            context.Ya("isnullable","true");
        }else{
            context.Ya("isnullable","false");
        }

        string description = kuk.e("Label {0} corresponds to this field.",field.GetAttr("label"));
        context.Ya("description",description);

        // Runs after the general mapping so these two site fields end as double with size 10 and
        // scale 2, whatever their soap type.
        if( tableName.Equals("site") )
        {
            if(name.ToLower().Equals("dailybandwidthused")|| name.ToLower().Equals("dailyrequesttimeused"))
            {
                context.Ya("systemdatatype","double");
                context.Ya("datatype","double");
                context.Ya("columnsize","10");
                context.Ya("numericscale","2");
            }
        }

        // Commits the column under its own name once all its attributes are set.
        context.Yx(name,name);
    }
}
}
