/*
 * Lists the versions of one file in a document library and pushes one output item per version.
 * Exec refuses to run when LA.R() holds. Otherwise it passes the library input through LA.LU with
 * "Shared Documents", gives the library and file to a VJZ client, and reads each version's
 * comment, author, date, size, url and number by index. An exception inside the try goes to VqM.y
 * and VqM.m. Of the VDZ callbacks, only V does any work.
 */
using System;
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAE : RSBOperation, VDZ {
		
		private RSBContext context;
		public void Exec (RSBContext ctx) {
			context = ctx;
			VJZ client = new VJZ (this);
			VqM.y (ctx, client);
			if (LA.R())
			
			{
				throw VAB.y ("SharePoint Exception", "This operation is not supported in the GAE platform.");
			}
			string library = LA.LU (ctx.GetInput ("library"), "Shared Documents");
			VqM.S ("file", ctx);
			client.BR (library);
			string file = ctx.GetInput ("file");
			try 
			{
				client.Bx (file);
				VqM.w (ctx, client);
				// The version number serves as both the output id and part of the pushed label,
				// e.g. "report.docx version: 2.0".
				for (int index = 0; index < client.Q (); index++)
				{
					ctx.SetOutput ("comments", client.c (index));
					ctx.SetOutput ("createby", client.Q (index));
					ctx.SetOutput ("date", client.S (index));
					// Concatenating with an empty string turns the size value into text for
					// SetOutput.
					ctx.SetOutput ("size", "" + client.e (index));
					ctx.SetOutput ("url", client.R (index));
					ctx.SetOutput ("version", client.v (index));
					ctx.SetOutput ("file", file);
					ctx.SetOutput ("library", library);
					ctx.SetOutput ("id", client.v (index));
					ctx.PushItem (file + " version: " + client.v (index), null);
				}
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

		public void s (string name, string url, string title, string created, string modified, string author, string editor, bool isFolder) {
		}

		public void B (string name, string url, string title, long size, string created, string modified) {
		}

		public void k (int code, string name, string message) {
		}

		/// <summary>
		/// handled is a one-element array so the result can be returned through handled[0]. If VB.n
		/// throws, the exception is swallowed and handled[0] keeps its earlier value. context must
		/// already be set by Exec.
		/// </summary>
		public void V (byte[] data, string name, string url, string type, bool[] handled) {
			try 
			{
				handled[0] = VB.n (context, data, handled[0]);
			}
			catch (Exception) {
			}
		}
	
	}

}
