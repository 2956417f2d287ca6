/*
 * Opens a file for writing through chained constructors that default to overwriting and no
 * sharing, then stores what FileOpener.r returns in C.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Management;
namespace App.Messaging
{
internal sealed class FileWriter2 : WriterBase
{
internal FileWriter2(string path) : this(path, false)
{
}

internal FileWriter2(string path, bool append) : this(path, append, System.IO.FileShare.None)
{
}

internal FileWriter2(string path, bool append, System.IO.FileShare share)
{
try
{
this.C = FileOpener.r(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
}
catch (System.Exception ex)
{
// Any failure while opening surfaces as an IOException that keeps the original exception as its
// inner exception.
throw new System.IO.IOException(ex.Message, ex);
}
}

}
}
