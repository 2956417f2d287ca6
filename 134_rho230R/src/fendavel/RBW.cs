/*
 * Builds one table-metadata row per table name, and only when DY.ky accepts the script. A
 * TableName input wins over the Tables list; with neither, gZ runs RBY and takes the name field of
 * each row it returns. AddTables fills the name, catalog, schema and the fixed type TABLE, calling
 * J.Qg after each.
 */
namespace fendavel {
internal class RBW : BriroTo, xM {
	public string Fy(){
		string result="";return result;
	}
	public void gZ(RRY script){
		Y(script);
		UfJ<string> tableNames;
		int index;
		RGt[] tables;
		bool flag=DY.ky(script);
		if (!flag){
		}
		else {
			tableNames=new UfJ<string>();
			flag=dmc.Ir("TableName") <= 0;
			if (!flag){
				tableNames.Add(dmc.IK("TableName"));
			}
			else {
				flag=dmc.Ir("Tables") <= 0;
				if (!flag){
					for (index=0;index < dmc.Ir("Tables");index++){
						tableNames.Add(dmc.cK("Tables",index));
					}
				}
				else {
					tables=J.cM(new RBY(),dmc);
					foreach (RGt table in tables){
						tableNames.Add(table.IK("name"));
					}
				}
			}
			AddTables(tableNames);
		}
	}
	private void AddTables(UfJ<string> tableNames){
		string tableName;
		Rhs<string> enumerator=tableNames.l();
		bool isNull;
		try {
			while (enumerator.MoveNext()){
				tableName=enumerator.Current;
				J.JV("TableName",tableName);
				J.JV("BaseCatalogName",dmd.yZ());
				J.JV("BaseSchemaName",dmd.XW());
				J.JV("TableType","TABLE");
				J.Qg();
			}
		}
		finally {
			// The enumerator is disposed even when handling a name throws.
			isNull=enumerator == null;
			if (!isNull){
				((System.IDisposable)enumerator).Dispose();
			}
		}
	}
	public RBW(){
	}
}
}
