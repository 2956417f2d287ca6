/*
 * Holds four strings, each starting empty, and two newly created XIz<string> collections, with no
 * behaviour beyond a parameterless constructor.
 */
using Microsoft.VisualBasic;
using System.Net.Mail;
using System.Web;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.Odbc;

namespace meltevik {
internal sealed class XBp
{
    public string U = "";
    public XIz<string> D = new XIz<string>();
    public string E = "";
    public XIz<string> y = new XIz<string>();
    public string k = "";
    public string p = "";

    public XBp()
    {
    }
}
}
