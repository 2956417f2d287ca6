/*
 * Defines ColumnSpec, a plain holder for a column's name, type, default and constraint. Also
 * defines three statements, LOADMEMORYQUERY, MEMORYQUERY and METAQUERY. Each reads its operands
 * from the parser in a constructor and writes them back in ToSql.
 */
using System;
using System.Data;

namespace	App.Session
{
	internal class ColumnSpec
	{
		public String ColumnName = "";
		public String DataType = "";
		public String DefaultText = "";
		public gI DefaultValue = gI.L;
		public FilterNode Constraint = null;
	}

	/// <summary>
	/// LOADMEMORYQUERY "Some data I want to save."
	/// </summary>
	internal class LoadMemoryQueryStatement : QY
	{
		public String Target;

		public LoadMemoryQueryStatement()
		{
		}

		public LoadMemoryQueryStatement( gA parser )
		{
			Target = parser.G();
			Q( parser );
		}

		public override string ToSql( QX context )
		{
			// Target is rendered through gA.R as a gW.AK token, the same type MEMORYQUERY uses for
			// its alias.
			String s = "LOADMEMORYQUERY " + gA.R( new gI( Target, gW.AK ), context );
			return s;
		}

		protected internal override QY CreateCopy()
		{
			QY copy = new LoadMemoryQueryStatement();
			return copy;
		}
	
}

	/// <summary>
	/// MEMORYQUERY "Table Name" "Some data I want to save."
	/// </summary>
	internal class MemoryQueryStatement : QY
	{
		public String Alias;

		public MemoryQueryStatement()
		{
		}

		/// <summary>
		/// Builds the statement without a parser, giving n a gW.ad token of the table name.
		/// CreateCopy relies on this constructor to carry the table name and alias.
		/// </summary>
		public MemoryQueryStatement(string tableName, string alias) {
			this.n = new gI(tableName, false, gW.ad);
			this.X = tableName;
			this.Alias = alias;
		}

		public MemoryQueryStatement( gA parser)
		{
			this.n = parser.o();
			this.X = this.n.l;
			this.Alias = parser.G();
			Q(parser);
		
		}

		public override string ToSql( QX context )
		{
			// The table name is rendered as a gW.ad token and the alias as a gW.AK token,
			// separated by a space.
			String s = "MEMORYQUERY " + gA.R( new gI( this.X, gW.ad ), context ) + " " + gA.R( new gI( this.Alias, gW.AK ), context );
			return s;
		}

		protected internal override QY CreateCopy()
		{
			QY copy = new MemoryQueryStatement(this.X, this.Alias);
			return copy;
		}
	
}

	/// <summary>
	/// METAQUERY "DatabaseTableDef"
	/// </summary>
	internal class MetaQueryStatement : QY
	{
		public String Target;

		public MetaQueryStatement()
		{
		}

		public MetaQueryStatement( gA parser )
		{
			Target = parser.G();
			Q( parser );
		}


		public override string ToSql( QX context )
		{
			String s = "METAQUERY " + gA.R( new gI( Target, gW.AK ), context );
			return s;
		}

		protected internal override QY CreateCopy()
		{
			QY copy = new MetaQueryStatement();
			return copy;
		}
	}
}
