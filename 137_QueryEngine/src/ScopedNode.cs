/*
 * A JoinStatement with a correlated flag, an outer-join flag and its own list of expression parts.
 * The one-argument constructor takes both flags from a ScopedNode source, or treats any other
 * statement as correlated and not an outer join. CopyFrom copies the source's parts list, or
 * starts an empty one.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal class ScopedNode : JoinStatement
	{
		private bool uncorrelated;
		private bool outerJoin;

		public ScopedNode(JoinStatement source) : this(source, source is ScopedNode ? ((ScopedNode)source).IsCorrelated() : true,
				source is ScopedNode ? ((ScopedNode)source).outerJoin : false)
		{
		}

		private NodeList<Expression> parts = new NodeList<Expression>();

		public ScopedNode(JoinStatement source, bool correlated, bool isOuterJoin) : base(source.GetDialect())
		{
			// Stored negated; IsCorrelated negates it back.
			uncorrelated = !correlated;
			outerJoin = isOuterJoin;
			CopyFrom(source);
		}

		public NodeList<Expression> GetParts()
		{
			NodeList<Expression> result = parts;
			return result;
		}

		public override object Copy()
		{
			ScopedNode copy = new ScopedNode(this);
			object result = copy;
			return result;
		}

		protected override void CopyFrom(DbObject source)
		{
			base.CopyFrom(source);
			if (source is ScopedNode)
			{
				parts = (NodeList<Expression>)((ScopedNode)source).parts.Copy();
			}
			else
			{
				parts = new NodeList<Expression>();
			}
		}

		public bool IsCorrelated()
		{
			bool result = !uncorrelated;
			return result;
		}

		public bool IsOuterJoin()
		{
			bool result = outerJoin;
			return result;
		}
	}
}
