/*
 * Produces the column list for a table. GetColumns sets entityset in h, clears C, calls qrr.Kf
 * with a new QgT, h and this instance as the iE argument, and then calls u. Each QLj handed to ld
 * is cast to QLu, and the QrF from its N method is added to C, so C gains one record per item
 * received. lo calls r before GetColumns, and AC returns a fixed description of the inputs and
 * outputs.
 */
using System;
using System.Runtime.CompilerServices;
using cx160C;


namespace cx160C
{
  internal class QKg : QKb, PW, iE
  {
    public void lo(Qrr qrr)
    {
      this.r(qrr);
      this.GetColumns(qrr);
    }

    public void GetColumns(Qrr qrr)
    {
      // The cast throws InvalidCastException if mC returns something other than a QCZ. In the
      // branch that reads the _query table, a null result from ot would make the md call throw
      // NullReferenceException.
      QCZ qCZ = (QCZ) this.Q.mC("language.service");

      //Get the description of the _query resource.
      QLj metadataItem = qCZ.ot("_query");

      //Check to see if this metadata statement refers to a particular table.
      if (Qbb.Pt(this.h.md("tablename")))
      {
        //Map the input for entityset to the metadata of the _query
        this.h.AA("entityset", metadataItem.md("table"));
      }
      else
      {
        //Otherwise, pass in the table.
        this.h.AA("entityset", this.h.md("tablename"));
      }
      //Clear out any previous metadata results
      this.C.Clear();

      //Begin to fetch the metadata.
      qrr.Kf(new QgT(), this.h, this);

      // u is called only after Kf returns, so it sees C after the Clear above.
      this.u();
    }

    public string AC()
    {
      Qud qud = new Qud();
      qud.mE("<rsb:info                     desc='Returns the columns for a specified table.'>");
      // The description marks tablename as required, yet GetColumns falls back to the table from
      // the _query metadata when Qbb.Pt returns true for it.
      qud.mE("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
      qud.mE("<input name='*'               desc='Various connection string properties, which may change.' />");
      qud.mE("<output name='EntityName'                 desc='The underlying entity name.' />");
      qud.mE("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
      qud.mE("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
      qud.mE("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
      qud.mE("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
      qud.mE("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
      qud.mE("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
      qud.mE("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
      qud.mE("<output name='Description'                desc='The description of the column.' />");
      qud.mE("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
      qud.mE("</rsb:info>");

      String str = qud.ToString();
      return str;
    }

    public void ld(QLj qLj)
    {
      // The cast through object compiles whatever the static relation between QLj and QLu is, but
      // it throws InvalidCastException at run time when qLj is not a QLu.
      QrF record = ((QLu) (object) qLj).N();

      //Add the record to the output.
      this.C.Add(record);
    }
  }
}
