/*
 * Stores one relation's properties both as public readonly fields and through matching getters,
 * all set by the constructor. CopyWith builds a new instance from explicit values and takes only
 * the attribute list from the source, sharing that list instance.
 */
using System.Collections.Generic;

namespace JiraConnector
{
	/// <summary>
	/// Immutable class to store information about a single relation.
	/// </summary>
	sealed class RelationInfo : MetadataItem
	{
		//' clone' 
		public static RelationInfo CopyWith(RelationInfo source, string name, string table, string schema, string alias,
			string expression, bool isUnique, bool isRequired, int ordinal, string constraint, int rank)
		{
			return new RelationInfo(name, table, schema, alias, expression, isUnique, isRequired, ordinal, constraint, rank, source.Attributes);
		}

		//' Public Methods' 
		public string GetName()
		{
			return this.Name;
		}
		public string GetTable()
		{
			return this.Table;
		}
		public string GetSchema()
		{
			return this.Schema;
		}
		public string GetAlias()
		{
			return this.Alias;
		}
		public string GetExpression()
		{
			return this.Expression;
		}
		public int GetOrdinal()
		{
			return this.Ordinal;
		}
		public string GetConstraint()
		{
			return this.Constraint;
		}
		/// <summary>
		/// C# forbids a method and a field with the same name, so the getter for field IsUnique is
		/// IsUnique2, and IsRequired() reads field IsRequired2.
		/// </summary>
		public bool IsUnique2()
		{
			return this.IsUnique;
		}
		public bool IsRequired()
		{
			return this.IsRequired2;
		}
		public int GetRank()
		{
			return this.Rank;
		}
		public string GetAttribute(string key)
		{
			return AttributeHelper.K(this.Attributes, key);
		}
		public string[] GetAttributes()
		{
			return AttributeHelper.i(this.Attributes);
		}


		/// <summary>
		/// Create a new RelationInfo object.
		/// </summary>
		public RelationInfo(string name, string table, string schema, string alias, string expression, bool isUnique, bool isRequired,
			int ordinal, string constraint, int rank, IList<string> attributes)
		{
			// No argument is checked; the attribute list is stored as passed.
			this.Name = name; this.Table = table; this.Schema = schema; this.Alias = alias; this.Expression = expression; this.IsUnique = isUnique; this.IsRequired2 = isRequired; 
				this.Ordinal = ordinal;
			this.Constraint = constraint; this.Rank = rank; this.Attributes = attributes;
		}

		//' Fields ' 
		public readonly string Name;
		public readonly string Table;
		public readonly string Schema;
		public readonly string Alias;
		public readonly string Expression; 
		public readonly bool IsUnique, IsRequired2;
		public readonly int Ordinal;
		public readonly string Constraint;
		public readonly int Rank;
		/// <summary>
		/// Within this class it is read only through AttributeHelper, by GetAttribute and
		/// GetAttributes.
		/// </summary>
		public readonly IList<string> Attributes;
	}
}
