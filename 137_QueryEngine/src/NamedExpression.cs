/*
 * Base class for named expressions that hold a CaptureFilter and build column metadata from their
 * own text, name and title.
 */
namespace QueryEngine
{
	internal abstract class NamedExpression : BaseExpression, IDescribable, ExpressionNode2, IExpression, IObjectCollection, IValueNode
	{
		private CaptureFilter filter;

        public abstract ProjectionItem GetMetadata();

        public NamedExpression(string name, IExpression parent, CaptureFilter captureFilter)
			: base(name, parent)
		{
			this.AddObject(captureFilter);
			filter = captureFilter;
		}

        protected override IColumnInfo CreateColumn(int index, int position)
		{
			// A null text becomes the empty string before it fills both text slots of the
			// ColumnDefinition3.
			string text = GetText();
			if (text == null)
			{
				text = "";
			}
			IColumnInfo column = new ColumnDefinition3(index, "", "", text, text, GetName(), GetTitle(), 3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return column;
		}

        public CaptureFilter GetExtended()
		{
			CaptureFilter result;
			result = filter;
			return result;
		}
	}
}
