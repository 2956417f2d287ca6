/*
 * Reads row changes from SQL Server change data capture. b uses
 * sys.sp_cdc_help_change_data_capture to resolve a table's capture instance, start and end LSNs
 * and index column list, and caches them under a lower-cased name key. sQ(command, parameters)
 * takes the caller's position from the where clause as the new start. It then builds a query over
 * the instance's cdc.<instance>_CT table limited to that LSN range, runs it and wraps the reader
 * in QA. LSNs are handled as "0x"-prefixed upper-case hex strings, which P compares to classify a
 * position.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using rxo220u;
using rxo220u.sl;
using rxo220u.rxo220u;
using rxo220u.rxo220u.ddt;

namespace rxo220u{

	internal sealed class QW: le{

	private dX connection;
	private cut cache = new cut();

	public QW(dX connection){
		this.connection = connection;
	}

	public QX b(string catalog, string schema, string table){
		lO reader = null;
		XZ command = null;
		QX result = new QX();
		string key = this.BuildKey(catalog, schema, table);
		try{
			// Only a cache miss queries the server; a table without capture enabled is never
			// cached, so the final lookup reports the feature disabled.
			if (!this.cache.ContainsKey(key)){
				// When the connection reports exactly one matching table, its schema and name
				// replace the caller's spelling before the procedure call.
				JGM[] tables = this.connection.y(catalog, schema, table, new string[]{
					"table"
				});
				if (tables != null && tables.Length == 1){
					schema = tables[0].m();
					table = tables[0].C();
				}
				JMX procedure = new JMX(null);
				procedure.n("sys.sp_cdc_help_change_data_capture");
				JGp parameters = new JGp();
				parameters.Add(new JGB("@source_schema", schema));
				parameters.Add(new JGB("@source_name", table));
				JhJ writer = JhJ.h();
				writer.b(procedure);
				command = this.connection.sZ(new JGh(JMV.R(writer.V()), 4));
				reader = this.connection.sD(command, parameters, 0);
				OY columnIndex = new OY(reader.DP());
				int startLsnIndex = columnIndex.R("start_lsn", null);
				int endLsnIndex = columnIndex.R("end_lsn", null);
				int captureInstanceIndex = columnIndex.R("capture_instance", null);
				int indexColumnListIndex = columnIndex.R("index_column_list", null);
				if (reader.DB()){
					result.R(true);
					if (captureInstanceIndex >= 0 && reader.DN(captureInstanceIndex) != null){
						result.l((string)reader.DN(captureInstanceIndex));
					}
					if (startLsnIndex >= 0 && reader.DN(startLsnIndex) != null){
						// Binary LSNs become "0x" plus upper-case hex, the form CheckPosition
						// later accepts.
						result.j("0x" + pO.Yg((byte[])reader.DN(startLsnIndex)).ToUpper());
					}
					if (endLsnIndex >= 0 && reader.DN(endLsnIndex) != null){
						result.C("0x" + pO.Yg((byte[])reader.DN(endLsnIndex)).ToUpper());
					}else{
						// Without end_lsn, the end falls back to the highest LSN in the change
						// table, or to the start when that table is empty.
						result.C(this.GetEndPosition(result.R(), result.O()));
					}
					if (indexColumnListIndex >= 0 && reader.DN(indexColumnListIndex) != null){
						// The comma-separated index_column_list later drives the ROW_NUMBER
						// partition in w.
						result.q(pO.bE((string)reader.DN(indexColumnListIndex), ","));
					}
					this.cache.E(key, result);
				}
			}
		}catch (System.Exception e){
			throw new Af("SQLServerCDC", "Get CDC info failed", e);
		}finally{
			if (reader != null){
				reader.Dt();
			}
			if (command != null){
				command.HN();
			}
		}
		if (!this.cache.ContainsKey(key)){
			throw new Af("SQLServerCDC", "The CDC feature is disabled");
		}
		return	(QX)this.cache.U(key);
	}

	public void sP(object a, object c) { }

	public string st(string catalog, string schema, string table){
		string result = this.b(catalog, schema, table).O();
		return	result;
	}

	public string sP(string catalog, string schema, string table){
		string result = this.b(catalog, schema, table).U();
		return	result;
	}

	public string sQ(string catalog, string schema, string table){
		string result = "position";
		return	result;
	}

	public lO sQ(XZ command, JGp parameters){
		lO result = null;
		if (command != null && command.Hy() != null && command.Hy().G() != null && command.Hy().G().E() != null){
			JMk tableName = command.Hy().G().E().og();
			QX info = this.b(tableName.f(), tableName.A(), tableName.G());
			try{
			if (info != null && info.w()){
				JQl<string> columns = this.S(info.R());
				// With no index column list, indexColumns stays null and w returns every change
				// row in range rather than the newest per row.
				JQl<string> indexColumns = (info.f() == null) ? null : pO.FU(info.f());
				JhI where = command.Hy().G().E().oZ();
				if (where != null){
					JGB position = IV.C(parameters, IV.G(where, "position", false));
					// The caller's position replaces the cached start and becomes the exclusive
					// lower bound in w.
					info.j(position.j());
				}
				string value = this.w(info, columns, indexColumns);
				command.II(new JGh(JMV.R(this.FormatQuery(value)), 1));
			}else{
				throw new Af("SQLServerCDC", "The CDC feature is disabled");
			}
			result = this.connection.sD(command, null, 0);
			// QA drops the deleted and change_time columns and exposes the active flag plus start
			// and end columns.
			result = new QA(result, result.DP());
			}finally{
			// The cached info was mutated with the caller's position, so it is dropped to keep the
			// next call reading fresh bounds, also when the call fails.
			this.RemoveCached(this.BuildKey(tableName.f(), tableName.A(), tableName.G()));
			}
		}
		return	result;
	}

	/// <summary>
	/// Hex strings are compared as text, which follows LSN order when lengths match. With start
	/// 0x0A and end 0x1F: 0x05 gives aun, 0x10 gives D, 0x1F or 0x20 gives aum. A value without 0x
	/// throws.
	/// </summary>
	public int P(string name, string schema, string table, object value){
		if (value == null){
			return	dX.aun;
		}
		string text = this.st(name, schema, table);
		string text2 = this.sP(name, schema, table);
		string text3 = (string)value;
		if (text3.StartsWith("0x") && text.StartsWith("0x") && text2.StartsWith("0x")){
			int num = text.CompareTo(text3);
			if (num > 0){
				return	dX.aun;
			}
			int num2 = text3.CompareTo(text2);
			if (num2 >= 0){
				return	dX.aum;
			}
			return	dX.D;
		}else{
			throw new Af("ReplicationCore", "Unsupported status value");
		}
	}

	/// <summary>
	/// Returns the captured column names in the order the procedure lists them; errors propagate
	/// after cleanup, and a result without column_name gives an empty list.
	/// </summary>
	public JQl<string> S(string captureInstance){
		lO reader = null;
		XZ command = null;
		JQl<string> columns = new JQl<string>();
		try{
			JMX procedure = new JMX(null);
			procedure.n("sys.sp_cdc_get_captured_columns");
			JGp parameters = new JGp();
			parameters.Add(new JGB("@capture_instance", captureInstance));
			JhJ writer = JhJ.h();
			writer.b(procedure);
			command = this.connection.sZ(new JGh(JMV.R(writer.V()), 4));
			reader = this.connection.sD(command, parameters, 0);
			OY columnIndex = new OY(reader.DP());
			int num = columnIndex.R("column_name", null);
			while (reader.DB()){
				if (num >= 0 && reader.DN(num) != null){
					columns.Add((string)reader.DN(num));
				}
			}
			return	columns;
		}finally{
			if (reader != null){
				reader.Dt();
			}
			if (command != null){
				command.HN();
			}
		}
	}

	/// <summary>
	/// Dropping the cached entry makes the next b call query the server again.
	/// </summary>
	public void Q(string catalog, string schema, string table, object value){
		this.RemoveCached(this.BuildKey(catalog, schema, table));
	}

	public bool Dk(){
		bool result = false;
		return	result;
	}

	public bool DM(){
		bool result = false;
		return	result;
	}

	public bool DJ(){
		bool result = true;
		return	result;
	}

	public void DF(){ }

	/// <summary>
	/// The query selects the position, the captured columns, a deleted flag, and change_time from
	/// cdc.lsn_time_mapping joined on __$start_lsn. It excludes operation 3 rows (update
	/// before-images) and limits the LSN range to start &lt; lsn &lt;= end.
	/// </summary>
	public string w(QX info, JQl<string> columns, JQl<string> indexColumns){
		ckS cks = new ckS();
		cks.Mg("select convert(varchar(32), __$start_lsn, 1) as ").Mg("position").Mg(", ");
		for (int i = 0; i < columns.oc(); i++){
			cks.Mg(columns.Nu(i));
			if (i != columns.oc() - 1){
				cks.Mg(", ");
			}
		}
		cks.Mg(", ");
		// Operation 1 is a delete, so only those rows get the flag set.
		cks.Mg("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as ").Mg("_cdatasync_deleted").Mg(", ");
		cks.Mg("tran_end_time as change_time");
		cks.Mg(" from ");
		if (indexColumns != null && indexColumns.oc() > 0){
			// ROW_NUMBER numbers each row's changes newest first, by LSN then command id, and only
			// number 1 is kept, so several changes to one row in the range yield just the latest.
			cks.Mg("(select *, ROW_NUMBER() over(partition by ");
			for (int j = 0; j < indexColumns.oc(); j++){
				cks.Mg(indexColumns.Nu(j));
				if (j != indexColumns.oc() - 1){
					cks.Mg(", ");
				}
			}
			cks.Mg(" order by __$start_lsn desc, __$command_id desc) as lastIndex").Mg(", ");
			cks.Mg("cdc.lsn_time_mapping.tran_end_time as change_time");
			cks.Mg(" from cdc.").Mg(info.R()).Mg("_CT");
			cks.Mg(" join cdc.lsn_time_mapping on cdc.").Mg(info.R()).Mg("_CT").Mg(".__$start_lsn").Mg(" = ");
			cks.Mg("cdc.lsn_time_mapping.start_lsn");
			cks.Mg(" where __$operation != 3");
			if (!pO.YF(info.O())){
				// Positions are checked because they are written straight into the SQL text.
				cks.Mg(" and __$start_lsn > ").Mg(this.CheckPosition(info.O()));
			}
			if (!pO.YF(info.U())){
				cks.Mg(" and __$start_lsn <= ").Mg(this.CheckPosition(info.U()));
			}
			cks.Mg(") temp where temp.lastIndex = 1");
		}else{
			cks.Mg("cdc.").Mg(info.R()).Mg("_CT ");
			cks.Mg("join cdc.lsn_time_mapping on cdc.").Mg(info.R()).Mg("_CT").Mg(".__$start_lsn").Mg(" = ");
			cks.Mg("cdc.lsn_time_mapping.start_lsn ");
			cks.Mg("where __$operation != 3");
			if (!pO.YF(info.O())){
				cks.Mg(" and __$start_lsn > ").Mg(this.CheckPosition(info.O()));
			}
			if (!pO.YF(info.U())){
				cks.Mg(" and __$start_lsn <= ").Mg(this.CheckPosition(info.U()));
			}
		}
		string result = cks.ToString();
		return	result;
	}

	private string CheckPosition(string position){
		// Accepts only 0x followed by hex digits, e.g. 0x1F; anything else, such as a quote,
		// throws.
		if (!Regex.IsMatch(position, "^0x[0-9A-Fa-f]+$")){
			throw new Af("SQLServerCDC", "Invalid position value");
		}
		return	position;
	}

	private void RemoveCached(string key){
		if (this.cache.ContainsKey(key)){
			this.cache.Remove(key);
		}
	}

	/// <summary>
	/// Example: Sales, dbo, Orders gives sales.dbo.orders, so keys match regardless of letter case.
	/// </summary>
	private string BuildKey(string catalog, string schema, string table){
		ckS cks = new ckS();
		if (!pO.YF(catalog)){
			cks.Mg(catalog.ToLower()).Mg(".");
		}
		if (!pO.YF(schema)){
			cks.Mg(schema.ToLower()).Mg(".");
		}
		cks.Mg(table.ToLower());
		string result = cks.ToString();
		return	result;
	}

	/// <summary>
	/// Returns the highest __$start_lsn in the instance's change table as 0x hex, or the given
	/// start when MAX yields null because the table is empty.
	/// </summary>
	private string GetEndPosition(string captureInstance, string startPosition){
		XZ command = null;
		lO reader = null;
		string text = null;
		try{
			string text2 = "SELECT max(__$start_lsn) FROM cdc.{0}";
			command = this.connection.sZ(new JGh(JMV.R(pO.rG(text2, captureInstance + "_CT")), 1));
			reader = this.connection.sD(command, new JGp(), 0);
			if (reader.DB()){
				if (reader.DN(0) != null){
					text = "0x" + pO.Yg((byte[])reader.DN(0)).ToUpper();
				}else{
					text = startPosition;
				}
			}
		}catch (System.Exception ex){
			throw new Af("SqlServerCDC", "Failed to get the end position", ex);
		}finally{
			if (reader != null){
				reader.Dt();
			}
			if (command != null){
				command.HN();
			}
		}
		return	text;
	}

	/// <summary>
	/// Passes the SQL through JMV.R and the writer's mT; the result becomes the command text.
	/// </summary>
	private string FormatQuery(string query){
		JhJ writer = JhJ.h();
		string result = writer.mT(JMV.R(query).O());
		return	result;
	}

	}

}
