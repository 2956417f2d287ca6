/*
 * Lists site templates. Exec calls client.b() on a VqY client. JD, one of the VAW methods, stores
 * each template it receives as a VAA name/description pair. Only after the call and VqM.w complete
 * are the stored templates pushed, one output item each, in the order JD received them. The other
 * callback methods have empty bodies and ignore their arguments.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAO : RSBOperation, VAW {
		
		private VqY client;
		private RSBContext context;
		/// <summary>
		/// Buffer filled by JD and emptied into output after the client call. It is cleared at the
		/// start of each Exec so a reused instance does not emit earlier templates again.
		/// </summary>
		private JAL templates = new JAL ();
		public void Exec (RSBContext ctx) {
			context = ctx;
			client = new VqY (this);
			VqM.y (ctx, client);
			if (LA.R())
			
			{
				LA.TL (ctx, null);
				client.ji ("UsePlatformHTTPClient=true");
			}
			templates.Clear ();
			try 
			{
				client.b ();
			}
			catch (VqD ex) 
			{
				VqM.y (ctx, client, ex);
				VqM.m (ctx, ex);
			}
			catch (RSBException ex) 
			{
				VqM.y (ctx, client, ex);
				throw;
			}
			VqM.w (ctx, client);
			// Pushing is deferred until here. An RSBException is rethrown above and so skips this
			// loop.
			for (int index = 0; index < templates.m (); index++)
			{
				PushTemplate ((VAA)templates.m (index));
			}
		}

		public string Info () {
			string info = "";
			return info;
		}

		public void Lk (int code, string message) {
		}

		public void gq (string name, string title, string url, bool flag, string description) {
		}

		public void gE (string name, string title, string url, string type, string description) {
		}

		public void gL (string name, string title, string url, string type, int count) {
		}

		public void g (string name, int first, int second, string title, string url, string type, string description, int count, string extra) {
		}

		public void Lr (string name, string value) {
		}

		/// <summary>
		/// The id and title are dropped; only the name and description are kept.
		/// </summary>
		public void JD (string id, string name, string title, string description) {
			VAA template = new VAA (name, description);
			templates.Add ((object)template);
		}

		private void PushTemplate (VAA template) {
			// Null entries produce no output.
			if (template == null)
			
			{
				return;
			}
			context.SetOutput ("template", template.Q);
			context.SetOutput ("description", template.X);
			// Q is the name and X the description; both are set as outputs and also passed to
			// PushItem.
			context.PushItem (template.Q, template.X);
		}
	
	}

	/// <summary>
	/// Holder for one template: Q holds the name given to the constructor and X the description.
	/// </summary>
	internal sealed class VAA {
		public string Q;
		
		public string X;
		internal VAA () {
		}

		internal VAA (string name, string description) {
			Q = name;
			X = description;
		}
	}
}
