/*
 * A line list that wraps each added string in a DepositLine and appends it to Items.
 */
namespace QuickBooksAdapter
{
	internal sealed class PlainNoteList : LineList 
	{
		internal PlainNoteList( object _package, 
		             string _parent, 
		             string _longName, 
		             string _shortName, 
		             string _version, 
		             int _inclRq, 
					 int _modRq, 
					 int _notXmlFormat) 
			: base(_package, _parent, _longName, _shortName, _version, _inclRq, _modRq, _notXmlFormat)
		{ }

		public override void AddItem(string sVal)
		{
			Items.Add(new DepositLine(sVal));
		}
	}
}
