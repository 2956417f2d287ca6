/*
 * Writes an OData EDMX metadata document from items that describe tables and actions. The header
 * is opened on first use. Each table item becomes an EntityType that is written and flushed at
 * once, while its EntitySet entry and each action's FunctionImport are gathered in containerBody.
 * ob then writes the EntityContainer from that gathered text and closes the document, so the
 * container follows the entity types already sent. Errors set an HTTP status on the response
 * instead of writing into the document.
 */
using System;
namespace cia160o {
using rsb = global::cia160o;
internal sealed class Frk : Fre, Frt {
 private static string EdmxVersion = "1.0";
 private static string EdmxNamespace =
"http://schemas.microsoft.com/ado/2007/06/edmx";

 private static string DataServicesNamespace =
"http://schemas.microsoft.com/ado/2007/08/dataservices";

 private static string MetadataNamespace =
"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

 private static string EdmNamespace = "http://schemas.microsoft.com/ado/2007/05/edm";

 private static string Indent = "  ";

 private static string Indent2 = string.Concat(Indent, Indent);

 private static string Indent3 = string.Concat(Indent2, Indent);

 private static string Indent4 = string.Concat(Indent3, Indent);

 private static string Indent5 = string.Concat(Indent4, Indent);

 private FOq output = new FOq();

 private bool started = false;

 private bool serverError = false;

 public Fri bga = null;

 private FcG headerItem = null;

 private string containerBody = "";

 /// <summary>
 /// Read from the header item's odata:container value, with a fixed default when it is missing or
 /// empty. It names the container and is also embedded in the schema namespace as Internal plus the
 /// name plus Schema.
 /// </summary>
 private string containerName = "";

 internal string E = "";

 public Frk() {
 }

 /// <summary>
 /// An Fcv raised while building the header becomes an error response through la, but started is
 /// already set, so the header is not retried.
 /// </summary>
 private void WriteHeader(Fee context) {
   this.started = true;
   string header = "";
          try {
            if (headerItem == null) {
              headerItem = context.s();
            }

            if (context.L("") != null) {
              context.L("").bS("Content-Type", "application/xml;charset=utf-8");
            }

            containerName = headerItem.A("odata:container");
            if (containerName == null || containerName.Length <= 0) {
              containerName = "MelmeTroDB";
            }

            header += "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\" ?>\r\n";
            header += "<edmx:Edmx Version=\"" + EdmxVersion + "\" xmlns:edmx=\"" + EdmxNamespace + "\">\r\n";
            header = header + Indent + "<edmx:DataServices xmlns:m=\"" +
"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" +
 "\" m:DataServiceVersion=\"" + "2.0" + "\">\r\n";
            header = header + Indent2 + "<Schema Namespace=\"" + "Internal" + containerName + "Schema" +
 "\" xmlns:d=\"" + DataServicesNamespace + "\" xmlns:m=\"" + MetadataNamespace + "\" xmlns=\"" + EdmNamespace + "\">\r\n";
            output.Gp(header);
          } catch (Fcv error) {
            la(context, error);
          }
 }

 public void ob(Fee context) {
   bool done = this.started;
   if (!done) {
     WriteHeader(context);
   }

   output.Gp(Indent3 + "<EntityContainer Name=\"" + containerName +
 "\" m:IsDefaultEntityContainer=\"" + "true" + "\">\r\n");
   output.Gp(this.containerBody);
   output.Gp(Indent3 + "</EntityContainer>\r\n");
   output.Gp(Indent2 + "</Schema>\r\n");
   output.Gp(Indent + "</edmx:DataServices>\r\n");
   output.Gp("</edmx:Edmx>\r\n");
   Flush(context);
 }

  /// <summary>
  /// Sets an HTTP error status only while the response status is still below 400: 500 when
  /// serverError is set, otherwise 400, passing the error's A() text. Any exception raised while
  /// doing so is swallowed, so error reporting cannot raise a second error.
  /// </summary>
  public void la(Fee context, Fcv error) {
          FtM response = FLe.D();
          try {
            if (response.G().L() < 400) {
              if (this.serverError) {
                response.G().m(500, error.A());
              } else {
                response.G().m(400, error.A());
              }
            }

            response.G().q();
          } catch (Exception) {
          }
 }

 /// <summary>
 /// Maps a column to an EDM Property by the prefix of its trimmed, lower-cased type: date to
 /// Edm.DateTime, int to Edm.Int32, double to Edm.Double, bool to Edm.Boolean and decimal to
 /// Edm.Decimal. Anything else becomes an Edm.String with MaxLength and FixedLength false. Keys are
 /// non-nullable, and isKey must not be null. For example, name Id with type INT and key true
 /// yields Type Edm.Int32 with Nullable false, while boolean and decimal properties get no Nullable
 /// attribute.
 /// </summary>
 private string BuildProperty(string name, string dataType, string size, string isKey) {
   // When FFr.D(size) holds, MaxLength is written as Max instead of the size.
   string maxLength = FFr.D(size) ? "Max" : size;
   string nullable = "true";
   if (isKey.ToLower().Equals("true")) {
     nullable = "false";
   }

   string property = "\t<Property Name=\"" + name + "\" Type=\"";
   string type = dataType.ToLower().Trim();

   if (type.StartsWith("date") || type.StartsWith("datetime")) {
     property = property + "Edm.DateTime\" Nullable=\"" + nullable + "\"";
   } else if (type.StartsWith("int") || type.StartsWith("integer")) {
     property = property + "Edm.Int32\" Nullable=\"" + nullable + "\"";
   } else if (type.StartsWith("double")) {
     property = property + "Edm.Double\" Nullable=\"" + nullable + "\"";
   } else if (type.StartsWith("bool") || type.StartsWith("boolean")) {
     property += "Edm.Boolean\"";
   } else if (type.StartsWith("decimal")) {
     property += "Edm.Decimal\"";
   } else {
     property = property + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
     property += "FixedLength=\"" + "false" + "\" ";
   }

   property += "/>\r\n";
   string result = property;
   return result;
 }

 public void oJ(Fee context) {
 }

 /// <summary>
 /// Items whose odata:type is action become function imports; every other item is treated as a
 /// table.
 /// </summary>
 public void lU(Fee context, FcG item) {
   bool done = this.started;
   if (!done) {
     WriteHeader(context);
   }

   string type = item.A("odata:type");
   if (type != null && type.Equals("action")) {
     WriteFunctionImport(context, item);
     return;
   }

   WriteEntityType(context, item);
 }

 /// <summary>
 /// Reads the column names from odata:cname and takes the odata:iskey, odata:cdatatype and
 /// odata:csize entries by the same index, so those lists must be at least as long. An item without
 /// column names adds nothing, not even an EntitySet.
 /// </summary>
 private void WriteEntityType(Fee context, FcG item) {
   FhO columns = item.bH("odata:cname", false);
   string table = item.A("odata:table");
   string entityType = "";
   string keys = "";
   string properties = "";
   if (columns == null) {
     return;
   }

   // The EntitySet goes to containerBody for ob to write inside the container, while the
   // EntityType built below is written and flushed now.
   this.containerBody += Indent4 + "<EntitySet Name=\"" + table + "\" EntityType=\"Internal" + containerName +
 "Schema." + table + "\" />\r\n";
   int index = 0;
   int count = columns.K();
   while (index < count) {
     string name = FFr.qt((string)columns.T(index));
     string isKey = (string)item.bH("odata:iskey", false).A(index);
     string dataType = (string)item.bH("odata:cdatatype", false).A(index);
     string size = (string)item.bH("odata:csize", false).A(index);
     if (isKey.ToLower().Equals("true")) {
       keys = keys + Indent5 + "<PropertyRef Name=\"" + name + "\" />\r\n";
     }

     properties += BuildProperty(name, dataType, size, isKey);
     index++;
   }

   entityType = Indent3 + "<EntityType Name=\"" + table + "\">\r\n";
   entityType = entityType + Indent4 + "<Key>\r\n";
   entityType += keys;
   entityType = entityType + Indent4 + "</Key>\r\n";
   entityType += properties;
   entityType = entityType + Indent3 + "</EntityType>\r\n";
   output.Gp(entityType);
   Flush(context);
 }

 /// <summary>
 /// Input parameters from odata:pname become In parameters of type Edm.String, non-nullable when
 /// odata:prequired is true. Output names become string properties of a ComplexType named after the
 /// action plus Output, which is also the import's collection return type. Parameters with any
 /// other mode are ignored.
 /// </summary>
 private void WriteFunctionImport(Fee context, FcG item) {
   FhO parameters = item.bH("odata:pname", false);
   string action = item.A("odata:action");
   if (parameters == null) {
     return;
   }

   FhO outputs = new FhO();
   FOq inputs = new FOq();
   int index = 0;
   int count = parameters.K();
   while (index < count) {
     string name = (string)parameters.T(index);
     string required = (string)item.bH("odata:prequired", false).A(index);
     string mode = (string)item.bH("odata:pmode", false).A(index);
     if (FOv.V(mode, "input")) {
       inputs.Gp(Indent5 + "<Parameter Name=\"" + name + "\" Type=\"Edm.String\" Mode=\"In\" ");
       if (required != null && FOv.V(required, "true")) {
         inputs.Gp("Nullable=\"false\" ");
       }

       inputs.Gp("/>\r\n");
     } else if (FOv.V(mode, "output")) {
       outputs.Add((object)name);
     }

     index++;
   }

   this.containerBody += Indent4 + "<FunctionImport Name=\"" + action + "\" ";
   if (outputs.K() > 0) {
     this.containerBody += "ReturnType=\"Collection(Internal" + containerName + "Schema." + action + "Output)\"";
     FOq complexType = new FOq("<ComplexType Name=\"" + action + "Output\">");
     for (index = 0; index < outputs.K(); index++) {
       complexType.Gp("<Property Name=\"" + (String)outputs.T(index) + "\" Type=\"Edm.String\"/>");
     }

     complexType.Gp("</ComplexType>");
     // The ComplexType is written to output but not flushed here; it reaches the stream with the
     // next flush.
     output.Gp(complexType.ToString());
   }

   this.containerBody += ">\r\n";
   this.containerBody = this.containerBody + Indent5 + inputs.ToString();
   this.containerBody = this.containerBody + Indent4 + "</FunctionImport>\r\n";
 }

 /// <summary>
 /// Writes to bga if set, else to the context's stream. The buffer is reset whether or not a stream
 /// was found, and failures are rethrown as Fcv.
 /// </summary>
 private void Flush(Fee context) {
   try {
     byte[] data = null;
     Fri stream = bga;
     data = FXr.r(output.ToString());
     if (stream == null && context.k != null) {
       stream = context.k;
     }

     if (stream != null) {
       stream.oH(data);
       stream.cX();
     }

     output = new FOq();
   } catch (Exception error) {
     throw new Fcv("rsb:ds_response", "Unable to write an ATOM feed to the response stream." +
 "The write failed because of the following error." + FXt.L(error));
   }
 }
}}
