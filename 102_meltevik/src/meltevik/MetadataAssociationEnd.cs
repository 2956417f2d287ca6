/*
 * Holds three public string fields, Y, p and J, each starting empty, with no behaviour beyond a
 * parameterless constructor.
 */
using Microsoft.VisualBasic;
using System.Net.Mail;
using System.Web;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.Odbc;

namespace meltevik {
internal sealed class MetadataAssociationEnd
{
    public string Y = "";
    public string p = "";
    public string J = "";

    public MetadataAssociationEnd()
    {
    }
}
}
