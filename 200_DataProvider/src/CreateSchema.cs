using System;

namespace DataProvider{
  internal class CreateSchemaOperation:IIdentified{
		protected internal ConnectionContext connection;
		protected internal RequestContext request;
		protected internal ColumnKey table;
		
		public string GetIdentifier(){
      string ret=@"<rsb:info title=""CreateSchema"" desc=""Creates a schema file for the specified table."">
  <input name=""TableName""       desc=""The name of the table."" required=""True""/>
  <input name=""FileName""        desc=""The full file path and name of the schema to generate. If not set the FileData output is used instead."" />
  <input name=""FileStream""      desc=""OutputStream to write the created schema.""  streamoutput=""true""  />
  <input name=""SimplifyNames""   desc=""Whether to output simple names for columns or not. Default is to simplify."">
  <input name=""GetOp""           desc=""The name of the op used for executing a get.""/>
  <input name=""PostOp""          desc=""The name of the op used for executing an insert.""/>
  <input name=""MergeOp""         desc=""The name of the op used for executing an update.""/>
  <input name=""DeleteOp""        desc=""The name of the op used for executing a delete.""/>
  <input name=""GetDeletedOp""    desc=""The name of the op used for executing a getdeleted.""/>
  <output name=""Result""         desc=""Returns Success or Failure.""/>
  <output name=""FileData""       desc=""The generated schema encoded in base64. Only returned if FileName is not set.""/>
</rsb:info>";
      return ret;
    }

    public virtual void Accept(RequestContext request){
      this.request=request; connection=((ConnectionContext) request.Lk("connection"));
      connection.CheckConstraintAllowed("createschema","CreateSchema");
      String fileName=request.La("FileName");
      // Writing to disk needs the extra diskio permission, on top of createschema.
      if(!StringUtil.vO(fileName)){
        connection.CheckConstraintAllowed("diskio","CreateSchema");
      }
      DataStream outStream=((DataStream) request.Lk("stream:FileStream"));
      SqlBuilder sb=new SqlBuilder();
      BuildSchema(sb);
      
      String data=sb.ToString();
      // The output goes to exactly one target. A file name wins over the stream, and the base64
      // FileData output is used only when neither is given.
      if(!StringUtil.vO(fileName)){
        // The .rsd extension is appended unless the name already ends with it. For example,
        // "Orders" becomes "Orders.rsd".
        if(!StringUtil.tr(fileName,".rsd",true)){
          fileName+=".rsd";
        }
        SecureFile.WriteAllTextUtf8(request,data,fileName,2,false);
      }else if(outStream!=null){
        try{
          outStream.LR(StringUtil.xI(data));
        }catch(System.IO.IOException ex){
          // I/O failures on the stream are reported as a 500 error.
          throw new DetailedException("500",StringUtil.xB(ex));
        }finally{
          try{
            // The stream is always closed. A failure while closing it is swallowed so it cannot
            // replace the result or an earlier error.
            outStream.Oe();
          }catch(System.Exception){
            ;
          }
        }
      }else{
        request.hS("filedata",StringUtil.IO(data));
      }
      // Result is set only after the output has been written. Any throw above leaves it unset.
      request.hS("result","success");
      request.Oh();
    }

		protected internal virtual void BuildSchema(SqlBuilder buf){

      string catalog=StringUtil.tQ(this.request.La("CatalogName"),null);
      string schema=StringUtil.tQ(this.request.La("SchemaName"),null);
      string table=this.request.La("TableName");
      try{
        // This option is switched on only while the table and columns are looked up, and switched
        // back off afterwards. Failures to set it are ignored so schema generation still goes
        // ahead.
        this.connection.SetConnectionOption("_ignore_generateschemafiles","true");
      }catch(System.Exception ex){
        //ignore
      }
      this.table=this.GetTable(catalog,schema,table);
      // The table title comes from the output file name when one is given. For any other case, or
      // when ApplyFileName throws, the looked-up table is kept.
      this.table=this.ApplyFileName(this.table,this.request.La("FileName"));
      ConnectionSettings5[] columns=this.GetColumns(catalog,schema,table);
      try{
        this.connection.SetConnectionOption("_ignore_generateschemafiles","false");
      }catch(System.Exception ex){
        //ignore
      }


      buf.NM(@"<api:script xmlns:api=""http://apiscript.com/ns?v1"" xmlns:xs=""http://www.evdefen.com/ns/rsbscript/2"" xmlns:other=""http://apiscript.com/ns?v1"">
");
      this.WriteInfo(buf,this.table,columns);
      this.WriteAttributes(buf);//additional content.
      this.WriteOperation(buf,"GET",this.request.La("GetOp"),this.table);
      this.WriteOperation(buf,"POST",this.request.La("PostOp"),this.table);
      this.WriteOperation(buf,"MERGE",this.request.La("MergeOp"),this.table);
      this.WriteOperation(buf,"DELETE",this.request.La("DeleteOp"),this.table);
      this.WriteOperation(buf,"GETDELETED",this.request.La("GetDeletedOp"),this.table);
      buf.NM(@"</api:script>");
    }

    protected internal virtual void WriteOperation(SqlBuilder mid,String method,String op,ColumnKey schema){
      // For a VIEW, only the GET block is written.
      if(StringUtil.tA(schema.GetColumn(),"VIEW")&&!StringUtil.tA("GET",method)){//views do not support insert/update/delete
        return;
      }
      // FormatScriptElement returns an empty string when no op name is given, so operations
      // without an op add nothing.
      mid.NM(FormatScriptElement(method,op));
    }

    protected internal virtual void WriteAttributes(SqlBuilder buf){
      AttributeCollection2 attrs=this.request.OQ();
      // Request inputs prefixed "rsdattr:" are added as table-level attributes, with the prefix
      // removed.
      string[] names=this.request.OR().LZ("rsdattr:*");
      for(int n=0,list_Count=names.Length;n<list_Count;n++){
        string n_string=names[n];
        attrs.XP(StringSlicer.j(n_string,"rsdattr:".Length),this.request.La(n_string));
      }
      if(attrs!=null){
        names=attrs.Ot();
        for(int n=0,list_Count=names.Length;n<list_Count;n++){
          string n_string=names[n];
          // If reading the value throws a DetailedException, the literal text NULL is written
          // instead.
          string val="NULL";
          try{
            val=attrs.Lf(n_string);
          }catch(DetailedException){
            //just use NULL
          }
          val=EscapeValue(val);
          buf.NM("  <api:set attr=\"").NM(StringUtil.tk(n_string,false,true)).NM("\" value=\"").NM(val).NM("\" />\r\n");
        }
      }
    }

    protected internal virtual void WriteInfo(SqlBuilder sb,ColumnKey schema,ConnectionSettings5[] columns){
      // Simple names are used only when both the SimplifyNames input and the UseSimpleNames
      // connection option allow them. Both default to true.
      bool simpleNames=StringUtil.tX(this.request.La("SimplifyNames"),true);
      if(simpleNames){
        simpleNames=StringUtil.tX(this.connection.GetConnectionOption("UseSimpleNames"),true);
      }

      string catalog=this.FormatName(simpleNames,schema.GetCatalog(),true,false,false);
      string tp=this.FormatName(simpleNames,schema.GetSchema(),false,true,false);
      string tableName=this.FormatName(simpleNames,schema.GetTable(),false,false,true);

      sb.NM("  <api:info title=\""+tableName+"\" ");
      if(!StringUtil.vO(catalog)){
        sb.NM("other:catalog=\""+catalog+"\" ");
      }
      if(!StringUtil.vO(tp)){
        sb.NM("other:schema=\""+tp+"\" ");
      }

      SqlBuilder extraInfo=new SqlBuilder();
      WriteOtherAttributes(schema,extraInfo);
      // A separating space is appended only when other: attributes were written, before the
      // version attribute.
      if(extraInfo.I()>0){
        extraInfo.NM(" ");//end
      }

      extraInfo.NM(" other:version=\"").NM("20").NM("\"");
      sb.NM("description=\""+StringUtil.vt(StringUtil.vt(schema.GetCollation()))+"\"" + extraInfo.ToString()+">\r\n");


      ConnectionProperties<string,int> skipColumns=new ConnectionProperties<string,int>();

      RecordList2<ConnectionProperties<string,string>> skip2=new RecordList2<ConnectionProperties<string,string>>();
      RecordList2<ConnectionProperties<string,string>> skip=new RecordList2<ConnectionProperties<string,string>>();

      foreach(ConnectionSettings5 c in columns){
        bool isPsuedo=false;
        try{
          // Any failure while reading the flag leaves the column treated as an ordinary column.
          isPsuedo=StringUtil.tX(c.ResolveName("IsPseudoColumn"),false);
        }catch(System.Exception ex){}
        // Pseudo columns are kept apart and written after a blank line as input elements. Ordinary
        // columns are written first as attr elements.
        if(isPsuedo){
          skip2.Add(BuildColumnAttributes(skipColumns,c,this.table.GetColumn(),simpleNames));
        }else{
          skip.Add(BuildColumnAttributes(skipColumns,c,this.table.GetColumn(),simpleNames));
        }
      }
      // This list fixes the order attributes appear in on every column line.
      RecordList2<string> sortedColsToPrint=new RecordList2<string>();
      sortedColsToPrint.Add("name");
      sortedColsToPrint.Add("xs:type");
      sortedColsToPrint.Add("key");
      sortedColsToPrint.Add("isrequired");
      sortedColsToPrint.Add("columnsize");
      sortedColsToPrint.Add("precision");
      sortedColsToPrint.Add("scale");
      sortedColsToPrint.Add("readonly");
      sortedColsToPrint.Add("references");
      sortedColsToPrint.Add("description");
      sortedColsToPrint.Add("isnullable");
      // Any other: attribute names collected from the columns are appended after the fixed order,
      // so they print last and each appears only once.
      string[] possibleColNames=StringUtil.SI(skipColumns);
      foreach(string eColName in possibleColNames){
        if(!sortedColsToPrint.Contains(eColName)){
          sortedColsToPrint.Add(eColName);
        }
      }
      int indentSize=2+1;
      for(int n=0;n<skip.Length();n++){
        sb.NM(FormatColumnLine(indentSize,skipColumns,sortedColsToPrint,skip.GetAt(n),false));
      }
      if(skip2.Length()>0){
        sb.NM("\r\n");
        for(int n=0;n<skip2.Length();n++){
          sb.NM(FormatColumnLine(indentSize,skipColumns,sortedColsToPrint,skip2.GetAt(n),true));
        }
      }
      sb.NM("  </api:info>\r\n\r\n");
    }


    protected internal static void WriteOtherAttributes(ColumnKey schema,SqlBuilder buf){
      // Clears the buffer before the table's other: attributes are appended; each one starts with
      // its own space.
      buf.W(0);
      string[] attkeys=StringUtil.Iu(schema.GetNames());

      foreach(string attkey in attkeys){
        // The prefix test ignores case, and the key is written in lower case.
        if(attkey.ToLower().StartsWith("other:")){
          string v=schema.ResolveName(attkey);
          buf.NM(" "+attkey.ToLower()+"=\"" + StringUtil.vt(v)+"\"");
        }
      }

    }


    /*
    * Adds the name and value pair to skipColumns (used for aligning values when pretty printing).
    * Also add the name=valueStr pair to tokeepcolumns.
    */
    private static void AddAttribute(ConnectionProperties<string,int> skipColumns, ConnectionProperties<string,string> tokeepcolumns, String name, String value, bool wrapValueWithQuotes){
      // Name, xs:type, description and other: attributes are always written, even when empty.
      // Other attributes are dropped when their value is empty, so they get no entry in the width
      // map unless some other column has them.
      if(value.Length>0 || wrapValueWithQuotes){
        value= EscapeValue(value);
        string valueStr=name+"=\""+value+"\"";
        // Widths are tracked across every column before any line is printed, so all lines must be
        // built before FormatColumnLine runs.
        TrackWidth(skipColumns, name, valueStr);
        tokeepcolumns.I(name,valueStr);
      }
    }

    /*
    * Adds the name and value pair to skipColumns (used for aligning values when pretty printing).
    */
    private static void TrackWidth(ConnectionProperties<string,int> skipColumns, String name, String value){
      int maxValueSize=0; //the number of spaces we need to pad to at least
      if(skipColumns.ContainsKey(name)){
        maxValueSize=skipColumns.j(name);
      }
      // Keeps the longest name="value" text seen so far. For example, lengths 10 then 7 leave 10.
      skipColumns.I(name,Math.Max((value).Length,maxValueSize));
    }

    /*
    * Returns a mapping between names and values so that the column Names Values can be aligned when pretty printing.
    * (no padding for future/unused columns)
    *
    * skipColumns: a mapping between name and the maxValue length. Updated to be sure what we are currently printing has a proper count in the mapping.
    * c: the column to print.
    * tp: the schema type of the table in which c resides in. Used only to differentiate between Tables and Views.
    * simpleNames: Whether to output type names (Blob rather than Binary) and whether to strip the backticks from column names.
    */
    protected internal static ConnectionProperties<string,string> BuildColumnAttributes(ConnectionProperties<string,int> skipColumns, ConnectionSettings5 c, String tp, bool simpleNames){
      ConnectionProperties<string,string> ret=new ConnectionProperties<string,string>();

      string name="name"; string value;
      // When names are not simplified, the column name is passed through the same formatting
      // FormatName uses for quoted names.
      value= simpleNames ? StringUtil.vf(c.GetPassword()) : StringUtil.tk(c.GetPassword(),false,true);
      AddAttribute(skipColumns, ret, name, value, true);

      name="xs:type";
      value=DataTypeNames.g(c.GetPort());
      AddAttribute(skipColumns, ret, name, value, true);

      name="key";
      value=c.AllowBatch()?"true":"";
      AddAttribute(skipColumns, ret, name, value, false);

      name="isrequired";
      value=StringUtil.tQ(c.ResolveName("IsRequired"),"");
      AddAttribute(skipColumns, ret, name, value, false);

      // Returns three entries in the order columnsize, precision, scale. Each one that is not
      // filled stays empty and is then dropped by AddAttribute.
      string[] sizeVals=GetSizeValues(c);
      string[] sizeNames={"columnsize" ,"precision" ,"scale" };
      for(int n=0;n<sizeNames.Length;n++){
        name=sizeNames[n];
        value=sizeVals[n];
        AddAttribute(skipColumns, ret, name, value, false);
      }

      name="readonly";
      value=GetReadOnly(c,tp);
      AddAttribute(skipColumns, ret, name, value, false);

      name="references";
      value=StringUtil.tQ(c.GetCollation(),"");
      AddAttribute(skipColumns, ret, name, value, false);

      name="description";
      value=StringUtil.vt(StringUtil.tQ(c.GetCharset(),""));
      AddAttribute(skipColumns, ret, name, value, true);

      name="isnullable";
      value=c.TrackChanges()?"true":"";
      AddAttribute(skipColumns, ret, name, value, false);

      string[] attkeys=c.GetNames();

      foreach(string attkey in attkeys){
        String attkeyLower=attkey.ToLower();
        if(attkeyLower.StartsWith("other:")){
          string v=c.ResolveName(attkey);
          AddAttribute(skipColumns, ret, attkeyLower, StringUtil.vt(StringUtil.vt(v)), true);
        }
      }
      return ret;
    }

    /*
    * Returns a array of column size, precision, and scale.
    * c: the column in question.
    */
    private static string[] GetSizeValues(ConnectionSettings5 c){
      int sql=c.GetPort();
      string[] ret=new string[3]{"","",""};
      // The type code decides which of length, precision and scale are filled. Unlisted codes get
      // all three.
      switch(sql){
        case 8:
        case 10:
        case 11:
        case 12:
        case 14:
        case 15:
          ret[0]=""+c.GetRetryCount();//length
          ret[1]=""+c.GetRetryDelay();//precision
          break;
        case 1:
        case 3:
        case 5:
        case 16:
          ret[0]=""+c.GetRetryCount();//length
          break;
        case 7:
        case 21:
          ret[0]=""+c.GetRetryCount();//length
          ret[1]=""+c.GetRetryDelay();//precision
          ret[2]=""+c.GetPoolSize();//scale
          break;
        case 6:
        case 17:
          ret[0]=""+c.GetRetryCount();//length
          ret[2]=""+c.GetPoolSize();//scale
          break;
        default:
          ret[0]=""+c.GetRetryCount();//length
          ret[1]=""+c.GetRetryDelay();//precision
          ret[2]=""+c.GetPoolSize();//scale
          break;
      }
      return ret;
    }

    /*
    * Returns "true" or "false" depending on whether the column is read-only.
    * Returns an empty string for columns of a view.
    *
    * c: the column in question
    * tp: the schema type of the table in which the column resides in. Used only to tell if a Table is a View.
    */
    private static string GetReadOnly(ConnectionSettings5 c, string tp){
      string ret="";
      // Columns of a VIEW get an empty readonly value, so no readonly attribute is written for
      // them.
      if(!StringUtil.tA(tp,"VIEW")){
        ret=c.ForceEncryption()?"true":"false";
      }
      return ret;
    }

    /*
    * Returns the catalog, schema or table name as printed in the schema.
    * Empty names are returned unchanged; otherwise a simple name is returned if simpleNames is true,
    * and a quoted name if simpleNames is false.
    *
    * simpleNames: the value set in SimplifyNames input
    * catalog: the name to format.
    * isCatalog: whether to print this as the name of a catalog.
    * isSchema: whether to print this as the name of a schema (needed since catalog and schema may be unset).
    * isName: whether to print this as the name of a table, view, or sproc.
    */
    protected internal virtual string FormatName(bool simpleNames, string catalog, bool isCatalog, bool isSchema, bool isName){
      string ret;
      if(StringUtil.vO(catalog)){
        ret=catalog;
      }else{
        ret=simpleNames ? StringUtil.vf(catalog) : StringUtil.tk(catalog,false,true);
      }
      return ret;
    }

    /*
    * Returns s escaped for printing.
    *
    * s: the original string.
    *
    * Called when printing attribute values.
    */
    private static string EscapeValue(string s){
      // Empty input is returned unchanged.
      if(StringUtil.vO(s)){
        return s;
      }
      SqlBuilder ret=new SqlBuilder();
      for(int n=0,sc_Length=s.Length;n<sc_Length;n++){
        char c=s[n];
        // Each backslash is doubled. For example, a\b becomes a\\b.
        if(c=='\\'){
          ret.NM('\\');
        }
        ret.NM(c);
      }
      return ret.ToString();
    }

    /*
    * Returns a formatted version of a script element for a given method and operation
    */
    private static string FormatScriptElement(string method, string op){
      string ret="";
      if(!StringUtil.vO(method) && !StringUtil.vO(op)){
        ret=@"
  <api:script method=""{0}"">
    <api:call op=""{1}"">
      <api:push/>
    </api:call>
  </api:script>
";
        ret=String.Format(ret,method,op);
      }
      return ret;
    }

    /*
    * Returns an indented and formatted column XML element with selected attributes.
    *
    * indent: the extra spacing placed after each attribute.
    * widths: a mapping between name and the maxValue length.
    * colnames: a list of name values indicating what order attributes are printed in.
    * values: a mapping between the attribute name and value pair of the columns we do want to print
    * isInput: whether to print the element as an input instead of an attr
    */
    protected internal static string FormatColumnLine(int indent,ConnectionProperties<string,int> widths,RecordList2<string> colnames,ConnectionProperties<string,string> values, bool isInput){
      SqlBuilder ret=new SqlBuilder(isInput ? "    <input  " : "    <attr   ");
      using(ItemEnumerator<string> e=colnames.CreateEnumerator()){
        while(e.MoveNext()){

          string name=e.Current;
          if(values.ContainsKey(name)){
            string valStr=values.j(name);
            // Padding is the column's widest width plus the indent, minus this value's length. For
            // example, a width of 12, an indent of 3 and an 8-character value give 7 spaces, so
            // the next attribute starts in the same position on every line.
            string padding=CreatePadding(widths.j(name)+indent-valStr.Length);
            ret.NM(valStr+padding);
          }else if(widths.ContainsKey(name) && widths.j(name)>0){
            // Attributes this column lacks are filled with blanks so later attributes stay
            // aligned. Names whose tracked width is zero add nothing.
            ret.NM(CreatePadding(widths.j(name)+indent));//pad for attributes this column does not have.
          }
        }
      }
      ret.NM("/>\r\n");
      string retVal=ret.ToString();
      return retVal;
    }

    //create a string of n spaces where n=size
    private static string CreatePadding(int size){
      // The size must not be negative, or the array allocation throws.
      string retVal=new string(new char[size]).Replace('\0',' ');
      return retVal;
    }

    protected internal virtual ConnectionSettings5[] GetColumns(string catalog,string schema,string table){
      ConnectionSettings5[] ret=ConnectionHelper.ListColumnsCore((IDatabase)this.connection,catalog,schema,table);
      return ret;
    }

    protected internal virtual ColumnKey GetTable(string catalog,string schema,string table){
      ColumnKey ret=ConnectionHelper.ListTablesCore((IDatabase)this.connection,catalog,schema,table,true,false);
      return ret;
    }

    public ColumnKey ApplyFileName(ColumnKey schema,string fileName){
      if(StringUtil.vO(fileName)){
        return schema;
      }
      try{
        // Only the name taken from the file path replaces the table name. Catalog, schema, type
        // and the other fields are carried over.
        string name=StringUtil.SS(fileName);
        return ColumnKey.WithColumn(schema,schema.GetCatalog(),schema.GetSchema(),name,schema.GetColumn(),schema.GetAlias(),schema.GetCollation(),schema.IsUnique());
      }catch(System.Exception){
        return schema;
      }
    }
  }

  internal abstract class CreateSchemaBase:IIdentified{
    public static string[] Methods=new string[]{"GET","POST","MERGE","DELETE"};
    protected internal RequestContext request;
    protected internal ConnectionContext connection;

    public string GetIdentifier(){
      string ret=null;
      return ret;
    }

    public void Accept(RequestContext request){
      this.Run(request);
    }

    public void Run(RequestContext request){
      this.request=request;
      this.connection=((ConnectionContext) request.Lk("connection"));
      string location=request.La("location");
      string schemaName=request.La("TableName");
      string desc="";

      bool createNotExist=StringUtil.tX(request.La("CreateNotExist"),false);
      // The target is TableName plus .rsd inside the location folder.
      String fp=StringUtil.F(location,schemaName+".rsd");
      // The folder must exist, and the resolved file must lie inside it. An existing file is never
      // overwritten.
      if(!StringUtil.SR(location)){
        throw ErrorFactory5.d("CreateSchemaBase","The {0} folder does not exist.",new object[]{location});
      }else if(!IsWithinFolder(location,fp)){
        throw ErrorFactory5.d("CreateSchemaBase","The {0} file is not in the {1} folder.",new object[]{fp,location});
      }else if(StringUtil.Y(fp)){
        // With CreateNotExist set, an existing file is not an error and AffectedTables reports 0.
        if(createNotExist){
          request.hS("AffectedTables","0");
          request.Oh();
          return;
        }
        throw ErrorFactory5.d("CreateSchemaBase","The {0} file exists.",new object[]{fp});
      }else{
        SqlBuilder buf=new SqlBuilder();
        buf.NM("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
        buf.NM("  <api:info title=\"").NM(System.Security.SecurityElement.Escape(schemaName)).NM("\" desc=\"").NM(desc).NM("\" other:version=\"20\" ");
        buf.NM(this.GetInfoAttributes())
              .NM(">\n");
              buf.NM("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
        int count=this.request.LX("ColumnNames");

        // Every column input list must have the same count as ColumnNames. Otherwise nothing is
        // written and an error is thrown.
        if(!(count==request.LX("ColumnAutoIncrements")&&count==request.LX("ColumnDataTypes")&&count==request.LX("ColumnSizes")&&count==request.LX("ColumnScales")&&count==request.LX("ColumnIsKeys")&&count==request.LX("ColumnIsNulls")&&count==request.LX("ColumnDefaults"))){
          throw ErrorFactory5.d("Create SchemaBase","The count of attribute for columns does not match.",new object[0]);
        }
      
        buf.NM(this.GetInfoElements());
        buf.NM("  </api:info>\n\n");
        buf.NM(this.GetScriptElements());
        for(int n=0;n<CreateSchemaBase.Methods.Length;n++){
          string out1=this.BuildMethodBody(CreateSchemaBase.Methods[n]);
          // A method gets a script block only when BuildMethodBody returns non-empty text.
          if(!StringUtil.vO(out1)){
            buf.NM("  <api:script method=\"").NM(CreateSchemaBase.Methods[n]).NM("\">\n");
            buf.NM(out1);
            buf.NM("  </api:script>\n");
          }

        }
        buf.NM("</api:script>");
        try{
          SecureFile.WriteAllTextUtf8(request,buf.ToString(),fp,2,false);
          request.hS("AffectedTables","1");
          request.Oh();
        }catch(System.Exception ex){
          throw ErrorFactory5.d("CreateSchemaBase","Writing CreateSchema script is failed. Error:{0}",new object[]{StringUtil.xB(ex)});
        }
      }

    }
    private static bool IsWithinFolder(string folder,string path){
      // Both paths are made absolute, and the root ends with a separator. For example, folder C:\a
      // does not match C:\ab\x.rsd.
      string root=System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder)?".":folder);
      if(!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())){
        root+=System.IO.Path.DirectorySeparatorChar;
      }
      string full=System.IO.Path.GetFullPath(path);
      // The comparison ignores case.
      return full.StartsWith(root,StringComparison.OrdinalIgnoreCase);
    }

    protected internal virtual String GetInfoAttributes(){
      String ret="";
      return ret;
    }

    protected internal abstract string GetInfoElements();
    protected internal abstract string GetScriptElements();        
    protected internal abstract string BuildMethodBody(string p0);
  }
}
