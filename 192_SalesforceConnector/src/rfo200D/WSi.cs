/*
 * Sends a UTF-8 body to a URL through kvf with progress events enabled and returns the bytes
 * delivered to Nu, which appends each buffer to received. F is the entry point and creates a fresh
 * handler on each call.
 */
using System.IO;


using System.Security.Cryptography;

namespace rfo200D
{
	internal class WSi : WSh
	{
		// These static methods are all that are needed to use this class
		// to upload a file to a webservice
		public static byte[] F (string urlSpec, string body, string htdigest)
		{
			byte[] bytes = Dz.ht (body, "utf-8");
			System.IO.MemoryStream headers = new System.IO.MemoryStream (bytes);
			
			WSi myhandler = new WSi ();
			kvf fileuri = new kvf (myhandler);
			fileuri.g (urlSpec, headers);
			fileuri.v ("WriteToProgressEvent=true");
			
			fileuri.Q ();
			
			byte[] toreturn = myhandler.received.L ();
			
			return toreturn;
		}

		public void Vf (int val, bool[] val1) {}
		public void lN (int val) {}
		public void O (string val, int val1, int val2, string val3, bool[] val4) {}
		public void VH (string[] val, bool[] val1) {}
		public void VM (int val, string[] val1) {}
		
		public void Nu (byte[] buffer, string progressEventName, long current, int direction)
		{
			// An IOException while appending is ignored, so that buffer is missing from the
			// returned bytes.
			try
			{
				received.yO (buffer);
			}
			catch (IOException)
			{}
		}

		private fjj received = new fjj ();
	}
}
