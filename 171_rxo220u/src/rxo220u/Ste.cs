/*
 * Wraps another storage source with closed and aborted flags and turns its failures into pp or pS
 * exceptions. Most calls first check that yI has not run, then call the source. Any exception goes
 * through HandleError, which swallows only interrupt or abort messages after yI or Bk.
 * ThrowPendingError then rethrows any error recorded on the cancel tracker.
 */
using System;

namespace rxo220u
{
	internal class Ste : SMQ, IX
	{
		private readonly SMQ source;
		private readonly SeV tracker;
		private bool closed = false;
		private bool aborted = false;

		public Ste(SMQ source, SeV cancelTracker)
		{
			this.source = source;
			tracker = cancelTracker;
		}

		public void Fr(SeS file)
		{
			EnsureOpen();
			try
			{
				source.Fr(file);
			}
			catch (Exception e)
			{
				HandleError(e);
			}
			ThrowPendingError();
		}

		public SIl Fv(SeS pFile)
		{
			EnsureOpen();
			SIl files;
			try
			{
				files = source.Fv(pFile);
			}
			catch (Exception e)
			{
				// If the error was swallowed and nothing is pending on the tracker, the value of
				// Sen.h() is returned in place of a listing.
				HandleError(e);
				ThrowPendingError();
				return Sen.h();
			}

			return files;
		}

		public void Bk()
		{
			aborted = true;
			source.Bk();
		}

		public bool Fu(SeS pFile)
		{
			EnsureOpen();
			try
			{
				return source.Fu(pFile);
			}
			catch (Exception e)
			{
				HandleError(e);
			}
			ThrowPendingError();
			return false;
		}

		public void NP(SeS fromFile, SeS toFile)
		{
			EnsureOpen();
			try
			{
				source.NP(fromFile, toFile);
			}
			catch (Exception e)
			{
				HandleError(e);
			}
			ThrowPendingError();
		}

		public void NQ(SeS fromFile, SeS toFile)
		{
			EnsureOpen();
			try
			{
				source.NQ(fromFile, toFile);
			}
			catch (Exception e)
			{
				HandleError(e);
			}
			ThrowPendingError();
		}

		public void Ng(SeS file, cIZ reader)
		{
			try
			{
				source.Ng(file, reader);
			}
			catch (Exception e)
			{
				HandleError(e);
			}
			ThrowPendingError();
		}

		public void yI()
		{
			closed = true;
			source.yI();
		}

		private void EnsureOpen()
		{
			if (closed == true)
				throw new Exception("Source is closed.");
		}

		private void ThrowPendingError()
		{
			if (tracker.E != null)
				throw Sen.w(tracker.E);
		}

		private void HandleError(Exception th)
		{
			string msg = pO.Fh(th);
			// An exception is swallowed only when the wrapper was closed or aborted and its
			// message contains "interrupted." or "aborted.", in any letter case; every other
			// exception is rethrown.
			if ((!closed && !aborted) || !msg.ToLower().Contains("interrupted.") && !msg.ToLower().Contains("aborted."))
			{
				if (th is pp)
					throw th;

				Rethrow(th);
			}
		}

		private void Rethrow(Exception th)
		{
			// A message naming HTTP protocol error 429, 502, 503, 504 or 524 becomes a pp carrying
			// that code; any other failure becomes a pS.
			ck.V(th, null, 500, "ERROR", true, new string[] { "Cannot conclude ssl handshake", "Socket is closed" });

			string msg = pO.Fh(th);
			if (pO.fY(msg, "HTTP protocol error. 429", true))
				throw new pp("429", msg);

			if (pO.fY(msg, "HTTP protocol error. 502", true))
				throw new pp("502", msg);

			if (pO.fY(msg, "HTTP protocol error. 503", true))
				throw new pp("503", msg);

			if (pO.fY(msg, "HTTP protocol error. 504", true))
				throw new pp("504", msg);

			if (pO.fY(msg, "HTTP protocol error. 524", true))
				throw new pp("524", msg);

			throw new pS(th);
		}
	}
}
