/*
 * Produces an EDMX metadata document for ADO.NET Data Services from metadata records. Ri starts
 * the document lazily and turns each record into an EntityType, or into a FunctionImport with an
 * optional ComplexType when odata:type is action. EntityType and ComplexType text goes straight
 * into output, while EntitySet and FunctionImport entries build up in containerEntries. jl then
 * writes the EntityContainer from those entries and closes every open element, so it must come
 * last. Errors from starting the schema go to RW, which acts through Cmv.I() instead of writing
 * into the document.
 */
using System;
using System.Web;
namespace dlo150p {
  // A formatter for Datasets which will return an xml in ADO.NET Data service format for data services to consume. 

  sealed class Coi : CoJ, Coa {
    // Build the schema for an ADO.NET Dataservice 
    private
    void StartSchema(ChJ context)
    // throws CodedException
    {
      // The flag is set before the try, so a failure below does not lead Ri or jl to try again.
      schemaStarted = true;
      String schema = "";
      { // Start: Try ...
	try {
	  /* get attributes */
	  if (attributes == null)
	    attributes = context.Q();
	  // The Content-Type pair is passed only when context.K("") returns an object.
	  if (context.K("") != null)
	    context.K("").Ob("Content-Type", "application/xml;charset=utf-8");
	  
	  // get the container name from the specification or defined as default
	  containerName = attributes.m("odata:container");
	  // A missing or empty container name falls back to a fixed default. The name also forms the
	  // schema namespace: a container named Sales gives the Namespace InternalSalesSchema.
	  if (containerName == null || containerName.Length < 1)
	    containerName = "MelmeTroDB";
	  schema += "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\" ?>\r\n";
	  schema = schema + "<edmx:Edmx Version=\"" + EdmxVersion + "\" xmlns:edmx=\"" + EdmxNamespace + "\">\r\n";
	  schema = schema + Indent1 + "<edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n";
	  schema = schema + Indent2 + "<Schema Namespace=\"Internal" + containerName + "Schema\" xmlns:d=\"" + DataServicesNamespace + "\" xmlns:m=\"" + MetadataNamespace + "\" xmlns=\"" + EdmNamespace + "\">\r\n";
	  
	  // The Schema element is left open here. The types that Ri writes land inside it, and jl
	  // closes it.
	  output.Mj(schema);
	} // end: try
	catch(CodedException error)
	  {
	    RW(context, error);
	  }
      } // End: Try ...
    } // End: Method ...
    
    public
    void jl(ChJ context)
    // throws CodedException;
    {
      // create schema when result set header is not received before first row
      if (!schemaStarted)
	StartSchema(context);
	  
      // The EntityContainer is written only now because its entries were gathered across all the
      // Ri calls. Writing it earlier would miss every set and function import added afterwards.
      output.Mj(Indent3 + "<EntityContainer Name=\"" + containerName + "\" m:IsDefaultEntityContainer=\"true\">\r\n");
      output.Mj(containerEntries);
      output.Mj(Indent3 + "</EntityContainer>\r\n");
      output.Mj(Indent2 + "</Schema>\r\n");
      output.Mj(Indent1 + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
		
      Flush(context);
    }

    public
    void RW(ChJ context, CodedException error)
    // throws CodedException;
    {
      CJB reference = Cmv.I();
      {
	try
	  {
	    // reference.D().i is called with 500 when serverError is set and 400 otherwise, but only
	    // while reference.D().u() is below 400. Exceptions here are swallowed, so this block never
	    // throws.
	    if (reference.D().u() < 400)
	      {
		if (serverError)
		  reference.D().i(500, error.m());
		else
		  reference.D().i(400, error.m());
	      }
	    reference.D().B();
	  } // end: try
	catch (System.Exception)
	  {
	  }
      } // End: Try ...
    } // End: Method ...

    // This will return a string to produce schema for an entity. 
    private
    String BuildProperty(String name, String dataType, String size, String isKey)
    {
      // MaxLength becomes Max when Cff.r(size) is true, and is the size text otherwise. Only the
      // string branch uses it.
      String maxLength = ((Cff.r(size) != false) ? "Max" : size);
      String nullable = "true";
      // isKey must be non-null. A column marked true, in any letter case, is written with Nullable
      // false.
      if (isKey.ToLower().Equals("true") != false)
	{
	  nullable = "false";
	}
      String property = "\t<Property Name=\"" + name + "\" Type=\"";
      // Types are matched by prefix of the lowercased, trimmed name. So datetime2 maps to
      // Edm.DateTime and int64 to Edm.Int32, while bigint and varchar fall through to Edm.String.
      // Boolean and decimal carry no Nullable attribute.
      String type = dataType.ToLower().Trim();
      if (type.StartsWith("date") != false || type.StartsWith("datetime") != false) {
	property = property + "Edm.DateTime\" Nullable=\"" + nullable + "\""; }
      else if (type.StartsWith("int") != false || type.StartsWith("integer") != false) {
	property = property + "Edm.Int32\" Nullable=\"" + nullable + "\""; }
      else if (type.StartsWith("double") != false) {
	property = property + "Edm.Double\" Nullable=\"" + nullable + "\""; }
      else if (type.StartsWith("bool") != false || type.StartsWith("boolean") != false) {
	property = property + "Edm.Boolean\""; }
      else if (type.StartsWith("decimal") != false) {
	property = property + "Edm.Decimal\""; }
      else {
	property = property + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" "; property = property + "FixedLength=\"false\" ";
      }
      property = property + "/>\r\n";
      String result = property;
      return result;
    }

    public
    void jd(ChJ context) {
    }
    
    public
    void Ri(ChJ context, Cat meta)
    // throws CodedException;
    {
      // create schema when result set header is not received before first row
      if (!schemaStarted)
	StartSchema(context);
      String type = meta.m("odata:type");
      // Only the exact value action selects the stored-procedure path. A missing odata:type goes
      // to the table path.
      if (type != null && type.Equals("action") != false) {
	// schema given is for stored proc...
	WriteActionSchema(context, meta); }
      else {
	// schema given is for table.
	WriteEntitySchema(context, meta);
      }
    }

    // Create  Schema from a given cursor metadata sent by MelmeTro 
    private
    void WriteEntitySchema(ChJ context, Cat meta)
    // throws CodedException
    {
      // The column data comes as parallel lists. The iskey, cdatatype and csize lists are read at
      // the same index as odata:cname, so they must be at least as long. Without column names
      // nothing is emitted, not even the EntitySet.
      ObjectList columnNames = meta.OV("odata:cname", false);
      String table = meta.m("odata:table");
      String entityType = "";
      String keys = "";
      String properties = "";

      if (columnNames == null)
	return;
      // The EntitySet is held back for the EntityContainer that jl writes.
      containerEntries = containerEntries + Indent4 + "<EntitySet Name=\"" + table + "\" EntityType=\"Internal" + containerName + "Schema." + table + "\" />\r\n";
      for (Int32 index = 0; index < columnNames.t() ; index++)
	{
	  String name = Cff.cF((String)columnNames.e(index));
	  String isKey = (String)meta.OV("odata:iskey", false).u(index);
	  String dataType = (String)meta.OV("odata:cdatatype", false).u(index);
	  String size = (String)meta.OV("odata:csize", false).u(index);
 
	  if (isKey.ToLower().Equals("true") != false) {
	    keys = keys + Indent5 + "<PropertyRef Name=\"" + name + "\" />\r\n"; }

	  properties = properties + BuildProperty(name, dataType, size, isKey) ;
	}
      // Example: a table Orders with OrderId (int, key) and Note (varchar) gives a Key block with
      // one PropertyRef OrderId. It is followed by an Edm.Int32 property with Nullable false and
      // an Edm.String property.
      entityType = Indent3 + "<EntityType Name=\"" + table + "\">\r\n";
      entityType = entityType + Indent4 + "<Key>\r\n";
      entityType = entityType + keys;
      entityType = entityType + Indent4 + "</Key>\r\n";
      entityType = entityType + properties;
      entityType = entityType + Indent3 + "</EntityType>\r\n";

      // Unlike the container entries, the EntityType is flushed to the client at once.
      output.Mj(entityType) ;
      Flush(context);
    }

    // Create schema for stored procedure. 
    private void WriteActionSchema(ChJ context, Cat meta)
    // throws CodedException
    {
      ObjectList parameters = meta.OV("odata:pname", false);
      String action = meta.m("odata:action");
       
      Cue inParams = new Cue();
      // Without a parameter list no FunctionImport is written at all.
      if (parameters == null)
	return;

      ObjectList outParams = null;
      outParams = new ObjectList();
      for (Int32 index = 0; index < parameters.t() ; index++)
	{
	  String paramName = (String)parameters.e(index);
	  String required = (String)meta.OV("odata:prequired", false).u(index);
	  String mode = (String)meta.OV("odata:pmode", false).u(index);
	  // Input parameters become Edm.String Parameter lines, marked Nullable false when Cuo.S
	  // matches required against true. Output parameters are only collected here, and other modes
	  // are ignored.
	  if (Cuo.S(mode, "input") != false)
	    {
	      inParams.Mj(Indent5 + "<Parameter Name=\"" + paramName + "\" Type=\"Edm.String\" Mode=\"In\" ");
	      if (required != null && Cuo.S(required, "true") != false)
		{
		  inParams.Mj("Nullable=\"false\" ");
		}
	      inParams.Mj("/>\r\n");
	    }
	  else if (Cuo.S(mode, "output") != false)
	    {
	      outParams.Add(paramName); 
	    }
	}
      containerEntries = containerEntries + Indent4 + "<FunctionImport Name=\"" + action + "\" ";
      // With output parameters, the import returns a collection of a ComplexType named after the
      // action plus Output, so GetTotals gives GetTotalsOutput. That type's text reaches the
      // client at the next Flush, inside the open Schema.
      if (outParams.t() > 0)
	{
	  containerEntries = containerEntries + "ReturnType=\"Collection(Internal" + containerName + "Schema." + action + "Output)\"";
	  Cue complexType = new Cue("<ComplexType Name=\"" + action + "Output\">");
	  for (Int32 index = 0; index < outParams.t() ; index++)
	    {
	      complexType.Mj("<Property Name=\"" + (String)outParams.e(index) + "\" Type=\"Edm.String\"/>"); 
	    }
	  complexType.Mj("</ComplexType>");
	  output.Mj(complexType.ToString());
	}
      containerEntries += ">\r\n";
      // Each inParams line already starts with Indent5, so the first line gets a second indent.
      containerEntries = containerEntries + Indent5 + inParams.ToString(); containerEntries = containerEntries + Indent4 + "</FunctionImport>\r\n";
    }

    // Write schema to the client stream 
    private
    void Flush(ChJ context)
    // throws CodedException
    {
      {
	// The text is encoded with CxS.t and written to bud, or to context.R when bud is null, and
	// then flushed. output is reset even when neither stream exists, and any failure is rethrown
	// as a CodedException.
	try
	  {
	    byte[] bytes = null;
	    Col stream = bud;
	    bytes = CxS.t(output.ToString());
	    if (stream == null && context.R != null)
	      stream = context.R;
	    if (stream != null)
	      {
		stream.jE(bytes);
		stream.bN();
	      }
	    output = new Cue();
	  } // end: try
	catch (System.Exception error)
	  {
	    throw new CodedException("rsb:ds_response" , "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + CxP.p(error)) ;
	  }
      } // End: Try ...
    } // End: Method ...

    
    Cue output = new Cue() ;
    Boolean schemaStarted = false ;
    Boolean serverError = false ;
    public Col bud = null ;
    private Cat attributes = null;
    /// <summary>
    /// The collected EntitySet and FunctionImport lines, written once by jl.
    /// </summary>
    private String containerEntries = "";
    private String containerName = "" ;

    internal String Q = "" ;

    public     Coi()
    {
    } 
    private static String EdmxVersion = "1.0";
    private static String EdmxNamespace = "http://schemas.microsoft.com/ado/2007/06/edmx";
    private static String DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
    private static String MetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
    private static String EdmNamespace = "http://schemas.microsoft.com/ado/2007/05/edm";
    
    /// <summary>
    /// Static initializers run in declaration order, so each level builds on the one above it:
    /// Indent1 is two spaces and Indent5 is ten. Moving a line above the one it uses would build it
    /// from a null and give a shorter indent.
    /// </summary>
    private static String Indent1 = "  ";
    private static String Indent2 = Indent1 + Indent1;
    private static String Indent3 = Indent2 + Indent1;
    private static String Indent4 = Indent3 + Indent1;
    private static String Indent5 = Indent4 + Indent1;
    
  }

} // namespace dlo150p
