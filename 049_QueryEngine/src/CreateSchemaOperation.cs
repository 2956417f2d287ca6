/*
 * Builds a schema document for one table and delivers it to a file, a byte stream or an encoded
 * output value. Execute casts the request's "connection" entry, calls E on it, and has
 * GenerateSchema produce the text. GenerateSchema reads table and cross-reference metadata through
 * ColumnBinder while the "_ignore_generateschemafiles" option is set on that same connection
 * object. It then merges rsdattr: inputs and the naming choice into ColumnBinder.h.
 * ApplyFileNameOverride changes the table key to carry the requested file name before the schema
 * is built.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;

namespace QueryEngine
{
   class CreateSchemaOperation : ICommand
   {
 	 public string GetHelpXml()
	 {
// The FileName, FileStream and FileData descriptions follow the priority Execute uses: a file name
// first, then the stream, then the base64 output.
string z="<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n"+
"  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n"+
"  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />\r\n"+
"  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />\r\n"+
"  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n"+
"  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n"+
"  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n"+
"  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n"+
"  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n"+
"  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n"+
"  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>\r\n"+
"  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>\r\n"+
"</mirorel:info>";
return z;

    }

      #region Implementation

      public virtual void Execute(RequestContext2  reqInfo)
      {
            DataConnection conn = (DataConnection)reqInfo.eG("connection");
            // E is always called with "createschema"; the second call, with "diskio", happens only
            // when a file name is supplied, and both come before any schema work.
            conn.E("createschema", "CreateSchema"); 
            String sFileName = reqInfo.Qz("FileName");
            if (!StringUtil.yv(sFileName))
                conn.E("diskio", "CreateSchema");
            // The stream is read here but used only when no FileName is given, so a file name
            // always takes precedence over it.
            IByteStream kstreamFileStream = (IByteStream)reqInfo.eG("stream:FileStream");
            string sSchema = this.GenerateSchema(reqInfo);
            if (!StringUtil.yv(sFileName))
            {
                ProtectedFileIO.WriteText(reqInfo, sSchema, sFileName, 2, false);
            }
            else if (kstreamFileStream != null)
            {
                try
                {
                    kstreamFileStream.QD(StringUtil.vO(sSchema));

                }
                catch (IOException oException)
                {
                    // Only IOException is turned into a SinkException with code "500"; any other
                    // exception from QD propagates unchanged.
                    throw new SinkException("500", StringUtil.vb(oException));
                }
                finally
                {
                    // NK runs whether or not the write succeeded, and its own exceptions are
                    // swallowed so they cannot replace the one already being thrown.
                    try { kstreamFileStream.NK(); }
                    catch (Exception) { }
                }

            }
            else {
                reqInfo.HA("filedata", StringUtil.Gf(sSchema)); 
            }
            // "result" is set to "success" only after one of the three branches finishes; every
            // failure above throws first, so Nb is not reached.
            reqInfo.HA("result", "success");
            reqInfo.Nb();
      }

      private string GenerateSchema(RequestContext2  qblock)
        {
          AdapterOptions comm = (AdapterOptions)qblock.eG("connection");
            string catalog = StringUtil.Qs(qblock.Qz("CatalogName"), (string) null);
            string schema = StringUtil.Qs(qblock.Qz("SchemaName"), (string) null);
            string tablename = qblock.Qz("TableName");
          try
          {
              // The option is set before both metadata lookups and set to "false" in the finally
              // block even if H or S throws; failures of Ve itself are ignored in both places. It
              // is reset to "false", not to whatever value it held before.
              comm.Ve("_ignore_generateschemafiles", "true");

          }
          catch (Exception)
          {
          }
          CacheKey tbl;
          ColumnMetadata[] xrefinfo;
          try
          {
            tbl = ColumnBinder.H(comm, catalog,
                     schema, tablename, true, false);
            // The file name override is applied before cross-reference data is fetched, and the
            // overridden key is the one passed to ColumnBinder.h.
            tbl = this.ApplyFileNameOverride(tbl, qblock.Qz("FileName"));

            // We need the x-ref information for masters/details, so grab it here.
            xrefinfo = ColumnBinder.S(comm, catalog,
                                   schema, tablename);
          }
          finally
          {
            try
            {
                comm.Ve("_ignore_generateschemafiles", "false");

            }
            catch (Exception)
            {
            }
          }
          ColumnSpec2 attributes = qblock.Nx();
		  // Look for rsdattr: input names and pass them along.
		  // These will be values that some sources have to store in 
		  // the schema files.

          foreach (string  attr in qblock.Nm().es("rsdattr:*")) {
			 // Each matching input name is passed to StringUtil2.S with 8, the length of
			 // "rsdattr:", and the result is used as the attribute name.
			 attributes.HU(StringUtil2.S(attr, "rsdattr:".Length),
						   qblock.Qz(attr)); 
		  }

          // Both defaults are true and both must stay true: with SimplifyNames "false" the
          // connection's UseSimpleNames is never read, and the result is false.
          bool simplify = StringUtil.QX(qblock.Qz("SimplifyNames"), true);
          if (simplify)
              simplify = StringUtil.QX(comm.Hb("UseSimpleNames"), true);
          string sSchema = ColumnBinder.h(tbl, xrefinfo, attributes,
                    qblock.Qz("GetOp"),
                    qblock.Qz("PostOp"),
                    qblock.Qz("MergeOp"),
                    qblock.Qz("DeleteOp"),
                    qblock.Qz("GetDeletedOp"), simplify);

          return sSchema;
      }

       /// <summary>
       /// When FY passes the yv check, this copies the key with cG(FY) in place of its third value
       /// and keeps every other field; any exception during the copy returns the original key
       /// unchanged.
       /// </summary>
       public CacheKey ApplyFileNameOverride(CacheKey f,  string FY)
       {
         CacheKey etbl = f;

           if (!StringUtil.yv(FY)) {
               try
               {
                   string tfname = StringUtil.cG(FY);
                   etbl = CacheKey.CopyWith(f, f.GetSchema(),
                                        f.GetTable(),
                                        tfname,
                                        f.GetAlias(),
                                        f.GetExpression(),
                                        f.GetDomain(),
                                        f.IsDistinct());
               }
               catch (Exception) {}
           }

           return etbl;
       }
      #endregion
   }
}
