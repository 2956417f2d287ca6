/*
 * Generates a schema script fragment for a collection, writes it to a file and returns a
 * NoOpResult. The number of arguments decides which of them are the schema, the collection and the
 * output path. Columns come from a CollectionCall when CollectionLookup.l finds the collection and
 * from an AggregateProjector otherwise, and each column becomes an attr element in the rsb:info
 * block.
 */
using System;

using Microsoft.ReportingServices.QueryDesigners;

namespace App.Records
{
	internal sealed class SchemaGenerator : StatementHandlerBase
	{
		protected internal SchemaGenerator(IConnectionContext other, Session srv, PlanNode selstmt, CommandParameters input) : base(other, srv, selstmt, input) { }

		protected internal override DataReader CreatePlan()
		{
			string schema = null;
			var collection = "";
			var outputPath = "";
			// With four or more arguments, argument 0 is skipped and arguments 1 to 3 are used;
			// with three, arguments 0 to 2 are used. With two, the schema comes from Settings.B;
			// with fewer, the schema stays null and the collection and path stay empty.
			if (Source.H().w() > 3)
			{
				schema = Source.H().N(1).MY().H("");
				collection = Source.H().N(2).MY().H("");
				outputPath = Source.H().N(3).MY().H("");
			}
			else if (Source.H().w() > 2)
			{
				schema = Source.H().N(0).MY().H("");
				collection = Source.H().N(1).MY().H("");
				outputPath = Source.H().N(2).MY().H("");
			}
			else if (Source.H().w() > 1)
			{
				schema = Settings.B;
				collection = Source.H().N(0).MY().H("");
				outputPath = Source.H().N(1).MY().H("");
			}
			if (DataHelper.dQ(schema)) { schema = Settings.B; }
			var lookup = CollectionLookup.l(new ConnectionTarget(Config.Pf(), schema, collection), Config);
			IRemoteCall call;
			if (lookup != null) { call = new CollectionCall(Session, Config.Pf()); }
			else { call = new AggregateProjector(Session, Config.Pf()); }
			var columns = call.Wk(schema, collection);
			var builder = new StringBuilderWrapper();
			builder.uq("");
			builder.uq("  <rsb:info title=\"" + collection + "\" desc=\"" + Description + "\">\n");
			builder.uq("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
			foreach (var column in columns)
			{
				var line = new StringBuilderWrapper();
				line.uq("    <attr name=\"" + column.o() + "\" xs:type=\"" + column.Bh() + "\"");
				if (column.BS()) { line.uq(" key = \"true\""); }
				if (column.w() > 0) { line.uq(" columnsize = \"" + column.w() + "\""); }
				if (column.Bi()) { line.uq(" readonly = \"true\""); }
				else { line.uq(" readonly = \"false\""); }
				if (!DataHelper.dQ(column.Bh())) { line.uq(" other:datasourcedatatype = \"" + column.Bh() + "\""); }
				if (lookup != null)
				{
					// For a found collection, columns matching P_id or _index through
					// DataHelper.dd get no bsonpath, while every projected column always gets $.
					// plus its name.
					if (!DataHelper.dd("P_id", column.o()) && !DataHelper.dd("_index", column.o()))
					{
						line.uq(" other:bsonpath = \"$." + column.o() + "\"");
					}
				}
				else { line.uq(" other:bsonpath = \"$." + column.o() + "\""); }
				line.uq("/>\n");
				builder.uq(line.ToString());
			}
			builder.uq("  </rsb:info>\n\n");
			builder.uq("  <rsb:set attr=\"collection\" value=\"" + collection + "\"/>\n");
			builder.uq("  <rsb:set attr=\"schema\" value=\"" + schema + "\"/>\n");
			builder.uq("</rsb:script>");
			try
			{
				var fileName = DataHelper.m(outputPath);
				// The path is rebuilt from the part before the last occurrence of the file name,
				// then the file name, then DataHelper.H of the path.
				var index = outputPath.LastIndexOf(fileName);
				var directory = StringHelper.e(outputPath, 0, index);
				var targetPath = directory + fileName + DataHelper.H(outputPath);
				if (!DataHelper.Q(targetPath)) { DataHelper.F(builder.ToString(), targetPath); }
			}
			catch (Exception exception) { Session.Wz(DataHelper.ki(exception), 0); }
			var result = new NoOpResult();
			return result;
		}

		private static readonly string Description = "generation schema";
	}
}
