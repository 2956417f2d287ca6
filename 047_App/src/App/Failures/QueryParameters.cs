/*
 * Holds one query's settings, which are a display name, description, filter, sort and target kept
 * as text buffers plus an integer position. Each field sits behind its own plain get/set pair. No
 * setter validates its input or changes any other field.
 */
using System.Security.Cryptography.X509Certificates;

namespace App.Failures
{
	internal class QueryParameters
	{
		#region Data

		private int position;

		// Data
		private TextBuffer2 displayName = new TextBuffer2(); 
		private TextBuffer2 description = new TextBuffer2(); 
		private TextBuffer2 extra = new TextBuffer2();
		private TextBuffer2 filter = new TextBuffer2(); 
		private TextBuffer2 sort = new TextBuffer2(); 		
		private TextBuffer2 target = new TextBuffer2();   		
		#endregion

		#region Constructor

		public QueryParameters()
		{
			// Position starts at 0 until SetPosition stores another value.
			position = 0;
		}
		#endregion

		#region Methods

		public string GetDisplayName()
		{
			string sReturn;
			// Returns whatever the buffer currently holds, so a read before any set gives the
			// buffer's initial contents.
			sReturn = displayName.b();
			return (sReturn);
		}
 
		
		public string GetDescription()
		{
			string sReturn;
			sReturn = description.b();
			return (sReturn);
		}
		
		
		public string GetFilter()
		{
			string sReturn;
			sReturn = filter.b();
			return (sReturn);
		}
		

		public string GetSort()
		{
			string sReturn;
			sReturn = sort.b();
			return (sReturn);
		}
		

		public string GetTarget()
		{
			string sReturn;
			sReturn = target.b();
			return (sReturn);
		}
		
		public int GetPosition()
		{
			int nReturn;
			nReturn = position;
			return (nReturn);
		}
		
		
	
		public void SetDisplayName(string Name)
		{
			displayName.c(Name);
		}
		
		
		
		public void SetDescription(string Value)
		{
			description.c(Value);
		}
 
		
		public void SetFilter(string Value)
		{
			// Stored as given; nothing here parses the filter text or checks it against the sort
			// or target.
			filter.c(Value);
		}
		
		
		public void SetSort(string Value)
		{
			sort.c(Value);
		}
		
		
		public void SetTarget(string Value)
		{
			target.c(Value);
		}
		
		
		public void SetPosition(int nCount)
		{
			// Any int is kept as is, including negatives or duplicates of another query's
			// position.
			position = nCount;
		}

		
		#endregion
	}
}
