/*
 * Answers a header query by describing a worksheet's columns. It opens a reader on the sheet
 * through the connection's worker, reads column names and infos, and closes the reader. It then
 * emits a synthetic RowId key row followed by one row per column. Any failure while opening or
 * reading is rethrown as HB "FastGetHeader".
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
//custom using

namespace rxo200P
{
	class WgT : Wqy, qL
	{
		public string Dx()
		{
			string result="";
			return result;
		}
		
		public void DD(iVj request)
		{
			yP connection = (yP)request.bf("connection");
			WXq worker;
			try{
				worker = Wqy.i.B(connection.yD("_userconnection"), request);
			}catch(Exception ex){
				throw new HB("FastGetHeader", LF.jQ(ex));
			}
			WqU.p("sheet", request);
			string sheet = request.Lu("sheet");
			WXN reader = null;
			object[] ColNames;
			WXc[] ColInfos;

			bool bHeader = LF.Cf(connection.yD("Header"), true);
			string Dimension = connection.yD("Dimension");
			bool bIgnoreCalcError = LF.Cf(connection.yD("ignorecalcerror"), false);
			try{
				WAi opts = new WAi();
				opts.e = bIgnoreCalcError;

				reader = worker.J(null, sheet, -1, 0, Dimension, opts);
				reader.vx();

				reader.vS();
				ColNames = reader.vT();
				ColInfos = reader.vv();
			}catch(Exception ex){
				throw new HB("FastGetHeader", LF.jQ(ex));
			}finally{
				if(reader != null){
					// Close errors are swallowed so they cannot replace the exception already in
					// flight or undo data already read.
					try{ reader.vj(); }catch(Exception){}
				}
			}

			request.Rv("ColumnName", "RowId");
			request.Rv("InternalColumnName", "RowId");
			request.Rv("DataTypeName", "int");
			request.Rv("IsKey", "true");
			request.Rv("IsReadOnly", "true");
			request.Rv("Description", "The auto generated primary key of the table");
			request.KP();

			// Starts at 1, so entry 0 of ColInfos is never emitted.
			for(int i=1; i<ColInfos.Length; i++){
				WXc info = ColInfos[i];
				if(bHeader){
					// Concatenating "" turns a null entry of ColNames into an empty name.
					request.Rv("ColumnName", ColNames[i] + "");
				}else{
					request.Rv("ColumnName", info.f);
				}
				request.Rv("InternalColumnName", info.f);
				request.Rv("DataTypeName", ZP.l(info.e()));
				request.Rv("IsKey", "false");
				request.Rv("IsReadOnly", "false");
				request.Rv("Description", "The column is auto generated and mapped to a column in the worksheet");
				request.KP();
			}
		}
	}
}
