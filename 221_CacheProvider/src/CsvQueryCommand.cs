/*
 * Exports a query's result into another data source named by a URL. Prepare takes the target scope
 * and destination from the export part of c, splits the URL into scheme and connection string, and
 * replaces c with the export's inner query rendered in the configured dialect. Execute runs that
 * query through the base class and creates the target table from the result columns. It then
 * inserts each row through one prepared, parameterised statement and returns the summed
 * affected-row count. Without a scheme the base result is returned unchanged.
 */
using System;

namespace CacheProvider {
	internal sealed class CsvQueryCommand : ProviderCommand {
		private Scope target;
		private string destination;
		private string scheme;
		private string destinationConnection;

		protected internal override void Prepare() {
			xtA export = base.c.R();
			this.target = export.x();
			this.destination = export.P();
			// The URL falls back from the destination to the scope's g(), Y() and L() values,
			// taking the first that is not blank.
			string url = this.destination;
			Scope scope = this.target;
			string[] parts;
			xKG builder;
			bool present = !StringUtil.pb(url);
			if (!present) {
				url = scope.g();
			}
			present = !StringUtil.pb(url);
			if (!present) {
				url = scope.Y();
			}
			present = !StringUtil.pb(url);
			if (!present) {
				url = scope.L();
			}
			// Only a split into exactly two parts sets scheme and destinationConnection, so a URL
			// without :// leaves both null.
			parts = CsvQueryCommand.SplitUrl(url);
			present = parts == null || !(parts.Length == 2);
			if (!present) {
				this.scheme = parts[0];
				this.destinationConnection = parts[1];
			}
			// A missing scheme throws unless AllowMissingUrlScheme is set; in that case c is kept
			// as it is and Execute passes the base result through.
			present = !StringUtil.pb(this.scheme);
			if (!present) {
				present = ConnectorRegistry.ProviderSettings.n(SettingKey.AllowMissingUrlScheme);
				if (!present) {
					string code = StringUtil.gZ(xmz.u());
					string format = "Invalid database URL: '{0}'";
					object[] args = new object[1] {
						url
					};
					throw new ConnectorException(code, ExceptionFactory.Q(format, args));
				}
			} else {
				builder = xKG.u(ConnectorRegistry.ProviderSettings.I(SettingKey.SqlDialect));
				base.c = SqlStatement.Q(builder.Sa(export.k()));
			}
			base.Prepare();
		}

		protected internal override CommandResult Execute() {
			CommandResult result = base.Execute();
			IPipeline pipeline;
			ColumnDescriptor[] columns;
			SqlStatement createQuery, rowQuery;
			xqt statement;
			EntityList<xqx> parameters;
			int count;
			CommandResult rowResult, total;
			bool present = !StringUtil.pb(this.scheme);
			if (!present) {
				total = result;
			} else {
				pipeline = CsvQueryCommand.CreatePipeline(this.scheme, this.destinationConnection);
				// Df() is called before any statement is sent, and De() after the last row.
				pipeline.Df();
				columns = result.sU();
				createQuery = SqlStatement.Q(CsvQueryCommand.BuildCreateSql(this.target, columns));
				pipeline.e(new xqt(createQuery, 1), null, 0);
				rowQuery = SqlStatement.Q(CsvQueryCommand.BuildRowSql(this.target, columns));
				statement = new xqt(rowQuery, 1);
				pipeline.Do(statement);
				parameters = CsvQueryCommand.CreateParameters(columns);
				count = 0;
				while (result.so()) {
					// Parameters are filled by column index, which matches the column order used
					// by BuildRowSql and CreateParameters.
					for (int i = 0; i < parameters.d(); i++) {
						parameters.GA(i).R(result.se(i));
					}
					rowResult = pipeline.e(statement, parameters, 0);
					count += rowResult.sN();
				}
				pipeline.De();
				total = new RowCountResult(count);
			}
			return total;
		}

		private static string BuildCreateSql(Scope target, ColumnDescriptor[] columns) {
			xKG builder = xKG.I();
			builder.x(new xiA(null));
			builder.E(target);
			ExpressionList<xib> definitions = new ExpressionList<xib>();
			for (int i = 0; i < columns.Length; i++) {
				ColumnDescriptor column = columns[i];
				xib definition = new xib();
				definition.H = column.g();
				// string.Concat turns each of the two column values into text, giving an empty
				// string for null.
				definition.V = string.Concat(column.n());
				definition.l = string.Concat(column.O());
				definition.m = column.c() ?? "";
				definition.bqi = column.HS();
				definitions.Add(definition);
			}
			builder.I(definitions);
			string sql = builder.R();
			return sql;
		}

		private static string BuildRowSql(Scope target, ColumnDescriptor[] columns) {
			xKG builder = xKG.I();
			builder.B(new DeleteStatement(null));
			builder.E(target);
			ExpressionList<ColumnNode> assignments = new ExpressionList<ColumnNode>();
			for (int i = 0; i < columns.Length; i++) {
				ColumnDescriptor column = columns[i];
				// Each column gets a positional ? parameter, in result column order.
				assignments.Add(new Selector(column.g(), new NamedParameter("?")));
			}
			builder.j(assignments);
			builder.Q(assignments);
			string sql = builder.R();
			return sql;
		}

		private static EntityList<xqx> CreateParameters(ColumnDescriptor[] columns) {
			EntityList<xqx> parameters = new EntityList<xqx>();
			for (int i = 0; i < columns.Length; i++) {
				ColumnDescriptor column = columns[i];
				parameters.Add(new xqx(column.g(), column.W(), null));
			}
			return parameters;
		}

		private static IPipeline CreatePipeline(string scheme, string connectionString) {
			IPipeline pipeline;
			ConnectionContext context;
			ConnectionStringReader reader;
			ConnectionStringPair pair;
			// Only the csv scheme gets a pipeline; any other scheme throws with an empty error
			// code.
			bool supported = TextUtil.k(scheme, "csv");
			if (supported) {
				pipeline = new xFF(null);
			} else {
				string code = "";
				string format = "Invalid database URL: '{0}'";
				object[] args = new object[1] {
					scheme
				};
				throw new ConnectorException(code, ExceptionFactory.Q(format, args));
			}
			context = new pK("Data Export Provider");
			// The whole connection string is stored under _connection, then each parsed key/value
			// pair is added; a parse error ends parsing and keeps the pairs read so far.
			context.vb("_connection", connectionString);
			reader = new ConnectionStringReader(connectionString);
			while (true) {
				try {
					pair = reader.P();
					if (pair == null) {
						break;
					}
					context.vb(pair.I, pair.R);
				} catch (Exception) {
					break;
				}
			}
			pipeline.Dq(context);
			return pipeline;
		}

		private static string[] SplitUrl(string url) {
			string[] parts = null;
			if (url != null) {
				string lower = url.ToLower();
				int index = lower.IndexOf("://");
				if (index > -1) {
					parts = new string[2] {
						TextUtil.g(url, 0, index),
						TextUtil.g(url, index + 3, url.Length)
					};
				}
			}
			return parts;
		}
	}
}
