using Microsoft.VisualBasic;
using System.Net.Mail;
using System.Web;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.Odbc;

namespace meltevik {
/// <summary>
/// One data set entry. The kind defaults to "EntitySet" so that JSON entries with no kind value
/// still have one.
/// </summary>
internal sealed class WorkspaceItem
{
    public string S = "EntitySet";
    public string I = "";
    public string D = "";

    public WorkspaceItem()
    {
    }
}
}
