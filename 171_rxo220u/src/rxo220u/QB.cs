/*
 * Reads row changes from SQL Server change tracking. For each table it caches a record holding the
 * quoted name, the object id found in sys.change_tracking_tables, and the minimum valid and
 * current versions; GetTableInfo builds this record on first use through GetObjectId and
 * LoadVersions. sQ(command, parameters) turns a select on the table into a CHANGETABLE(CHANGES
 * ...) query starting at the version in the caller's where clause. It runs that query and drops
 * the cached record, so the next read loads current versions again. P classifies a version against
 * the cached range.
 */
using System;

using rxo220u;
using rxo220u.sl;
using rxo220u.rxo220u;
using rxo220u.rxo220u.ddt;

namespace rxo220u{
	internal sealed class QB: le{

	/// <summary>
	/// Cache entry per table: d is the bracket-quoted name used as lookup key, l the object id (-1
	/// when the lookup fails or finds no row), f the starting version and H the current version.
	/// </summary>
	internal sealed class bu{

		public string d;

		public int l;

		public long f;

		public long H;

	}

	private dX connection;
	private JQl<QB.bu> tableInfos = new JQl<QB.bu>();

	public QB(dX connection){
		this.connection = connection;
	}

	public void sP(object a, object b){ }

	public string st(string catalog, string schema, string table){
		string result = pO.YI(this.GetTableInfo(catalog, schema, table).f);
		return	result;
	}

	public string sP(string catalog, string schema, string table){
		string result = pO.YI(this.GetTableInfo(catalog, schema, table).H);
		return	result;
	}

	public string sQ(string catalog, string schema, string table){
		string result = "version";
		return	result;
	}

	public lO sQ(XZ command, JGp parameters){
		lO result = null;
		if (command != null && command.Hy() != null && command.Hy().G() != null && command.Hy().G().E() != null){
			JMk tableName = command.Hy().G().E().og();
			QB.bu info = this.GetTableInfo(tableName.f(), tableName.A(), tableName.G());
			// l stays -1 when the table is not in sys.change_tracking_tables or the lookup failed,
			// so change tracking is treated as disabled and the record is dropped before throwing.
			if (info != null && info.l > 0){
				JhI where = command.Hy().G().E().oZ();
				if (where != null){
					JGB version = IV.C(parameters, IV.G(where, "version", false));
					// The caller's version replaces the starting version, with the current start
					// passed to pO.QP as its fallback.
					info.f = pO.QP(version.j(), info.f);
				}
				Jhp<JhX> selectColumns = command.Hy().G().E().oX();
				JOl[] array = this.connection.X(tableName.f(), tableName.A(), tableName.G());
				JOl[] array2 = new JOl[selectColumns.w()];
				for (int i = 0; i < selectColumns.w(); i++){
					JhX column = selectColumns.w(i);
					// A wildcard must be the only select item and expands to every column the
					// connection reports; named items are matched by name against that list.
					if (column is Jtn){
						if (selectColumns.w() > 1){
							throw new Af("SQLServerChangeTracking", "Cannot support replicating both wildcard column and general columns, table: " + tableName.j());
						}
						array2 = array;
					}else{
						JOl[] array3 = array;
						for (int j = 0; j < array3.Length; j++){
							JOl jOl = array3[j];
							if (pO.QN(jOl.T(), column.G())){
								array2[i] = jOl;
							}
						}
					}
				}
				string query = this.BuildQuery(info, array2);
				command.II(new JGh(JMV.R(query), 1));
			}else{
				this.RemoveTableInfo(tableName.f(), tableName.A(), tableName.G());
				throw new Af("SQLServerCT", "The feature is disabled");
			}
			result = this.connection.sD(command, null, 0);
			// Dropping the record after the run makes the next call reload both versions.
			this.RemoveTableInfo(tableName.f(), tableName.A(), tableName.G());
		}
		return	result;
	}

	/// <summary>
	/// With f = 10 and H = 20: "15" gives aum, "20" gives D, and "25", "5" or text parsed to -1
	/// give aun.
	/// </summary>
	public int P(string catalog, string schema, string table, object value){
		if (value == null){
			return	dX.aun;
		}
		long num = this.GetTableInfo(catalog, schema, table).f;
		long num2 = this.GetTableInfo(catalog, schema, table).H;
		long num3 = pO.QP((string)value, -1L);
		if (num3 >= num && num3 < num2){
			return	dX.aum;
		}
		if (num3 == num2){
			return	dX.D;
		}
		return	dX.aun;
	}

	public void Q(string catalog, string schema, string table, object value){
		this.RemoveTableInfo(catalog, schema, table);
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
		bool result = false;
		return	result;
	}

	public void DF(){ }

	private QB.bu GetTableInfo(string catalog, string schema, string table){
		string text = this.QuoteName(catalog, schema, table);
		if (this.tableInfos != null && this.tableInfos.oc() > 0){
			for (int i = 0; i < this.tableInfos.oc(); i++){
				if (pO.QN(this.tableInfos.Nu(i).d, text)){
					return	this.tableInfos.Nu(i);
				}
			}
		}
		// A name is added only when it is not already in the list, so each quoted name has at most
		// one record and RemoveTableInfo never meets a duplicate.
		QB.bu info = new QB.bu();
		info.d = text;
		info.l = this.GetObjectId(new JMk(catalog, schema, table));
		this.LoadVersions(info);
		this.tableInfos.Add(info);
		return	info;
	}

	private int GetObjectId(JMk table){
		lO reader = null;
		XZ command = null;
		int result = -1;
		try{
			ckS cks = new ckS("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
			string name = table.j();
			// Single quotes are doubled because the name is written inside the SQL string literal.
			cks.Mg(name == null ? name : name.Replace("'", "''")).Mg("')");
			JMX statement = new JMX(null);
			statement.n(cks.ToString());
			JhJ writer = JhJ.h();
			writer.b(statement);
			command = this.connection.sZ(new JGh(JMV.R(writer.V()), 1));
			reader = this.connection.sD(command, new JGp(), 0);
			if (reader.DB()){
				result = (int)reader.sg(0, 11);
			}
		}catch (System.Exception ex){
			// Failures go to connection.E and leave -1, which sQ reads as change tracking
			// disabled.
			this.connection.E(pO.Fh(ex), 2);
		}finally{
			if (reader != null){
				try{
					reader.Dt();
				}catch (System.Exception){ }
			}
			if (command != null){
				try{
					command.HN();
				}catch (System.Exception){
				}
			}
		}
		return	result;
	}

	private void LoadVersions(QB.bu info){
		lO reader = null;
		XZ command = null;
		try{
			JGp parameters = new JGp();
			parameters.Add(new JGB("@p1", 11, info.l));
			// The object id is passed as parameter @p1 rather than written into the text.
			Jhf having = new Jhf(new Jnd("object_id"), (JXY)1, new JtX("@p1"));
			Jhp<JhX> columns = new Jhp<JhX>();
			columns.Add(new Jnd("min_valid_version", "MINIMUM_VERSION", null));
			columns.Add(new JnB("CHANGE_TRACKING_CURRENT_VERSION", "CURRENT_VERSION", new Jhp<JhV>()));
			JMR select = new JMR(null);
			select.es(new JMk("", "sys", "change_tracking_tables"));
			select.Ng(columns);
			select.NX(having);
			JhJ writer = JhJ.h();
			writer.b(select);
			command = this.connection.sZ(new JGh(JMV.R(writer.V()), 1));
			reader = this.connection.sD(command, parameters, 0);
			// Columns are found by alias; a missing alias gives -1 and that version is skipped.
			OY columnIndex = new OY(reader.DP());
			int num = columnIndex.R("MINIMUM_VERSION", null);
			int num2 = columnIndex.R("CURRENT_VERSION", null);
			if (reader.DB()){
				if (num > -1){
					object obj = reader.sg(num, 12);
					if (obj != null){
						// A null value or a failed query leaves the field at its default of 0.
						info.f = (long)obj;
					}
				}
				if (num2 > -1){
					object obj2 = reader.sg(num2, 12);
					if (obj2 != null){
						info.H = (long)obj2;
					}
				}
			}
		}catch (System.Exception ex){
			this.connection.E(pO.Fh(ex), 2);
		}finally{
			if (reader != null){
				try{
					reader.Dt();
				}catch (System.Exception){ }
			}
			if (command != null){
				try{
					command.HN();
				}catch (System.Exception){
				}
			}
		}
	}

	/// <summary>
	/// Each part is bracketed with ] doubled, e.g. a catalog skipped by pO.YF, schema dbo and table
	/// a]b give [dbo].[a]]b].
	/// </summary>
	private string QuoteName(string catalog, string schema, string table){
		ckS cks = new ckS();
		if (!pO.YF(catalog)){
			cks.Mg("[").Mg(this.EscapeName(catalog)).Mg("].");
		}
		if (!pO.YF(schema)){
			cks.Mg("[").Mg(this.EscapeName(schema)).Mg("].");
		}
		cks.Mg("[").Mg(this.EscapeName(table)).Mg("]");
		string result = cks.ToString();
		return	result;
	}

	private string EscapeName(string name){
		string result = name == null ? name : name.Replace("]", "]]");
		return	result;
	}

	private void RemoveTableInfo(string catalog, string schema, string table){
		string text = this.QuoteName(catalog, schema, table);
		if (this.tableInfos != null && this.tableInfos.oc() > 0){
			for (int i = 0; i < this.tableInfos.oc(); i++){
				if (pO.QN(this.tableInfos.Nu(i).d, text)){
					this.tableInfos.R(i);
				}
			}
		}
	}

	/// <summary>
	/// Columns for which qY() holds come from the change table [B], and each adds an equality to
	/// the join condition. The others come from the source table [A], which is outer-joined so a
	/// deleted row still appears with nulls there. Example with id (qY) and name: SELECT
	/// [B].[SYS_CHANGE_VERSION] AS version, CAST(...) AS _cdatasync_deleted, [B].[id], [A].[name]
	/// FROM CHANGETABLE(CHANGES [t], 5) AS [B] LEFT OUTER JOIN [t] AS [A] ON [A].[id] = [B].[id].
	/// </summary>
	private string BuildQuery(QB.bu info, JOl[] columns){
		ckS cks = new ckS();
		ckS cks2 = new ckS();
		cks2.Mg("SELECT [B].[SYS_CHANGE_VERSION] AS ").Mg("version").Mg(", ");
		cks2.Mg("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS ").Mg("_cdatasync_deleted").Mg(", ");
		for (int i = 0; i < columns.Length; i++){
			if (columns[i].qY()){
				cks2.Mg("[B].[").Mg(columns[i].T()).Mg("], ");
				if (cks.Y() > 0){
					cks.Mg(" AND ");
				}
				cks.Mg("[A].[").Mg(columns[i].T());
				cks.Mg("] = [B].[").Mg(columns[i].T()).Mg("]");
			}else{
				cks2.Mg("[A].[").Mg(columns[i].T()).Mg("], ");
			}
		}
		// Drops the trailing ", " left by the last select item.
		cks2.U(cks2.Y() - 2);
		cks2.Mg(" FROM CHANGETABLE(CHANGES ");
		cks2.Mg(info.d).Mg(", ").Mg(info.f).Mg(") AS [B]");
		cks2.Mg(" LEFT OUTER JOIN ").Mg(info.d).Mg(" AS [A]");
		cks2.Mg(" ON ").Mg(cks);
		string result = cks2.ToString();
		return	result;
	}

	}

}
