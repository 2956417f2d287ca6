/*
 * Shortens over-long labels on function-call select items. Rewrite recurses into compound sides,
 * runs a SubtreeWalker and then copies the select list. A function call is replaced when its label
 * is longer than 128 characters and equals, ignoring case, the label a fresh FunctionCall with the
 * same name and arguments gets; labels that differ from that generated one stay whole. The label
 * is sliced from position 0 to MaxLabelLength, and a NamedColumn keeps its qualifier. The list is
 * written back only when something changed.
 */
using System;

namespace DataProvider
{
	internal class StringTruncator : RewriteStage
	{
		private const int MaxLabelLength = 128;

		public StringTruncator(RewriteStage next, RecordList2<Exception> errors)
			: base(next, errors)
		{
		}

		public override void Rewrite(ColumnSchemaRow node, ILookupProvider context)
		{
			if (!(node is SelectStatement)) return;
			if (node is CompoundSource)
			{
				Rewrite(((CompoundSource)node).GetLeft(), context);
				Rewrite(((CompoundSource)node).GetRight(), context);
				return;
			}
			var walker = new SubtreeWalker(this, Errors, context);
			node.Accept(walker);
			var select = (DerivedTable)node;
			var columns = new ItemList2<SqlNode>();
			bool changed = false;
			foreach (var column in select.GetColumns())
			{
				if (column is FunctionCall
					&& StringUtil.EqualsIgnoreCase(column.GetLabel(), new FunctionCall(column.GetName(), ((FunctionCall)column).GetArguments()).GetLabel())
					&& column.GetLabel().Length > MaxLabelLength)
				{
					changed = true;
					var label = column.GetLabel();
					label = StringSlicer.Slice(label, 0, MaxLabelLength);
					if (column is NamedColumn)
					{
						var named = (NamedColumn)column;
						columns.Add(new NamedColumn(column.GetName(), label, named.GetArguments(), column.HasAlias(), named.GetOptions(), named.GetQualifier()));
					}
					else
					{
						var call = (FunctionCall)column;
						columns.Add(new FunctionCall(column.GetName(), label, call.GetArguments(), column.HasAlias(), call.GetOptions()));
					}
				}
				else
				{
					columns.Add(column);
				}
			}
			if (changed)
				select.SetColumns(columns);
		}
	}
}
