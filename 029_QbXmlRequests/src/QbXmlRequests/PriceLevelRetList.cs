/*
 * Line container whose AddLine wraps each XML fragment as an ExpenseLine, creating the list on
 * first use; GetLine returns a line by position.
 */
namespace QbXmlRequests
{
	internal sealed class PriceLevelRetList : LineContainer
	{

		internal PriceLevelRetList(object owner, string name, string groupName, string retName, string groupRetName, int addMode, int modMode, int queryMode) : base(owner, name, groupName, retName, groupRetName, addMode, modMode, queryMode)
		{
		}

		public override void AddLine(string xml)
		{
			bool isMissing = this.Lines == null;
			if (isMissing)
			{
				this.Lines = new ObjectList();
			}
			this.Lines.Add(new ExpenseLine(xml));
		}

		public ExpenseLine GetLine(int index)
		{
			ExpenseLine line;
			bool isEmpty = this.Lines == null;
			if (isEmpty)
			{
				line = null;
			}
			else
			{
				// Out-of-range indexes give null rather than an exception; with three lines, both
				// 3 and -1 return null.
				isEmpty = (index < 0 || index >= this.Lines.GetCount());
				if (isEmpty)
				{
					line = null;
				}
				else
				{
					line = (ExpenseLine)this.Lines.GetItem(index);
				}
			}
			return line;
		}
	}
}
