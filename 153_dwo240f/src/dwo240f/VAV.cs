/*
 * Makes a single client.l() call on a VqY client and then calls VqM.w. Any exception, of any type,
 * is passed to VqM.y and VqM.m instead of leaving Exec directly.
 */
using System;
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAV : RSBOperation {
		
		public void Exec (RSBContext ctx) {
			VqY client = new VqY (this);
			VqM.y (ctx, client);
			if (LA.R())
			
			{
				LA.TL (ctx, null);
				client.ji ("UsePlatformHTTPClient=true");
			}
			try 
			{
				client.l ();
				VqM.w (ctx, client);
			}
			catch (Exception ex) 
			{
				VqM.y (ctx, client, ex);
				VqM.m (ctx, ex);
			}
		}

		public string Info () {
			string info = "";
			return info;
		}
	
	}

}
