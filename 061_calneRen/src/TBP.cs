using System;
using System.Data.Odbc;
using EvdeFen.ODBC.DynamicsGP;
namespace calneRen {
/*	<summary>
	Procedure that builds the XML element of a table's record from the input
	values matching the table's columns.
	</summary>	*/
internal class TBP : TBL, UF, Wm {
	/*	<summary>
	Builds the record element and returns it as the "line" output.
	</summary>
	<param name='connection'>
	Connection object
	</param>	*/
	public void kY(TdN connection) {
		TNG builder;
		TyG input, values;
		string[] names;
		TNF<LS> parameters;
		int n;
		string name;
		int c;
		this.m(connection);
		string table = connection.Ck("table");
		string entity = TNN.U(table, 0, table.Length - 1);
		builder = new TNG();
		bool ok = !(TSm.Pn(table));
		if (!ok) {
			throw new TSG("The table must be specified in this procedure.");
		}

		input = connection.Nb();
		input.FL("connectionobject", TBr.E(connection));
		input.FL("query:table", table);

		((TdO)(object)connection).GH(new UT(), input, this);
		values = connection.Nd();
		names = values.Co();
		parameters = new TNF<LS>();
		for (n = 0; n < names.Length; n++) {
			name = names[n];
			for (c = 0; c < columns.g(); c++) {
				TdB column = (TdB)columns.K(c);
				ok = TNN.B(name, (column.U("columnname")));
				if (ok) {
					PA value = new PA(values.HN(name), PE.String);
					LS parameter = new LS(name, "", value);
					parameters.Add(parameter);
				}
			}
		}

		TBz schema = new TBz();
		schema.y(rows);
		builder.Hi("<a:").Hi(entity).Hi(">");
		builder.Hi(schema.t(parameters, null, true));
		builder.Hi("</a:").Hi(entity).Hi(">");

		connection.wd("line", (builder.ToString()));
		connection.NV();
	}
	public string FL() {
		return null;
	}
	public void kV(TyG row) {
		TdB column = ((TyH)row).x();
		columns.Add(column);
		rows.Add(row);
	}
	private TcS columns = new TcS();
	private TNF<TyG> rows = new TNF<TyG>();
}
}
