/*
 * Downloads and lists Dropbox files: iE sends the file path in a Dropbox-API-Arg header on a
 * download request built by WTj and streams the result into the shared sink, and iq delegates
 * listing to a fresh WTy.
 */
namespace rxo200P
{
	internal sealed class WTV : WMc
	{
		private readonly WPX settings;
		private readonly WPg sink;
		private iP download;

		internal WTV (WPX settings, WPg sink)
		{
			this.settings = settings;
			this.sink = sink;
		}
		
		public void iE (WPB file)
		{
			Wi http = WTj.t (settings, true);
			
			// The path gets a leading slash, so "docs/a.txt" is sent as {"path": "/docs/a.txt"}.
			http.l ("Dropbox-API-Arg", 
				"{\"path\": \"/" + file.X () + "\"}");
			
			download = new iP (http);
			download.p (sink);
			download.j ();
		}
		
		public WPB[] iq (WPB folder) 
		{
			WTy lister = new WTy ();
			ked<WPB> entries = lister.r (settings, folder.X());
			
			WPB[] result = entries.F (typeof (WPB));
            return result;
		}

		public void OO ()
		{
			sink.F ();
			bool active = (download != null);
			if (active)
			{
				download.X ();
			}
		}

		public void Ov ()
		{
			sink.r ();
			bool active = (download != null);
			if (active)
			{
				download.g ();
			}
		}

		public static int[] n()
		{
			int[] sources = new int[] { 1 };
			return sources;
		}
	}
}
