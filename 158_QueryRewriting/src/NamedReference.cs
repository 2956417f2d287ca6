/*
 * Base for parse-tree nodes that refer to something by name, holding an immutable name, alias and
 * delimited flag plus replaceable column metadata. Owner, referenced node and parent node default
 * to null here, and subclasses override them to link the reference into the schema.
 */
namespace QueryRewriting {
	public abstract class NamedReference : SchemaNode, INamedExpression {
		private readonly string name;
		private readonly string alias;
		private readonly bool delimited;
		private ColumnMetadata2 metadata;

		public virtual string GetName() {
			return this.name;
		}

		public virtual string GetAlias() {
			return this.alias;
		}

		public virtual MappingSpec GetOwner() {
			MappingSpec result = null;
			return result;
		}

		public string GetOwnerName() {
			MappingSpec owner = this.GetOwner();
			string result;
			if (owner != null) {
				result = owner.GetName();
			} else {
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Joins the owner's full name and the name with a dot, using the alias when the name is
		/// null; the dot is added only if the owner produced text. Example: owner "s.t" and name
		/// "c" give "s.t.c"; no owner and only alias "x" give "x".
		/// </summary>
		public string GetQualifiedName() {
			TextBuilder builder = new TextBuilder();
			MappingSpec owner = this.GetOwner();
			if (owner != null) {
				builder.Append(owner.GetFullName());
			}
			if (builder.Length() > 0) {
				builder.Append(".");
			}
			if (this.GetName() != null) {
				builder.Append(this.GetName());
			} else if (this.GetAlias() != null) {
				builder.Append(this.GetAlias());
			}
			string result = builder.ToString();
			return result;
		}

		protected NamedReference(string name, string alias, bool delimited) {
			this.name = name;
			this.alias = alias;
			this.delimited = delimited;
		}

		public virtual SchemaNode GetReferencedNode() {
			SchemaNode result = null;
			return result;
		}

		public virtual bool IsComputed() {
			bool result = false;
			return result;
		}

		public virtual bool AllowsNull() {
			bool result = true;
			return result;
		}

		/// <summary>
		/// Without a referenced node the result is the NULL literal, not null.
		/// </summary>
		public virtual LiteralValue GetValueType() {
			SchemaNode node = this.GetReferencedNode();
			LiteralValue value;
			if (node != null) {
				value = node.GetSqlValue();
			} else {
				value = LiteralValue.Null();
			}
			return value;
		}

		public virtual SchemaNode GetParentNode() {
			SchemaNode result = null;
			return result;
		}

		public virtual bool IsDelimited() {
			bool result = this.delimited;
			return result;
		}

		public ColumnMetadata2 GetMetadata() {
			ColumnMetadata2 result = this.metadata;
			return result;
		}

		public void SetMetadata(ColumnMetadata2 value) {
			this.metadata = value;
		}

		public void Accept(ISchemaVisitor visitor) {
			visitor.Visit(this);
		}

		/// <summary>
		/// Only the metadata reference is copied, since name, alias and flag are readonly. The cast
		/// throws when the node is not a NamedReference.
		/// </summary>
		protected override void CopyNodeFrom(SchemaNode node) {
			NamedReference reference = (NamedReference)node;
			this.metadata = reference.metadata;
		}

		public abstract bool Equals(string value);
	}
}
