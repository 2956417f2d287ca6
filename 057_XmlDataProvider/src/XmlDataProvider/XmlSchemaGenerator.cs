/*
 * Builds an .rsd schema script for an XML source and writes it to a file, to a stream or to the
 * FileData output. Execute picks the compatible or the generated layout, and each layout checks
 * its parameters, chooses the destination through PrepareOutput and then runs
 * SysTableColumnsOperation with this object. columnDefinitions is filled only by LoadColumn, and
 * the code requires it to be non-empty after that operation. Open, AddColumn and AddScript then
 * append the script text to sbSchema, padding attributes with the widths LoadColumn recorded, and
 * WriteSchemaToOuput sends the text to the chosen destination.
 */
using System;
using System.IO;


#pragma warning disable 1591, 1573, 0162, 0219


namespace XmlDataProvider
{
  /// <summary>
  /// This class generates a schema file for an XML source.
  /// \liScope Global
  /// \nosubgrouping
  /// </summary>
  internal class XmlSchemaGenerator : XmlProviderOps, ICommand, ColumnMap
  {
    /// <summary>
    /// Set by PrepareOutput when WriteToFile is true; otherwise schemaStream is used, and
    /// WriteSchemaToOuput checks this path first.
    /// </summary>
    private string strSchemaFilePath;
    private IOutputStream schemaStream;

    /// \brief              Generates a schema file for the XML source.
    public void Execute( IExecutionContext pPOM )
    {
      this.Initialize( pPOM );

      Connection.n( xxl.y, "CreateSchema" );

      // Every tracked attribute starts at width 0, and Col returns an empty string for any key
      // still at 0, so an attribute that no column ever supplied is left out of every attr line.
      foreach( string strName in paColumnAttributes )
        columnWidths.rD( strName, 0 );

      try
      {
        if( StringHelper.bL( Schema.YY( "BackwardsCompatibilityMode" ), false ) )
          WriteCompatSchema( pPOM );
        else
          this.WriteGeneratedSchema( pPOM );
      }
      finally
      {
        // The stream is closed in finally so it is released even when generation throws; close
        // errors are swallowed because an exception thrown here would replace the one already in
        // flight.
        if( (schemaStream != null) )
        {
          try
          {
            schemaStream.Cp();
          }
          catch( Exception )
          {
          }
        }
      }
    }


    /// <summary>
    /// Compatibility layout: LocalCheck is called with bAllowEmptyXPath false, so an XPath is
    /// required, and Open is called with bIsXml false, so column names are written unchanged and no
    /// key or references attributes are written.
    /// </summary>
    public void WriteCompatSchema( IExecutionContext pPOM )
    {
      // Be sure the required parameters are present.
      LocalCheck( Schema, false );

      // Method defaults to GET and is upper-cased; Data and ContentType may be null, and AddScript
      // writes them only when Data is non-empty.
      string strMethod = StringHelper.bt( Schema.YY( "Method" ), "GET" ).ToUpper();
      string strData = Schema.YY( "Data" );
      string strContentType = Schema.YY( "ContentType" );

      string strTableName = Schema.YY( "TableName" );
      // The destination is chosen before any column work, so a missing Location fails before the
      // column operation runs.
      PrepareOutput( strTableName );

      Schema.sh( "table", strTableName );

      pPOM.gU( new SysTableColumnsOperation(), Schema, this );

      // If we didn't get a table definition, we couldn't identify any columns.
      if( columnDefinitions.H() == 0 )
        throw new ProviderException( "XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct." );

      // This can only run once LoadColumn has filled columnDefinitions and columnWidths, because
      // Open writes one padded line per collected column.
      Open( strTableName, false );

      sbSchema.CX( "  <api:set attr=\"uri\" value=\"" ).CX( LocalAdjust( Schema.YY( "URI" ) ) ).CX( "\" />\n\n" );

      sbSchema.CX( "  <!-- Column XPaths are relative to a RepeatElement that splits the XML into rows. -->\n" );
      sbSchema.CX( "  <api:set attr=\"RepeatElement\" value=\"" ).CX( EncodeXMLChars( Schema.YY( "XPath" ) ) ).CX( "\" />\n\n" );

      // Construct the script data.
      AddScript( strMethod, strData, strContentType );
      sbSchema.CX( "</" ).CX( "api:script>" );

      // The api:script element that Open started is closed just before this call, so the written
      // text is a complete document.
      WriteSchemaToOuput( pPOM, strTableName );
    }

    /// \brief              Generates a schema file for the XML connector.
    public void WriteGeneratedSchema( IExecutionContext pPOM )
    {
      // Be sure the required parameters are present.
      LocalCheck( Schema, true );

      string strMethod = StringHelper.bt( Schema.YY( "Method" ), "GET" ).ToUpper();
      string strData = Schema.YY( "Data" );
      string strContentType = Schema.YY( "ContentType" );

      string strTableName = Schema.YY( "TableName" );
      PrepareOutput( strTableName );

      Schema.sh( "table", strTableName );

      // The options are upper-cased and split on commas. For example, "xpathoutputprefix,omituri"
      // gives XPATHOUTPUTPREFIX and OMITURI, so matching below ignores case.
      ItemList2<string> lGenerateSchemaOptions = new ItemList2<string>();
      string[] vsSchemaOptions = StringHelper.gF( StringHelper.bt( Schema.YY( "generateschemaoptions" ), "" ).ToUpper(), "," );
      for( int i = 0 ; i < vsSchemaOptions.Length ; i++ )
        lGenerateSchemaOptions.Add( vsSchemaOptions[ i ] );

      // This flag is set on Schema before the column operation runs below, so that operation can
      // see it.
      if( lGenerateSchemaOptions.Contains( "XPATHOUTPUTPREFIX" ) )
        Schema.sh( "xpathoutputprefix", "true" );

      pPOM.gU( new SysTableColumnsOperation(), Schema, this );

      // If we didn't get a table definition, we couldn't identify any columns.
      if( columnDefinitions.H() == 0 )
        throw new ProviderException( "XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct." );

      // Read the XPath and parent table path of an existing table definition, if any.
      string strXPath = null;
      string strParentTablePath = null;
      // The lookup of an existing table definition may throw. That is ignored and leaves both
      // values null, so the supplied XPath is used and ParentTablePath is omitted.
      try
      {
        ColumnPathSpec xTableDefinition = ConnectionHelper.lQ( pPOM, strTableName, false );
        strXPath = xTableDefinition.Ug( "xpath" );
        strParentTablePath = xTableDefinition.Ug( "parenttablepath" );
      }
      catch( Exception )
      {
      }

      Open( strTableName, true );

      // Generate the output.
      bool bXmlFormatElement = StringHelper.bt( Schema.YY( "XMLFormat" ), "XML" ).ToUpper().Equals( "XMLTABLE" );
      // An XMLFormat of XMLTABLE, in any case, writes the XMLFormat setting; any other value
      // writes DataModel instead.
      if( bXmlFormatElement )
        sbSchema.CX( "  <api:set attr=\"XMLFormat\" value=\"" ).CX( Schema.YY( "XMLFormat" ) ).CX( "\" />\n" );
      else
        sbSchema.CX( "  <api:set attr=\"DataModel\" value=\"" ).CX( Schema.YY( "DataModel" ) ).CX( "\" />\n" );

      // PushAttributes defaults to false and is always written in lower case.
      sbSchema.CX( "  <api:set attr=\"PushAttributes\" value=\"" ).CX( StringHelper.bt( Schema.YY( "PushAttributes" ), "false" ).ToLower() ).CX( "\" />\n" );

      // Get the URI unless omited.
      if( !lGenerateSchemaOptions.Contains( "OMITURI" ) )
        sbSchema.CX( "  <api:set attr=\"URI\" value=\"" ).CX( LocalAdjust( Schema.YY( "URI" ) ) ).CX( "\" />\n" );
      sbSchema.CX( "\n" );

      // Use the XPath of the existing table definition if there is one.
      // If there isn't, use the path that has been supplied.
      if( !StringHelper.LJ( strXPath ) )
        sbSchema.CX( "  <api:set attr=\"XPath\" value=\"" ).CX( strXPath ).CX( "\" />\n" );
      else
        sbSchema.CX( "  <api:set attr=\"XPath\" value=\"" ).CX( EncodeXMLChars( Schema.YY( "XPath" ) ) ).CX( "\" />\n" );
      if( !StringHelper.LJ( strParentTablePath ) )
        sbSchema.CX( "  <api:set attr=\"ParentTablePath\" value=\"" ).CX( EncodeXMLChars( strParentTablePath ) ).CX( "\" />\n" );

      sbSchema.CX( "\n" );

      // Construct the script data.
      AddScript( strMethod, strData, strContentType );
      sbSchema.CX( "</" ).CX( "api:script>" );

      WriteSchemaToOuput( pPOM, strTableName );
    }

    /// <summary>
    /// Opens the root api:script element, writes the info block with one attr line per collected
    /// column, and closes only the info element; callers must append the scripts and the closing
    /// api:script tag.
    /// </summary>
    private void Open( string strTableName, bool bIsXml )
    {
      sbSchema.CX( "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n" );

      sbSchema.CX( "  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from XML. -->\n" );
      sbSchema.CX( "  <api:info title=\"" ).CX( EscapedTableName( strTableName ) ).CX( "\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n" );
      sbSchema.CX( "    <!-- You can modify the name, type, and column size here. -->\n" );

      // Generate the syntax for the columns.
      foreach( XmlColumnInfo coldef in columnDefinitions )
        AddColumn( coldef, bIsXml );
      sbSchema.CX( "  </api:info>\n\n" );
    }


    /// <summary>
    /// Both readonly strings have the same length, and so do the key text and its blank run, so the
    /// following attributes line up whether the flag is true or false.
    /// </summary>
    private void AddColumn( XmlColumnInfo ucColumnDefinition, bool bIsXml )
    {
      string strColName = bIsXml ? StringHelper.lm( ucColumnDefinition.Name, false, true ) : ucColumnDefinition.Name;
      sbSchema.CX( "    <attr" ).CX( Col( "ColumnName", strColName, "name" ) );
      sbSchema.CX( Col( "DataTypeName", ucColumnDefinition.DataType, "xs:type" ) );

      if( ucColumnDefinition.IsReadOnly )
        sbSchema.CX( " readonly=\"true\"  " );
      else
        sbSchema.CX( " readonly=\"false\" " );

      if( bIsXml )
      {
        if( ucColumnDefinition.IsKey )
          sbSchema.CX( " key=\"true\" " );
        else
          sbSchema.CX( "            " );
      }

      // EscapedAttr uses the same name as the width key and as the attribute, so these are written
      // as other:xPath and other:valueFormat.
      sbSchema.CX( EscapedAttr( "other:xPath", ucColumnDefinition.XPath ) );

      sbSchema.CX( EscapedAttr( "other:valueFormat", ucColumnDefinition.ValueFormat ) );


      if( bIsXml )
        sbSchema.CX( Col( "References", ucColumnDefinition.References, "references" ) );

      sbSchema.CX( " />\n" );
    }

    /// <summary>
    /// Writes the GET script with the method and optional data, calling OperationName and pushing
    /// results. It also writes POST, MERGE and DELETE scripts whose calls throw a 500 error.
    /// </summary>
    private void AddScript( string strMethod, string strData, string strContentType )
    {
      sbSchema.CX( "  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n" );
      sbSchema.CX( "  <api:script method=\"GET\">\n" );
      sbSchema.CX( "    <api:set attr=\"method\" value=\"" ).CX( EncodeXMLChars( strMethod ) ).CX( "\"/>\n" );
      if( !StringHelper.LJ( strData ) )
      {
        // The content type is written only alongside data; a content type given without Data is
        // dropped.
        if( !StringHelper.LJ( strContentType ) )
          sbSchema.CX( "    <api:set attr=\"contenttype\" value=\"" ).CX( EncodeXMLChars( strContentType ) ).CX( "\"/>\n" );
        sbSchema.CX( "    <api:setc attr=\"data\">" ).CX( StringHelper.Lx( strData ) ).CX( "</" ).CX( "api:setc>\n" );
      }
      sbSchema.CX( "    <api:call op=\"" ).CX( OperationName ).CX( "\">\n" );
      sbSchema.CX( "      <api:push/>\n" );
      sbSchema.CX( "    </" ).CX( "api:call>\n" );
      sbSchema.CX( "  </" ).CX( "api:script>\n\n" );

      sbSchema.CX( "  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n" );
      sbSchema.CX( "  <api:script method=\"POST\">\n" );
      sbSchema.CX( "    <api:set attr=\"method\" value=\"POST\"/>\n" );
      sbSchema.CX( "    <api:call op=\"" ).CX( OperationName ).CX( "\">\n" );
      sbSchema.CX( "      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n" );
      sbSchema.CX( "      <api:push/>\n" );
      sbSchema.CX( "    </" ).CX( "api:call>\n" );
      sbSchema.CX( "  </" ).CX( "api:script>\n\n" );

      sbSchema.CX( "  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n" );
      sbSchema.CX( "  <api:script method=\"MERGE\">\n" );
      sbSchema.CX( "    <api:set attr=\"method\" value=\"" ).CX( "PUT" ).CX( "\"/>\n" );
      sbSchema.CX( "    <api:call op=\"" ).CX( OperationName ).CX( "\">\n" );
      sbSchema.CX( "      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n" );
      sbSchema.CX( "      <api:push/>\n" );
      sbSchema.CX( "    </" ).CX( "api:call>\n" );
      sbSchema.CX( "  </" ).CX( "api:script>\n\n" );

      sbSchema.CX( "  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n" );
      sbSchema.CX( "  <api:script method=\"DELETE\">\n" );
      sbSchema.CX( "    <api:set attr=\"method\" value=\"DELETE\"/>\n" );
      sbSchema.CX( "    <api:call op=\"" ).CX( OperationName ).CX( "\">\n" );
      sbSchema.CX( "      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n" );
      sbSchema.CX( "      <api:push/>\n" );
      sbSchema.CX( "    </" ).CX( "api:call>\n" );
      sbSchema.CX( "  </" ).CX( "api:script>\n\n" );
    }



    /// <summary>
    /// Output goes to the file path if one is set, else to the stream if present, else into
    /// FileData. The success message always names the table with .rsd, even when FileName chose a
    /// different file name.
    /// </summary>
    private void WriteSchemaToOuput( IExecutionContext pPOM, string strTableName )
    {
      string strSchemaData;

      if( (strSchemaFilePath != null) )
      {
        // Write the file directly.
        StringHelper.K( sbSchema.ToString(), strSchemaFilePath );
      }
      else if( (schemaStream != null) )
      {
        // Write out to the supplied stream.
        xKx.P( (Stream) schemaStream, sbSchema.ToString(), "utf-8" );
      }
      else
      {
        // Return the schema as data.
        strSchemaData = StringHelper.uI( sbSchema.ToString() );
        pPOM.Jf( "FileData", strSchemaData );
      }

      pPOM.Jf( "result", "Success" );
      pPOM.JU( "Schema: " + strTableName + ".rsd", "The schema was created." );
    }

    /// <summary>
    /// Null or empty values are returned unchanged; otherwise StringHelper.Lx is applied twice.
    /// LoadColumn measures widths after the same transform, so the padding in Col matches the text
    /// actually written.
    /// </summary>
    private string EscapedTableName( string strValue )
    {
      if( StringHelper.LJ( strValue ) )
        return strValue;
      return StringHelper.Lx( StringHelper.Lx( strValue ) );
    }

    private string EncodeXMLChars( string strValue )
    {
      if( StringHelper.LJ( strValue ) )
        return strValue;
      strValue = StringHelper.Lx( strValue );
      // Backslashes are doubled before the brackets are prefixed, so the backslashes added for
      // brackets are not doubled again. For example, a\b[1] becomes a\\b\[1\].
      strValue = strValue.Replace( "\\", "\\\\" ).Replace( "[", "\\[" ).Replace( "]", "\\]" );
      return strValue;
    }

    private string EscapedAttr( string strKey, string strValue )
    {
      return Col( strKey, strValue, strKey );
    }

    /// <summary>
    /// For a non-empty value this returns attr="value" followed by one space for each character
    /// between the value length and the tracked width. For an empty value it adds the attribute
    /// length plus 3 to the width, which covers the attribute, the equals sign and the two quotes.
    /// Example: for width 8 and attribute name, "id" gives name="id" and 6 spaces, while an empty
    /// value gives 15 spaces, so both take up the same 15 characters.
    /// </summary>
    private string Col( string strKey, string strValue, string strAttribute )
    {
      int iWidth = columnWidths.T( strKey );
      if( iWidth == 0 )
        return "";

      ValueJoiner sbAttribute = new ValueJoiner( " " );
      strValue = EscapedTableName( strValue );
      int iLength;
      if( !StringHelper.LJ( strValue ) )
      {
        if( strKey.Length > 0 )
          sbAttribute.CX( strAttribute ).CX( "=\"" ).CX( strValue ).CX( "\"" );
        iLength = strValue.Length;
      }
      else
      {
        iLength = 0;
        iWidth += strAttribute.Length + 3;
      }

      // Pad so the attributes of all columns line up.
      for( int i = iLength ; i < iWidth ; i++ )
        sbAttribute.CX( " " );

      return sbAttribute.ToString();
    }

    private string LocalAdjust( string strUri )
    {
      string[] vsUris = StringHelper.gF( strUri, Delimiter );
      ValueJoiner sbUris = new ValueJoiner();
      for( int i = 0 ; i < vsUris.Length ; i++ )
      {
        if( i > 0 )
          sbUris.CX( "," );
        if( DataSourceHelper.u( vsUris[ i ] ) )
          sbUris.CX( vsUris[ i ].Replace( "\\", "/" ) );
        else if( vsUris[ i ].StartsWith( "file://" ) )
          sbUris.CX( "file://" ).CX( StringHelper.V( vsUris[ i ].Substring( 7 ) ) );
        else
          sbUris.CX( StringHelper.V( vsUris[ i ] ) );
      }
      return EncodeXMLChars( sbUris.ToString() );
    }

    private void PrepareOutput( string strTableName )
    {
      // WriteToFile defaults to true, and in that case the connection's Location must be non-empty
      // or this throws.
      bool bWriteToFile = StringHelper.bL( Schema.YY( "WriteToFile" ), true );
      string strLocation = Connection.qX();
      if( bWriteToFile )
      {
        if( StringHelper.LJ( strLocation ) )
          throw LicenseExceptions.w( "XML", StringHelper.ai( "The connection property '{0}' must be specified.", "Location" ), new object[0] );
        Connection.n( xxl.emr, "CreateSchema" );
      }

      // FileName defaults to the transformed table name plus .rsd and is combined with Location.
      // That path is used only when writing to file; otherwise the stream is taken from the
      // context.
      string strFileName = StringHelper.bt( Schema.YY( "FileName" ), StringHelper.lm( strTableName, false, true ) + ".rsd" );
      string strFilePath = StringHelper.y( strLocation, strFileName );
      if( bWriteToFile )
        strSchemaFilePath = strFilePath;
      else
        schemaStream = (IOutputStream) Context.Yb( "stream:FileStream" );
    }

    public string GetCommandText()
    {
      string result = "";
      return result;
    }

    /// <summary>
    /// A uri is always required; xpath is required only when bAllowEmptyXPath is false, which is
    /// the compatibility layout.
    /// </summary>
    private void LocalCheck( IRequestParameters pParameters, bool bAllowEmptyXPath )
    {
      if( StringHelper.LJ( pParameters.YY( "uri" ) ) )
        throw new ProviderException( "XMLConnection", "A URI must be specified using the connection property or procedure parameter." );
      if( !bAllowEmptyXPath && StringHelper.LJ( pParameters.YY( "xpath" ) ) )
        throw new ProviderException( "XMLConnection", "When BackwardsCompatibilityMode=true, XPath must be specified using the connection property or procedure parameter." );
    }

    /// <summary>
    /// Copies one discovered column row into an XmlColumnInfo. Missing values arrive as null
    /// because YY results are assigned directly.
    /// </summary>
    public void LoadColumn( IRequestParameters pRow )
    {
      XmlColumnInfo column = new XmlColumnInfo();
      column.Name = pRow.YY( "ColumnName" );
      column.DataType = pRow.YY( "DataTypeName" );
      column.IsReadOnly = StringHelper.bL( pRow.YY( "IsReadOnly" ), false );
      column.IsKey = StringHelper.bL( pRow.YY( "IsKey" ), false );
      column.XPath = pRow.YY( "other:xPath" );
      column.ValueFormat = pRow.YY( "other:valueFormat" );
      column.References = pRow.YY( "References" );

      // Track the widest value of each attribute for alignment.
      foreach( string strName in paColumnAttributes )
      {
        string strValue = pRow.YY( strName );
        if( strValue != null )
        {
          // Each tracked attribute's width grows to the longest transformed value seen. For
          // example, ColumnName values id and price leave that width at 5.
          int iLength = EscapedTableName( strValue ).Length;
          if( iLength > columnWidths.T( strName ) )
            columnWidths.rD( strName, iLength );
        }
      }

      columnDefinitions.Add( column );
    }

    private ObservableList<XmlColumnInfo> columnDefinitions = new ObservableList<XmlColumnInfo>();
    /// <summary>
    /// Width per attribute name from paColumnAttributes, zeroed in Execute and raised in
    /// LoadColumn.
    /// </summary>
    private CountingMap<string, int> columnWidths = new CountingMap<string, int>();
    private ValueJoiner sbSchema = new ValueJoiner();
    /// <summary>
    /// Written as the op of every api:call that AddScript emits.
    /// </summary>
    protected internal string OperationName = "xmlproviderGet";
    private static string[] paColumnAttributes = new string[] { "ColumnName", "DataTypeName", "References", "other:xPath", "other:valueFormat" };
  }
}
