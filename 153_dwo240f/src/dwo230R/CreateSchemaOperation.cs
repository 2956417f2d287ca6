/*
 * Writes a schema document for one table. Two connection settings are set so that GetColumns can
 * read that table's columns, and both are restored before the schema is built. Table info, columns
 * and operation names go to Wa.B. The text goes to a supplied file stream if there is one;
 * otherwise it goes to the FileData output or to BBh.n, depending on the KK.aG test of the file
 * name. Result is then set to "success".
 */
using System;

using MelmeTro;

namespace dwo230R {
	internal class CreateSchemaOperation : QGx, MelmeTro.RSBOperation {
		public void Exec(MelmeTro.RSBContext d) {      
			this.U(d);
			sG connection = (sG)d.GetObject("connection");         
			connection.J(ve.g, "CreateSchema");
			NxO stream = (NxO)d.GetObject("stream:FileStream");
			string tableName = d.GetInput("TableName");
			string fileName = d.GetInput("FileName");
			if(!KK.aG(fileName)) {
				connection.J(ve.p, "CreateSchema");
			}
			try {
				connection.yf("_ignore_generateschemafiles", "true");
				connection.yf("_TableName", tableName);
			}
			catch(System.Exception ex) {
				throw Qyx.I("", "Cannot create schema. {0}", new Object[] { KK.BG(ex) });
			}
			Nly tableInfo = GetTableInfo(tableName);
			vl columns = GetColumns(connection, tableName); 
			try {
				connection.yf("_ignore_generateschemafiles", "false");
				connection.yf("_TableName", "");
			}
			catch(System.Exception ex) {
				throw Qyx.I("", "Cannot create schema. {0}", new Object[] { KK.BG(ex) });
			}
			string selectOperation = null;
			string addOperation = null;
			string mergeOperation = null;
			string deleteOperation = null;
			// With AggregateFiles on, only a select operation is named, so add, merge and delete
			// are passed to Wa.B as null.
			if(KK.Rk(connection.OP("AggregateFiles"), false)) {
				selectOperation = "csvproviderCSVOPTIONSWRAPPER";
			}
			else {
				selectOperation = "csvproviderGet";
				addOperation = "csvproviderAdd";
				mergeOperation = "csvproviderMerge";
				deleteOperation = "csvproviderDelete";
			}
			MelmeTro.RSBItem item = d.CreateItem();
			item.SetAttr("uri", tableInfo.qu("other:uri"));
			string schema = Wa.B(tableInfo, columns.p(), item, selectOperation, addOperation, mergeOperation, deleteOperation, null, KK.Rk(connection.OP("UseSimpleNames"), false));
			if(stream != null) {
				try {
					stream.BZ(KK.Bt(schema));
				}
				catch(System.Exception) {}
			}
			else if(!KK.aG(fileName)) {
				d.SetOutput("FileData", KK.Ch(schema));
			}
			else {
				BBh.n(d, schema, fileName, 2, false); 
			}
			d.SetOutput("result", "success");
			d.PushItem();
		}
		/// <summary>
		/// Rebuilds the table info with the same fields plus a flat list of alternating keys and
		/// values. The value for "other:uri" is replaced by the URI input, or by l's URI attribute
		/// when KK.aG holds for the input; every other key keeps its stored value.
		/// </summary>
		private Nly GetTableInfo(string tableName) {
			Nly info = Wa.i(dtd, dtd.Ou(), dtd.Os(), tableName, true, true);
			string uri = J.GetInput("URI");
			uri = KK.Rx(!KK.aG(uri) ? uri : l.GetAttr("URI"), info.qu("other:uri"));
			string[] keys = info.wu();
			BmU<string> attributes = new BmU<string>();
			foreach(string key in keys) {
				attributes.Add(key);
				if(key.Equals("other:uri")) {
					attributes.Add(uri);
				}
				else {
					attributes.Add(info.qu(key));
				}
			}
			info = new Nly(info.o(), info.E(), info.I(), info.W(), info.F(), info.b(), info.J(), attributes);
			return info;
		}
		/// <summary>
		/// Keeps only columns whose o() value equals the table name ignoring case. Each is added
		/// only when columns.D returns false for its A() and wn() values.
		/// </summary>
		private vl GetColumns(sG connection, string tableName) {
			vl columns = new vl();
			string lowerName = tableName.ToLower();
			BZN[] all = Wa.Y(connection, tableName);
			foreach(BZN column in all) {
				if(!column.o().ToLower().Equals(lowerName)) {
					continue;
				}
				if(!columns.D(column.A(), column.wn())){
					columns.A(column);
				}
			}
			return columns;
		}
		public string Info() {
			return "";
		}
	}
}
