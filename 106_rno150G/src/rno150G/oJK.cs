/*
 * Runs an operation looked up by the operationname input. ga keeps the context in bxx and takes
 * bxy from context.oo. It prepares bxy through oJW.d, the token and secret_key attributes and
 * oYG.FF, then passes bya.t of the name to mT with bxy and this. gY stores each item it receives
 * in q, and oB then walks q.
 */
using System.Web;
using System.Security;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.IO.Compression;
using Microsoft.VisualBasic;
using System.Management;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
namespace rno150G
{
  internal class oJK : oJx, nx, ii
  {
    public void ga(oQY context)
    {
      bxx = context;
      bxy = context.oo();
      oJW.d(context, bxy);
      bxy.SetAttr("token", "");
      bxy.SetAttr("secret_key", "");
      oYG.FF(context.oL(), bxy, false);
      string operationName = context.oD("operationname");
      q.Clear();
      ((oQC)context).mT(bya.t(operationName), bxy, this);
      oB();
    }
    public void oB()
    {
      // oB relies on ga having set bxx. For each row, in q's order, the object from bxx.oY
      // receives row.b() and then bxx.ok is called. An empty q means ok is never called.
      for (int i = 0; i < q.A(); i++)
      {
        oQe row = ((oQe)(q.H(i)));
        oQe output = ((oKT)bxx.oY()).S();
        output.M(row.b());
        bxx.ok();
      }
    }
    public string Ym()
    {
      ohP info = (new ohP());
      info.kh("<rsb:info                     desc='Executes a stored procedure.'>");
      info.kh("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      info.kh("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.kh("<output name='id'             desc='Id of the returned entity.' />");
      info.kh("<output name='*'              desc='Entities may be returned with many values.' />");
      info.kh("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    public void gY(oKG item)
    {
      oQe row = ((oKT)item).S();
      q.Add(row);
    }
  }
}
