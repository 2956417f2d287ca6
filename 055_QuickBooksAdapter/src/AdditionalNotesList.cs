/*
 * Holds a customer's additional notes as a list of AdditionalNotes items and turns them into
 * request XML. AddItem and ResizeTo create items stamped with add and modify minimum version 12.0.
 * BuildXml joins the XML of the included items, picking add or modify wrapper tags from Mode.
 * Callers size the list with ResizeTo before filling entries by index.
 */
using System;

namespace QuickBooksAdapter
{    
	internal sealed class AdditionalNotesList : LineList 
	{
		public AdditionalNotesList( object _package, 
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
			// The list is created on first use, so an empty list costs nothing until an item
			// arrives.
			if(Items == null)
			{
				Items = new ItemList();
			}

			AdditionalNotes np = new AdditionalNotes();
			np.SetMinVersion("12.0");
			np.SetModMinVersion("12.0");
			
			np.ParseValue(sVal);
			Items.Add(np);
		}
		
		internal override string BuildXml()
		{
			if(Items == null)
			{
				return "";
			}
			else
			{
				string sRetVal = "";
			
				// Items whose Included flag is false are skipped, so slots created by ResizeTo
				// produce no XML until they are filled and marked included.
				for(int i=0; i<Items.Size(); i++)
				{
					AdditionalNotes tempStringVal = (AdditionalNotes)Items.GetAt(i);
					if(!tempStringVal.Included)
					{
						continue;			
					}

					string attr = tempStringVal.BuildXml();

					// In modify mode (Mode 1) each note must carry its NoteID, so one is put in
					// front when the item's own XML lacks it.
					if(Mode == 1 && (attr.IndexOf("<NoteID>") < 0))
					{
						attr = tempStringVal.GetNoteIdXml() + attr;
					}

					// Output that already starts with either wrapper tag is kept as is. Otherwise
					// Mode 0 wraps it in the add tags and any other mode in the modify tags.
					if(!attr.StartsWith(tempStringVal.GetOpenTag()) &&
					   !attr.StartsWith(tempStringVal.ModOpenTag()))
					{
					   attr = 	(Mode == 0 ? tempStringVal.GetOpenTag() : tempStringVal.ModOpenTag()) +
					   			attr + 
					   			(Mode == 0 ? tempStringVal.GetCloseTag() : tempStringVal.ModCloseTag());
					}					   
					sRetVal += attr;   
				}
				return sRetVal;
			}
		}
		
		public int GetCount()
		{
			int ret = Items.Size();
			return ret;
		}
		
		public void ResizeTo(int newSize)
		{
			// Example: 3 items and newSize 5 gives diff 2, so two blank notes are appended.
			// newSize 1 gives diff -2, so the list is truncated to one item. Equal sizes change
			// nothing.
			int diff = newSize - GetCount();
			if(diff < 0)
			{
				Items.Truncate(newSize);
			}
			else
			{
				while(diff-- > 0)
				{
					AdditionalNotes tempStringVal = new AdditionalNotes();
					tempStringVal.SetMinVersion("12.0");
					tempStringVal.SetModMinVersion("12.0");
					
					Items.Add(tempStringVal);
				}
			}		
		}		
	}
}
