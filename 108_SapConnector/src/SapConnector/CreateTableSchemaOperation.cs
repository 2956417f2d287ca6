/*
 * Generates an .rsd schema file for an SAP table. Execute calls the RFC function
 * DDIF_FIELDINFO_GET for the named table and passes this object as the header applier. ApplyHeader
 * turns each DFIES_TAB result cell into a property of one FieldDescriptor per row, kept in fields.
 * Execute then writes one attr element per field, with its type, size, key flag and a derived
 * initial value, and adds a script block that reads the table. It reports the result, file path
 * and column count, and resets fields before the RFC call so only this call's rows are counted.
 */
using System;
using System.Text;
		
namespace SapConnector
{
internal class CreateTableSchemaOperation : SapValueFormatter, IOperation , IHeaderApplier
{
    ActionContext context = null;
    /// <summary>
    /// GetOrCreateField appends when an index is past the end, so list positions match row numbers
    /// when rows arrive in order from 0.
    /// </summary>
    private CookieList fields = new CookieList();
    /// <summary>
    /// Row whose cells ApplyHeader is assigning; its value persists between ApplyHeader calls.
    /// </summary>
    private int currentRow = 0;
    
    public string BuildDescription()
    {
        StringBuilder description = new StringBuilder();
        description.Append("<rsb:info" + "                     " + "\t" + "desc='Creates the schema for the tables at the location specified by the Location connection string property.'>");
        description.Append("<input name='Table'           \t" + "desc='The name of the table to create the schemas for.' />");
        description.Append("<input name='TableDescription' " + "desc='An optional description of the table.'/>");
        description.Append("<output name='Result' \t\t\t  " + "desc='Returns Success or Failure.'/>");
        description.Append("<output name='SchemaFile' \t\t" + "desc='The generated schema file.'/>");
        description.Append("<output name='Columns' \t\t  " + "desc='The number of columns found.'/>");
        description.Append("</rsb:info>");
        return description.ToString();
    }

    public void Execute(ActionContext actionContext)
    {
        context = actionContext;
        IAttributeRow input = actionContext.HH();
        HttpUtil.J(actionContext.Ha(), input, false);
        ConnectionAttributes.CopyConnectionAttributes(actionContext, input);
        string table = actionContext.Sr("table");
        input.SetAttr("param:tabname", table);
        input.SetAttr("Function", "DDIF_FIELDINFO_GET");
        fields = new CookieList();
        string location = ConnectionAttributes.GetLocation(actionContext);
        if (HttpUtil.AK(location))
        {
            throw MessageCatalog.CreateException("Create Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
        }
        ((IOperationRunner)actionContext).jb(new RfcFunctionCaller(), input, this);
        string tableDescription = context.Sr("TableDescription");
        // A null or empty description becomes 'The SAP table ' plus the name, e.g. 'The SAP table
        // ZT1' for table ZT1.
        if ((tableDescription == null) || tableDescription.Equals(""))
        {
            tableDescription = "The SAP table " + table;
        }
        // The PathHelper.P string is added only when it is missing, so it sits once between the
        // folder and the file name.
        if (!location.EndsWith(PathHelper.P()))
        {
            location = location + PathHelper.P();
        }
        string schemaName = HttpUtil.Am(table);
        if (schemaName.StartsWith("_"))
        {
            schemaName = StringUtil.m(schemaName, 1);
        }
        string fileName = schemaName + ".rsd";
        location = location + fileName;
        bool useOutputLength = false;
        // Output lengths apply only when HttpUtil.AK is false for the read-table function and that
        // function is not RFC_READ_TABLE.
        if (!(HttpUtil.AK(ConnectionAttributes.GetReadTableFunction(actionContext)) || ConnectionAttributes.GetReadTableFunction(actionContext).Equals("RFC_READ_TABLE")))
        {
            useOutputLength = true;
        }
        TextBuffer schema = new TextBuffer();
        schema.Sy("");
        schema.Sy("  <rsb:info title=\"" + schemaName + "\" description=\"" + HttpUtil.AJ(tableDescription) + ".\">\n\n");
        // Attribute fragments start with a closing quote because they are spliced in after an
        // attribute value that is still open.
        string sizeAttributes = "";
        bool headerWritten = false;
        for (int i = 0; i < fields.m(); ++i)
        {
            string keyAttribute = "";
            SapValueFormatter.FieldDescriptor field = ((SapValueFormatter.FieldDescriptor)fields.x(i));
            string typeName = field.GetClrType();
            int columnSize = field.DisplayLength;
            // Size is DisplayLength (from INTLEN) by default. It is MaxLength (from OUTPUTLEN)
            // when output lengths apply and the ABAP type is not s or b, and otherwise
            // InternalLength (from LENG) for types C and N. For example, a C field with LENG 10
            // and no output lengths gets columnsize 10.
            if (useOutputLength && !field.AbapType.Equals("s") && !field.AbapType.Equals("b"))
            {
                columnSize = field.MaxLength;
            }
            else
                if (field.AbapType.Equals("C") || field.AbapType.Equals("N"))
            {
                columnSize = field.InternalLength;
            }

            // Strings carry columnsize only; int, double and decimal also get a scale from
            // GetPrecision; other types get neither.
            if (typeName.Equals("string"))
            {
                sizeAttributes = "' columnsize='" + (columnSize);
            }
            else
                if ("int".Equals(field.GetClrType()) || "double".Equals(field.GetClrType()) || "decimal".Equals(field.GetClrType()))
            {
                sizeAttributes = "' columnsize='" + (columnSize) + "' scale='" + (field.GetPrecision()) + "";
            }
            else
                sizeAttributes = "";
            if (field.IsKey)
            {
                keyAttribute = "' key='true";
            }
            else
            {
                // The rows@next paging input is written once, just before the first non-key
                // field's attr, so key columns listed earlier stay above it.
                if (!headerWritten)
                {
                    schema.Sy("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SAP.'/>\n\n\n");
                    schema.Sy("    <!--You may add to or remove from the columns below.-->\n");
                    headerWritten = true;
                }
            }
            string initialValue = "";
            if (!field.IsKey)
            {
                // Only non-key fields get an initial value. QUAN and DEC start from 0 and gain a
                // point plus one zero per decimal: precision 3 yields 0.0, then 0.00, then 0.000
                // across the loop, while precision 0 leaves 0.
                if (field.DataElement.Equals("QUAN") || field.DataElement.Equals("DEC"))
                {
                    initialValue = "0";
                    for (int digit = 0; digit < field.GetPrecision(); ++digit)
                    {
                        if (digit == 0)
                        {
                            initialValue = initialValue + ".";
                        }
                        initialValue = initialValue + "0";
                    }
                }
                else
                    if (field.GetClrType().Equals("int"))
                {
                    initialValue = initialValue + "0";
                }
                else
                    if (field.DataElement.Equals("TIMS"))
                {
                    initialValue = "000000";
                }
                else
                    if (field.DataElement.Equals("DATS"))
                {
                    initialValue = "00000000";
                }
                else
                    if (field.AbapType.Equals("N") || field.AbapType.Equals("P") || field.AbapType.Equals("N") || field.AbapType.Equals("X") || field.AbapType.Equals("D") || field.AbapType.Equals("T"))
                {
                    int length = field.InternalLength;
                    if (useOutputLength)
                    {
                        length = field.MaxLength;
                    }
                    for (int position = 0; position < length; ++position)
                    {
                        initialValue = initialValue + "0";
                    }
                }
                else
                    if (field.AbapType.Equals("C"))
                {
                    int length = field.InternalLength;
                    if (useOutputLength)
                    {
                        length = field.MaxLength;
                    }
                    for (int position = 0; position < length; ++position)
                    {
                        initialValue = initialValue + " ";
                    }
                }
                else
                    if (field.AbapType.Equals("F"))
                {
                    initialValue = "0.000000000E+00";
                }
            }
            // The fragment leaves the initialvalue quote open; the closing quote comes from the
            // final '/> of the attr element.
            string otherAttributes = "' other:datatype='" + field.DataElement + "' other:abaptype='" + field.AbapType + "' other:leng='" + field.InternalLength + "' other:outputlen='" + field.MaxLength + "' other:initialvalue='" + initialValue;
            // Title is set only when StripInvalidChars changed FIELDNAME, and is then written as
            // properties. The description is FIELDTEXT passed through HttpUtil.AJ, or the field
            // name when FIELDTEXT is empty.
            if (field.Title == null)
            {
                schema.Sy("    <attr name='" + field.Name + "' xs:type='" + field.GetClrType() + sizeAttributes + keyAttribute + "' description='" + (field.Reference.Equals("") ? field.Name : HttpUtil.AJ(field.Reference)) + "' readonly='true" + otherAttributes + "'/>\n");
            }
            else
            {
                schema.Sy("    <attr name='" + field.Name + "' xs:type='" + field.GetClrType() + sizeAttributes + keyAttribute + "' description='" + (field.Reference.Equals("") ? field.Name : HttpUtil.AJ(field.Reference)) + "' properties='" + field.Title + "' readonly='true" + otherAttributes + "'/>\n");
            }
        }
        // When every field is a key, rows@next is written after the columns instead.
        if (!headerWritten)
        {
            schema.Sy("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SAP.'/>\n");
        }
        schema.Sy("  </rsb:info>\n\n\n\n");
        schema.Sy("<rsb:script method='GET'>\n  <rsb:set attr='table' value='" + table.ToUpper() + "'/>\n");
        schema.Sy("  <rsb:call op='sapadoRFCGetTable'>\n");
        schema.Sy("    <rsb:push/>\n");
        schema.Sy("  </rsb:call>\n");
        schema.Sy("\n</rsb:script>\n\n\n");
        schema.Sy("</rsb:script>");
        HttpUtil.G(context, schema.ToString(), fileName, false);
        context.au("result", "success");
        context.au("schemafile", location);
        context.au("columns", "" + (fields.m()));
        context.aD("Schema: " + table + ".rsd", "The schema " + location + " was created.");
    }

    public void ApplyHeader(IAttributeRow header){
	  // Only DFIES_TAB headers are used; each carries a Row number and parallel Name and Value
	  // lists with one entry per DFIES column.
	  if (!HttpUtil.AK(header.GetAttr("Table")) && "DFIES_TAB".Equals(header.GetAttr("Table")))
	  {
          for (int i = 0; i < header.GetAttrCount("Name"); ++i)
          {
              // When the header's Row differs from currentRow, the else branch adopts it and
              // decrements i so the same cell is retried. For example, with currentRow 0 a Row 1
              // header first sets currentRow to 1, then reprocesses index 0 into descriptor 1.
              if (HttpUtil.Av(header.GetAttr("Row")) == currentRow)
              {
                if ("FIELDNAME".Equals(header.GetAttr("Name", i)))
                {
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    string rawName = header.GetAttr("Value", i);
				    string name = SapValueFormatter.StripInvalidChars(rawName);
				    string title = null;
				    if (!rawName.Equals(name))
				    {
					  title = rawName;
				    }
				    field.Name = name;
				    field.Title = title;
				}

				// INTLEN, LENG and OUTPUTLEN feed the three lengths Execute chooses between;
				// DECIMALS is stored as text in Length.
				if ("INTLEN".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    field.DisplayLength = HttpUtil.Av(header.GetAttr("Value", i));
				}

				if ("LENG".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    field.InternalLength = HttpUtil.Av(header.GetAttr("Value", i));
				}

				if ("OUTPUTLEN".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    field.MaxLength = HttpUtil.Av(header.GetAttr("Value", i));
				}

				if ("INTTYPE".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    field.AbapType = header.GetAttr("Value", i);
				}

				if ("DATATYPE".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    field.DataElement = header.GetAttr("Value", i);
				}

				if ("FIELDTEXT".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    field.Reference = header.GetAttr("Value", i);
				}

				if ("DECIMALS".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    field.Length = header.GetAttr("Value", i);
				}

				if ("KEYFLAG".Equals(header.GetAttr("Name", i)))
				{
                    SapValueFormatter.FieldDescriptor field = GetOrCreateField(currentRow);
				    // Only the exact value X marks a key; any other value clears the flag.
				    if (header.GetAttr("Value", i).Equals("X"))
				    {
					  field.IsKey = true;
				    }
				    else
				    {
					  field.IsKey = false;
				    }
				}
			}
			  else
			  {
				  currentRow = HttpUtil.Av(header.GetAttr("Row"));
				  i--;
			  }
		  }
	  }
    }

    /// <summary>
    /// Returns the descriptor at index or appends one new descriptor; an index more than one past
    /// the end still gets that appended item at the list's end.
    /// </summary>
    private SapValueFormatter.FieldDescriptor GetOrCreateField(int index){
	  SapValueFormatter.FieldDescriptor field;
	  if (fields.m() > index)
	  {
        field = (SapValueFormatter.FieldDescriptor) fields.x(index);
	  }
	  else
	  {
		  field = new SapValueFormatter.FieldDescriptor();
          fields.Add(field);
	  }
	  return field;
    }
}
}
