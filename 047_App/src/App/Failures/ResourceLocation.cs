/*
 * Keeps a resource's title, URL, path and length as a simple value object. Setters overwrite the
 * stored value and getters return the latest one. Length is a 64-bit count that starts at zero.
 */
using System.Windows.Forms;


namespace App.Failures
{
	internal class ResourceLocation
	{
		#region Data

		private long length;		// length of the resource
		private bool state;
		
				private TextBuffer2 title = new TextBuffer2(); 
				private TextBuffer2 auxiliary = new TextBuffer2(); 
				private TextBuffer2 url = new TextBuffer2(); 
				private TextBuffer2 path = new TextBuffer2(); 
				private TextBuffer2 reserved = new TextBuffer2(); 
		#endregion

		#region Constructor

		public ResourceLocation()
		{
			length = 0;
			state = false;
		}

		#endregion

		#region Methods

		public string GetTitle()
		{
			string sReturn;
			sReturn = title.b();
			return (sReturn);
		}
		
		
		public string GetUrl()
		{
			string sReturn;
			sReturn = url.b();
			return (sReturn);
		}
		
		
		public string GetPath()
		{
			string sReturn;
			sReturn = path.b();
			return (sReturn);
		}
		
		
		public long GetLength()
		{
			long nReturn;
			nReturn = length;
			return (nReturn);
		}

		public void SetTitle(string Name)
		{
			title.c(Name);
		}

		
		public void SetUrl(string Value)
		{
			// Title, URL and path are independent, so setting the URL leaves the path and title
			// unchanged.
			url.c(Value);
		}

		public void SetPath(string Value)
		{
			path.c(Value);
		}
		
		public void SetLength(long nTotal)
		{
			// No range check, so a negative length reaches GetLength unchanged.
			length = nTotal;
		}

		#endregion
	}
}
