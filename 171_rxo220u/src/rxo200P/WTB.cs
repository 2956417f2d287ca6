/*
 * Wraps another WMc and, after each iE or iq call, throws the error held in the shared WPg sink's
 * dhr field; OO and Ov pass straight through without that check.
 */
namespace rxo200P
{
	internal class WTB : WMc
	{
		private readonly WMc inner;
		private readonly WPg sink;
		
		public WTB (WMc inner, WPg sink)
		{
			this.inner = inner;
			this.sink = sink;	
		}
		
		public void iE (WPB file)
		{
			inner.iE (file);
			ThrowIfFailed ();	
		}

		public WPB[] iq (WPB folder)
		{
			WPB[] entries = inner.iq (folder);
			ThrowIfFailed ();
			WPB[] result = entries;
			
			return result;
		}

		public void OO ()
		{
			inner.OO ();
		}

		public void Ov ()
		{
			inner.Ov ();
		}

		private void ThrowIfFailed ()
		{
			bool failed = (sink.dhr != null);
			if (failed)
			{
				throw WPA.d (sink.dhr);
			}
		}
	}
}
