/*
 * Forwards resource calls to Backend, adding work only in Flush, which flushes the base before the
 * backend, and in Release, which settles any nonzero pending value before releasing the handle.
 */
namespace QueryRewriting
{
	internal sealed class ResourceWrapper : BaseResource , IResource 
	{ 
		public void 	SetActive 	 			 	  (bool a) 
		  { Backend.SetActive (a); }
		public void 	SetEnabled			  (bool a) 
		  { Backend.SetEnabled (a); }
		public override void Flush 	 			  () 
		  { base.Flush(); Backend.Flush(); }

		public void Release (Handle a) 
		  {  		// first send the pending value
			bool b = pending != 0 ; 
			if (b) 
			  {
				pendingLog.Record (pending);
				Statistics.Add (pending); 
				Backend.Free (pending); 
				// Zeroing pending after the commit keeps a later Release from logging, counting
				// and freeing the same value twice.
				Backend.Commit(); pending = 0; 
			  }
			// now send the rest 
			Backend.Release (a); 
		  }
		public void Write    (byte[] a, int b, int f) 
		  { Backend.Write (a, b, f); }

		public void SetPriority       (int a) 
		  { Backend.SetPriority (a); }
		public void SetLimit      (int a) 
		  { Backend.SetLimit (a); }
		
		public void Activate () 
		  { Backend.Activate (); }
		public void ReleaseAll () 
		  { Backend.ReleaseAll (); }
		
		public void SetName    (string a) 
		  { Backend.SetName (a); }

		/// <summary>
		/// Frees on the backend directly, leaving pending, the log and Statistics untouched.
		/// </summary>
		public void Free    (long a) 
		  { Backend.Free (a); }
	}
}
