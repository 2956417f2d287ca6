/*
 * Compares two schema nodes as a named reference whose GetReferencedNode is the predicate itself.
 * GetSqlValue evaluates only when both operands exist and have values, and it handles unknown
 * kinds before the notEquals flag inverts the result.
 */
namespace QueryRewriting
{
	internal sealed class BinaryPredicate : NamedReference
	{
		private readonly SchemaNode left;
		private readonly SchemaNode right;
		private readonly bool notEquals;

		/// <summary>
		/// The base flag is true exactly when an alias is given, so the shorter constructor, which
		/// passes the name as the alias, sets it whenever the name is non-null.
		/// </summary>
		public BinaryPredicate(string name, string alias, SchemaNode left, SchemaNode right, bool notEquals) : base(name, alias, !(alias == null))
		{
			 this.left = left;
			 this.right = right;
			 this.notEquals = notEquals;
		}

		public BinaryPredicate(string name, SchemaNode left, SchemaNode right, bool notEquals) : this(name, name, left, right, notEquals)
		{
		}

		public SchemaNode GetLeft()
		{
			return left;
		}

		public SchemaNode GetAlias()
		{
			return right;
		}

		public bool GetQualifiedName()
		{
			return notEquals;
		}

		public override SchemaNode GetReferencedNode()
		{
			return this;
		}

		/// 
		/// If both sides of this expression are present, then it's evaluatable.
		/// 
		public override bool HasValue()
		{
			return left != null && right != null && left.HasValue() && right.HasValue();
		}

		public override LiteralValue GetSqlValue()
		{
			if (!HasValue())
			{
				return LiteralValue.k();
			}
			LiteralValue leftType = left.GetSqlValue();
			LiteralValue rightType = right.GetSqlValue();
			bool leftUnknown = leftType == null || LiteralKind.UNKNOWN == leftType.r();
			bool rightUnknown = rightType == null || LiteralKind.UNKNOWN == rightType.r();
			bool val;
			// Before inversion, two unknown sides give false, exactly one unknown side gives true,
			// and two known sides give true only when they differ. With notEquals set, each case
			// flips, so two equal known values then yield D().
			if (leftUnknown && rightUnknown)
			{
				val = false;
			}
			else if (leftUnknown != rightUnknown)
			{
				val = true;
			}
			else
			{
				bool eqVal = leftType.Equals(rightType);
				val = !eqVal;
			}
			if (notEquals)
			{
				val = !val;
			}
			return (val ? LiteralValue.D() : LiteralValue.o());
		}

		public override object Clone()
		{
			BinaryPredicate qClone = new BinaryPredicate(base.GetName(), base.GetAlias(), left, right, notEquals);
			qClone.CopyNodeFrom(this);
			return qClone;
		}

		public override bool Equals(string str)
		{
			// A null argument gives false; otherwise StringSlice.F matches it against the
			// predicate's name.
			return str != null && StringSlice.F(str, GetName());
		}

	}

}
