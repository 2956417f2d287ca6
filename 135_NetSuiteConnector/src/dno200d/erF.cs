/*
 * Performs one HTTP request for a JSON result and feeds the body into an erB that captures the
 * paging values. oo sets up the request and registers this object for transfer events. R stores
 * the status code, c passes the Content-Type on, and A decodes body bytes as UTF-8 so v can
 * forward the characters. Errors seen during the transfer are kept in M and thrown once the
 * request returns. k, a and p then expose the captured count, offset and hasMore.
 */
using System;

namespace dno200d
{
	internal class erF : LF, wq, wt, Fv
	{
		public string oJ()
		{
			string ret = "";
			
			return ret;
		}

		/// <summary>
		/// Sends postdata as a JSON request with auth scheme NONE to the URL built by erv.r.
		/// </summary>
		public void oo(wvy args)
		{
			eh tds = new eh(args.bX());
			
			wz tdshttp = new wz(tds);
			tdshttp.x(this);
			tdshttp.k(args.HN("postdata"));
			
			string path = args.HN("");
			
			tds.II(erv.r(args, args.bX(), path));
			tds.Io("application/json");
			tds.Im("NONE");
			
			processor = new erB(args);
		  processor.p(true);
			processor.q(args.HN("repeatpath"));

			decoder = new AF("utf-8", this);
		
			try
			{
				tdshttp.D(path);
			}
			catch (io e)
			{
				// A search error naming a record is rethrown as si; any other io error is rethrown
				// unchanged.
				if (Av.cW(e).Contains("Search error occurred: Record '"))
				{
					throw new si(e.V());
				} 
				else
				{
					throw e;
				}
			}
				
			// Errors recorded by the callbacks are raised only here, after the transfer has
			// finished.
			if (M != null)
			{
				throw new io("HttpException", Av.cW(M), M);
			}
		}

  public int k()
  {
    int ret = processor.count;
    
    return ret;
  }
  
  public int a()
  {
    int ret = processor.offset;
    
    return ret;
  }
  
  public bool p()
  {
    bool ret = processor.hasMore;
    
    return ret;
  }
  
		public void U(int code, string text) {}

		public void H(int code, string message) 
		{
		  // Only the first non-zero error code is kept.
		  if ((M == null) && (code != 0))
		  {
		    M = new io(code.ToString(), message);
		  }
		}
		
		public void t(int code, string name, string value) {}

		public void L(string name, bool[] flags) {}
		
		public void i(string first, string second, string third, string fourth, string fifth, bool flag) {}
		
		public void R(string version, int status, string reason)
		{
		  statusCode = status;
		}
		
		public void A(int type, long position, int length, byte[] data)
		{
		   // Only type 1 chunks are decoded. After the first decoding failure, later chunks are
		   // skipped.
		   if ((type == 1) && (M == null))
		   {
		     try
		     {
		        decoder.D(data, 0, data.Length);
		     }
		     catch (System.Exception e)
		     {
		       M = e;
		     }
		   }
		}
		
		public void s(string name, int code, string text) {}
		
		public void H(int code) {}
		public void b(int code, string text) {}
		
		public void c(string name, string value)
		{
			if (name.Equals("Content-Type"))
			{
				processor.p(value);
			}
		}
		
		public void A(byte[] data, string first, string second, string third, bool[] flags) {}

		public void b(string text) {}
		public void c(int code) {}
		
		public void v(char[] buffer, int offset, int length)
		{
		  // Bodies of 400 and 403 responses are not parsed, so count and hasMore stay at their
		  // defaults and the paging loops end.
		  if ((statusCode != 400) && (statusCode != 403))
		  {
			  processor.f(buffer, offset, length);
		  }
		}
		
		private int statusCode = 0;
		
		public System.Exception M = null;
		
		private AF decoder = null;
		
		private erB processor = null;
	}
}
