/*
 * Rewrites IIF(c, a, b) into a CASE routine with a null first argument followed by c, a and b. The
 * alias is carried over when IsDelimited holds.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class IifRule : ISessionResolver
	{
		public SchemaNode Rewrite(NamedReference reference)
		{
			SchemaNode result;
			if (!StringUtil.nk("IIF", reference.GetName()))
				return reference;
			RoutineReference routine = (RoutineReference)reference;
			ColumnCollection<SchemaNode> arguments = new ColumnCollection<SchemaNode>();
			arguments.Add(null);
			// Indexes 0 to 2 directly, relying on CanRewrite having required exactly three
			// arguments.
			arguments.Add(routine.GetArguments().N(0));
			arguments.Add(routine.GetArguments().N(1));
			arguments.Add(routine.GetArguments().N(2));
			if (reference.IsDelimited())
				result = new RoutineReference("CASE", routine.GetAlias(), arguments);
			else
				result = new RoutineReference("CASE", arguments);
			return result;
		}

		public bool CanRewrite(NamedReference reference)
		{
			if (!(reference is RoutineReference))
				return false;
			RoutineReference routine = (RoutineReference)reference;
			return StringUtil.nk("IIF", routine.GetName()) && 3 == routine.GetArguments().j();
		}
	}
}
