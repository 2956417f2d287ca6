/*
 * Unpivots source columns into two output columns. The first two call arguments name the output
 * columns, and the rest name source columns; the longest source name sets the size of the second
 * output column. gq builds the output pair from the first source child column and requires every
 * child to share its type. vs wraps each input row's values and the source names in an
 * UnpivotRows, and sM skips children named like either output column.
 */
using System;
using cNU;
using cQU;
using cfv;
using cLZ;
using cLr;
using UCR;
using UHg;
using UHR;
using UIk;
namespace ConnectionProperties
{
	internal sealed class UnpivotNode : UeN
	{
		private ElementList<string> valueNames;
		private ElementList<string> outputNames;
		private int maxNameLength = 0;
		public UnpivotNode(FunctionCall2 call, IParent parent, ElementList<FilterBuilder> tables) : base(((ColumnEntry)call).e(), parent)
		{
			this.ReadArguments(call);
		}
		private void ReadArguments(FunctionCall2 call)
		{
			this.valueNames = new ElementList<string>();
			this.outputNames = new ElementList<string>();
			ColumnEnumerator<IParameterValue> arguments = call.e().N();
			try
			{
				while (arguments.MoveNext())
				{
					IParameterValue argument = arguments.get_Current();
					// Arguments one and two become output names. For example, arguments val, col,
					// q1, q2, total give outputs val and col, value names q1, q2, total, and
					// maxNameLength 5.
					if (this.outputNames.fs() < 2)
					{
						this.outputNames.Add(((ColumnEntry)argument).V());
						continue;
					}
					string name = ((ColumnEntry)argument).V();
					if (name.Length > this.maxNameLength)
					{
						this.maxNameLength = name.Length;
					}
					this.valueNames.Add(name);
				}
			}
			finally
			{
				if (arguments != null)
				{
					((IDisposable)arguments).Dispose();
				}
			}
		}
		public override void sM(IChildNode node, IChildNode child)
		{
			// Children named like either output column, ignoring case, are not passed to the base.
			if (child != null && (StringHelper.EqualsIgnoreCase(child.vc(), this.outputNames.Kf(0)) || StringHelper.EqualsIgnoreCase(child.vc(), this.outputNames.Kf(1))))
			{
				return;
			}
			base.sM(node, child);
		}
		protected override void vM(IBinder binder)
		{
		}
		protected override ColumnInfo[] gq()
		{
			IParent[] sources = this.m();
			ColumnInfo[] result;
			if (sources == null || sources.Length == 0)
			{
				throw new Exception("Unpivot columns should be specified.");
			}
			result = null;
			int valueType = 2147483647;
			IParent[] list = sources;
			int sourceIndex = 0;
			while (sourceIndex < list.Length)
			{
				IParent source = list[sourceIndex];
				int index = 0;
				while (index < source.PW().Length)
				{
					IParent child = source.PW()[index];
					ColumnInfo column = child.ss(child.Pb(), index);
					// Only the first child column sets the pair: its type, sizes and flags pass to
					// the first output column. The second output column uses type 16, the same
					// type UnpivotRows gives its name values.
					if (result == null)
					{
						valueType = column.p();
						ColumnInfo[] pair = new ColumnInfo[2];
						pair[0] = new ColumnDefinition(this.Pf(), column.N(), column.k(), this.vc(), this.vc(), this.outputNames.Kf(0), this.outputNames.Kf(0), column.p(), column.H(), column.t(), column.w(), column.Ue(), column.UN(), column.Uq(), column.UJ(), column.UO(), column.Uc(), column.Uv(), column.Uk(), null, null, null);
						pair[1] = new ColumnDefinition(this.Pf(), "", "", this.vc(), this.vc(), this.outputNames.Kf(1), this.outputNames.Kf(1), 16, 0, this.maxNameLength, 0, 0, false, false, false, true, true, false, false, null, null, null);
						result = pair;
					}
					else
					{
						// Any later child with a different p() type stops the build.
						if (column.p() != valueType)
						{
							throw new Exception("Incomparable type of unpivot columns.");
						}
					}
					index++;
				}
				sourceIndex++;
			}
			ColumnInfo[] columns = result;
			return columns;
		}
		protected override QueryResult vs(IRowValue row)
		{
			QueryResult result = new UnpivotRows(this.valueNames , this.Q(row), this.Q());
			return result;
		}
		protected override IValueNode IO(QueryResult result, int index)
		{
			// The cast holds for UnpivotRows, whose MO returns either the stored value or a new
			// UHc.
			IValueNode value = (IValueNode)result.MO(index);
			return value;
		}
	}
}
