/*
 * Maps integer field-type codes 0 to 33 to lowercase type names and wraps XmlConvert.DecodeName.
 * Codes 0 and 2 both give "text", as does every code outside 0 to 33, so the returned name alone
 * cannot tell an unknown code from a known text type.
 */
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Imaging;
using System.Windows.Forms.Design;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web;
namespace rxo220u {
     class FieldTypeNames {
    /// <summary>
    /// Reverses XML name encoding by turning _xHHHH_ escapes back into characters, so
    /// "Due_x0020_Date" becomes "Due Date". Names without escapes come back unchanged.
    /// </summary>
    public static string DecodeName(string name) {
        return System.Xml.XmlConvert.DecodeName(name);
    }
    /// <summary>
    /// This is a stateless lookup: each case sets typeName exactly once, and the single return
    /// comes after the switch.
    /// </summary>
    public static string GetTypeName(int type) {
        string typeName;
        int code = type;
        switch (code) {
        // Two codes share the name "text": 0 here and 2 just below.
        case 0:
          typeName = "text";
          break;
        case 1:
          typeName = "integer";
          break;
        case 2:
          typeName = "text";
          break;
        case 3:
          typeName = "note";
          break;
        case 4:
          typeName = "datetime";
          break;
        case 5:
          typeName = "counter";
          break;
        case 6:
          typeName = "choice";
          break;
        case 7:
          typeName = "lookup";
          break;
        case 8:
          typeName = "boolean";
          break;
        case 9:
          typeName = "number";
          break;
        case 10:
          typeName = "currency";
          break;
        case 11:
          typeName = "url";
          break;
        case 12:
          typeName = "computed";
          break;
        case 13:
          typeName = "threading";
          break;
        case 14:
          typeName = "guid";
          break;
        case 15:
          typeName = "multichoice";
          break;
        case 16:
          typeName = "gridchoice";
          break;
        case 17:
          typeName = "calculated";
          break;
        case 18:
          typeName = "file";
          break;
        case 19:
          typeName = "attachments";
          break;
        case 20:
          typeName = "user";
          break;
        case 21:
          typeName = "recurrence";
          break;
        case 22:
          typeName = "crossprojectlink";
          break;
        case 23:
          typeName = "modstat";
          break;
        case 24:
          typeName = "error";
          break;
        case 25:
          typeName = "contenttypeid";
          break;
        case 26:
          typeName = "pageseparator";
          break;
        case 27:
          typeName = "threadindex";
          break;
        case 28:
          typeName = "workflowstatus";
          break;
        case 29:
          typeName = "alldayevent";
          break;
        case 30:
          typeName = "workfloweventtype";
          break;
        case 31:
          typeName = "geolocation";
          break;
        case 32:
          typeName = "outcomechoice";
          break;
        case 33:
          typeName = "maxitems";
          break;
        // This is the fallback for negative codes and codes above 33. GetTypeName(-1) and
        // GetTypeName(34) both return "text", the same as codes 0 and 2, while GetTypeName(9)
        // returns "number".
        default:
          typeName = "text";
          break;
        }
        return typeName;
    }
}
}
