/*
 * Generates an .rsd schema file from a SOQL query. Iu requires the Location connection property,
 * runs the query cut to LIMIT 1 through kgd, and reads columnNames, which jN fills from the
 * returned node. It then writes an info block declaring each column as a string of size 2000 and a
 * script that calls salesforceadoExecuteSOQL and maps each column. It saves the file as
 * TableName.rsd under Location and reports result, schemafile and a summary row.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
namespace rfo150e {
internal
class kyS : kyT, aT, yf
{
    /// <summary>
    /// Filled by jN during the fW call in Iu; the order in which names are added is the column
    /// order in the file.
    /// </summary>
    private klh<string> columnNames = new klh<string>();

    public
    void Iu(kfZ context)
    {
        d(context);

        kWS service=(kWS)context.OE("language.service");
        kVh connection=service.OC("_connection");
        string tableName=context.Oa("TableName");
        string soql=context.Oa("SOQL");
        string location=connection.GetAttr("Location");
        
        if( kIh.ap(location))
            throw new kTZ("Please set the Location connection string property. "
                          + "The Location is the folder where schema files are "
                          + "created; it must be specified to define new schemas.");

        // Everything after the last 'limit' is replaced. For 'SELECT Id FROM Account LIMIT 50' the
        // match is at 23, giving 'SELECT Id FROM Account ' followed by ' LIMIT 1'. A match at
        // index 0 leaves the query whole.
        int limitIndex=soql.ToLower().LastIndexOf("limit");
        l.SetAttr("query", ((limitIndex>0) ? klu.S(soql,0,limitIndex) : soql)+" LIMIT 1");
        L.Clear();
        context.fW(new kgd(), l, this);

        // An empty first row yields no columns, so no schema can be written.
        if( columnNames.V() < 1)
            throw new knh("500","No results returned. Cannot build schema file.");

        string description=context.Oa("TableDescription");
        if( description == null || description.Equals(""))
            description = "A view for a predefined SOQL query.";
        if( !location.EndsWith(klk.n()))
            location = location + klk.n();

        // The resolved file path must start with the resolved Location plus a trailing separator,
        // compared ignoring case. A TableName such as ../other resolves outside the folder and
        // throws. The added separator keeps a sibling folder that shares the prefix from passing.
        string baseFolder = Path.GetFullPath(location);
        if( !baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            baseFolder = baseFolder + Path.DirectorySeparatorChar;
        location = location + tableName + ".rsd";
        if( !Path.GetFullPath(location).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            throw new kTZ("The TableName must name a schema file inside the Location folder.");

        // Table name and description are XML-escaped because they go inside single-quoted
        // attributes.
        string tableNameXml = SecurityElement.Escape(tableName);
        kMk schema = new kMk();
        schema.sm("");
        schema.sm("  <rsb:info title='"+tableNameXml+"' desc='"+SecurityElement.Escape(description)+"'>\n");
        schema.sm("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
        for( int index=0; index<columnNames.V(); index++)
        {
            schema.sm("    <attr name='"+columnNames.r(index)+"' xs:type='string' columnsize='2000' />\n");
        }

        schema.sm("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
        schema.sm("  </rsb:info>\n\n");

        schema.sm("  <rsb:set attr='BatchSize' value='500'/>\n");
        schema.sm("  <rsb:set attr='Query' value='"+kIh.an(soql)+"'/>\n\n");
        schema.sm("  <rsb:script method='GET'>\n  <rsb:set attr='table' value='"+tableNameXml+"'/>\n");
        schema.sm("    <rsb:call op='salesforceadoExecuteSOQL' output='out'>\n");
        schema.sm("      <!-- You can modify the names of the fields here.  The attr name must match the values in the rsb:info block.  Do not modify the names in the value attribute. -->\n");

        for( int index=0; index<columnNames.V(); index++)
        {
            // Each column is set from the same-named field of the call output, so these names must
            // agree with the attrs declared above.
            schema.sm("      <rsb:set attr='"+columnNames.r(index)+"'  value=\"["+columnNames.r(index)+" | def('')]\" />\n");
        }

        schema.sm("      <rsb:push/>\n");
        schema.sm("    </rsb:call>\n");
        schema.sm("\n  </rsb:script>\n");

        schema.sm("</rsb:script>");
        
        kIh.b(context, schema.ToString(), location, false);
        context.Ya("result","success");
        context.Ya("schemafile", location);
        context.Yx("Schema: "+tableName+".rsd", "The schema "+location+" was created.");
    }

    public
    string Lu()
    {
        kMk info = new kMk();
        info.sm("<rsb:info title='CreateTableSchema' desc='Creates a schema file for the specified SOQL query.'>");
        info.sm("<input name='TableName'       desc='The name of the table for which to create a schema.' required='True'/>");
        info.sm("<input name='SOQL'             desc='The SOQL query to issue to Salesforce.' required='True'/>");
        info.sm("<input name='TableDescription' desc='An optional description of the table.'/>");
        info.sm("<output name='Result'          desc='Returns Success or Failure.'/>");
        info.sm("<output name='SchemaFile'      desc='The generated schema file.'/>");
        info.sm("</rsb:info>");

        string result=info.ToString();
        return result;
    }

    /// <summary>
    /// Keeps only sf:-prefixed child names, skipping those ending in querylocator, totalrecords,
    /// done or _size, and keeps the part after the prefix.
    /// </summary>
    public
    void jN(kVh item)
    {
        kno node=((kVJ)item).o();
        klV children=node.e();
        klf iterator=kIh.hh(children);

        while( iterator.OG() )
        {
            string name = iterator.Oh().ToString();

            if( name.StartsWith("sf:") && 
                !name.EndsWith("querylocator") && 
                !name.EndsWith("totalrecords") && 
                !name.EndsWith("done") &&
                !name.EndsWith("_size"))
            {
                name = klu.Lx(name,"sf:".Length);
                // A name holding _records_ is collapsed at its first occurrence. In
                // Owner_records_Name it sits at 5, so Owner_ is kept and the text from 14, Name,
                // is appended, giving Owner_Name.
                if( name.ToLower().Contains("_records_"))
                {
                    int recordsIndex = name.IndexOf("_records_");
                    columnNames.Add(klu.S(name,0,recordsIndex+1)+klu.Lx(name,recordsIndex+"_records_".Length));
                } 
                else
                {
                    columnNames.Add(name);
                }
            }
        }
    }
}
}
