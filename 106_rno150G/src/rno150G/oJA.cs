/*
 * Checks and issues a delete. ga runs t on the context, requires a companyid on the _connection
 * item from the language.service, and uses K to pick the operation qbippDeleteObject for
 * IPPTransaction or IPPEntity. It then passes bya.t of that name to mT along with bxy and this,
 * and afterwards echoes the id input onto the context. gY adds each item it receives to q.
 */
using System;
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
  internal class oJA : oJx, nx, ii
  {
    public void ga(oQY context)
    {
      t(context);
      oWK languageService = ((oWK)context.oF("language.service"));
      oKG query = languageService.oo("_query");
      oKG connection = languageService.oo("_connection");
      if (oYG.ud(connection.GetAttr("companyid")))
      {
        throw (new oYY("The CompanyID must be specified in order to communicate with QuickBooks Online."));
      }
      string table = query.GetAttr("Table");
      string operation = "";
      // K decides the branch. The two base types also need an id input, and IPPLineItem is refused
      // before any operation is chosen.
      if ((K.Equals("IPPTransaction")) || (K.Equals("IPPEntity")))
      {
        operation = "qbippDeleteObject";
        if (oYG.ud(context.oD("id")))
        {
          throw (new oYY("Id must be specified to execute a delete."));
        }
      }
      else if (K.Equals("IPPLineItem"))
      {
        throw (new oYY("Line items may not be deleted from the line-item table at this time."));
      }
      // A K outside the three names leaves operation at its initial value, so such values end up
      // at this guard.
      if (oYG.ud(operation))
      {
        throw (new oYY("The ObjectType must be IPPTransaction, IPPEntity, or IPPLineItem."));
      }
      // q is cleared just before mT so that it starts this call without rows that gY added
      // earlier.
      q.Clear();
      ((oQC)context).mT(bya.t(operation), bxy, this);
      context.Lg("id", context.oD("id"));
      context.ok();
    }
    public string Ym()
    {
      ohP info = (new ohP());
      info.kh("<rsb:info                     desc='Deletes a single entity, transaction, or line item from QuickBooks.'>");
      info.kh("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
      info.kh("<input name='id'              desc='The Id of the object if performing a delete on a base object.' />");
      info.kh("<input name='lineid'          desc='The line Id of the object if deleting a line item object.' />");
      info.kh("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction, IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />");
      info.kh("<input name='conn'            desc='The connection property.' />");
      info.kh("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.kh("<output name='id'             desc='Id of the returned entity.' />");
      info.kh("<output name='*'              desc='Entities may be returned with many values.' />");
      info.kh("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    public void gY(oKG item)
    {
      // Each item is cast to oKT, and the result of S is what ends up in q.
      oQe row = ((oKT)item).S();
      q.Add(row);
    }
  }
}
