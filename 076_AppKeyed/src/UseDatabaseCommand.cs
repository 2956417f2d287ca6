/*
 * Builds the statement for USE: after parser.A("USE") and ParserHelper.R, the string from
 * parser.O() is stored as the database name and exposed through GetDatabaseName.
 */
using System;

namespace App.Keyed
{
	internal sealed class UseDatabaseCommand : Statement {
		private string databaseName;
		
		public UseDatabaseCommand(SqlParser parser, IStatementFactory factory) : base(factory) {
			parser.A("USE");
			ParserHelper.R(this, parser);
			this.databaseName = parser.O();
			// A trailing token or a missing name is a syntax error.
			if (!parser.On() || databaseName == null) {
				throw ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new Object[0]);
			}
		}
		
		private UseDatabaseCommand() : base(null) { }
		
		public string GetDatabaseName() {
			return this.databaseName;
		}

		public override void WriteTo(ResultWriter writer) {}
		
		public override object Clone() {
			UseDatabaseCommand copy = new UseDatabaseCommand();
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(Statement source) {
			base.CopyFrom(source);
			UseDatabaseCommand other = (UseDatabaseCommand)source;
			// A clone holds the same name string, so GetDatabaseName on it returns the source's
			// value.
			this.databaseName = other.databaseName;
		}
	}
}
