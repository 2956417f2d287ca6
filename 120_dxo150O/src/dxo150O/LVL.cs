/*
 * Splits writes between the response stream and an LVr cache buffer, so one pass of script output
 * reaches the client and is captured for caching. Hp closes both sides, while M closes only the
 * cache side, which is how LVD commits the captured bytes.
 */
using System;
namespace dxo150O
{
	internal sealed class LVL : LxZ
	{
		private LxZ response = null;

		private LVr cache = null;

		private LOW context = null;

		/// <summary>
		/// When true, failures writing to the cache are logged and swallowed so the response keeps
		/// flowing; when false, they propagate to the caller.
		/// </summary>
		public bool O = true;

		public LVL(LxZ responseStream, LVr cacheStream, LOW owner)
		{
			response = responseStream;
			cache = cacheStream;
			context = owner;
		}

		public override void Hp()
		{
			if (response != null)
			{
				response.Hp();
				response = null;
			}
			if (cache != null)
			{
				cache.Hp();
				cache = null;
			}
		}

		public void M()
		{
			if (cache != null)
			{
				cache.Hp();
				cache = null;
			}
		}

		public LVr t()
		{
			LVr result = cache;
			return result;
		}

		public override void HK()
		{
			if (response != null)
			{
				response.HK();
			}
			if (cache != null)
			{
				cache.HK();
			}
		}

		public override void HX(byte[] data)
		{
			if (response != null)
			{
				response.HX(data);
			}
			if (cache == null)
			{
				return;
			}
			if (!O)
			{
				cache.HX(data);
				return;
			}
			try
			{
				cache.HX(data);
			}
			catch (Exception ex)
			{
				context.bkh.M("Could not write to cache stream.", ex);
			}
		}

		public override void HX(int value)
		{
			if (response != null)
			{
				response.HX(value);
			}
			if (cache == null)
			{
				return;
			}
			if (!O)
			{
				cache.HX(value);
				return;
			}
			try
			{
				cache.HX(value);
			}
			catch (Exception ex)
			{
				context.bkh.M("Could not write to cache stream.", ex);
			}
		}
	}
}
