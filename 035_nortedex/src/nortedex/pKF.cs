/*
 * Describes and runs an update of records in a SQLite table or view. HD returns info markup
 * listing the database, table, new:*, timeout, map:* and rec:* inputs and the affectedrows and
 * table outputs. mD builds a query from the context with k and hands it to a query processor,
 * which is set up through e, u, C and v before c is called with the context.
 */
using System;
using MelmeTro;
namespace nortedex {
	internal class pKF : pTS, Fn {
		public string HD() {
			string value = "<rsb:info desc='Updates the specified record in a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" +
			O("sqlite", "", false, false) +
			"<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=new:* desc='The record attributes that will be used for the update.' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/><input name=rec:* desc='The record attributes that will be used for searching.' default=''/>" +
			i("String,Integer,Double,Blob", "String") +
			i("sqlite", "SqliteOps", "") +
			this.n("sqlite", "affectedrows", "The number of rows updated.") +
			this.n("sqlite", "table", "The table affected by the update.") +
			"</rsb:info>";
			return value;
		}
		public void mD(pwE context) {
			string query = k(context);
			// pKa is pKc with up to three retries, 200 ms apart, when SQLite reports error code 5;
			// either one is built with 4 as maxConnections.
			pKv queryProcessor = F() ?
				(pKv)new pKa(4) :
				(pKv)new pKc(4);
			queryProcessor.e(R(context), query, C(context), j(context));
			queryProcessor.u(LR(context));
			queryProcessor.C(LE(context));
			queryProcessor.v(LQ(context), C(4, context));
			queryProcessor.c(context, Lt(context), LH(context), M(0, context));
		}
	}
}
