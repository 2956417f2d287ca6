/*
 * Wraps a CryptoAPI provider context handle and a key handle, and frees both through L, which the
 * finalizer also calls. g acquires the context after dropping any handles already held, so it must
 * run before A, q or R create or import a key into that context. v exposes the provider handle.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace ralriRen
{
	/// <summary>
	/// Wraps a cryptographic provider context and a key handle.
	/// </summary>
	internal sealed class fTk
	{
		private IntPtr hProv;
		private IntPtr hKey;

		internal fTk()
		{
			hProv = IntPtr.Zero;
			hKey = IntPtr.Zero;

		}

		~fTk()
		{
			L();
		}

		internal IntPtr v()
		{
			IntPtr result = hProv;
			return result;
		}

		/// <summary>
		/// Releases system resources.
		/// </summary>
		internal void L()
		{
			ReleaseContext();
			DestroyKey();
		}

		private void ReleaseContext()
		{
			if (hProv != IntPtr.Zero)
			{
				nsoftware.Sys.Internal.Public.WinSSL.CryptReleaseContext(hProv, 0);
				hProv = IntPtr.Zero;
			}
		}

		private void DestroyKey()
		{
			if (hKey != IntPtr.Zero)
			{
				nsoftware.Sys.Internal.Public.WinSSL.CryptDestroyKey(hKey);
				hKey = IntPtr.Zero;
			}
		}

		internal void e(string provider, string container)
		{
			g(provider, container, 0U);
		}



		internal void g(string provider, string container, uint capabilities)
		{
			// Frees any handles held from an earlier call before acquiring new ones.
			L();

			// An empty provider name is passed on as null.
			if (provider != null && provider.Length == 0)
				provider = null;

			uint provType = 1; //Our default provider type

			//first attempt...
			bool hr = nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext(
					ref hProv,
					container,
					provider,
					provType,
					capabilities); 
			if (!hr)
			{

				// The retry runs only when flag 16 is absent; with flag 16 set, a failed acquire
				// returns without throwing.
				if ((capabilities & 16U) != 16U)
				{
					// Only this error code leads to a retry with flag 8 added; any other error
					// throws at once.
					if (-2146893802 == NSSystem.GetLastError())
					{
						//try again with a new key set created...
						hr = nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext(
							ref hProv,
							container,
							provider,
							provType,
							8U | capabilities);
						if (!hr)
						{

							//failing once more--time to give up...
							string msg = string.Format("Could not create new keyset: {0}", NSSystem.FormatLastError());
							throw new Boo(221, msg);
						}
					}
					else
					{

						//definite failure...
						string msg = string.Format("Could not acquire CSP: {0}", NSSystem.FormatLastError());
						throw new Boo(221, msg);
					}

				}
			}

		}

		internal void A(int algid, uint capabilities)
		{
			q(algid, capabilities, 1);
		}

		internal void q(int algid, uint capabilities, int exportable)
		{
			// Capabilities go into the upper 16 bits and exportable into the low bits; for
			// example, capabilities 1024 with exportable 1 gives 0x04000001.
			uint algorithmFlags = capabilities << 16 | (uint)exportable;

			bool result = nsoftware.Sys.Internal.Public.WinSSL.CryptGenKey(hProv, algid, algorithmFlags, ref hKey);
			if (!result)
			{
				throw new Boo(222, "Could not generate key.");
			}

		}

		internal void R(byte[] blob, uint flags)
		{
			bool result = nsoftware.Sys.Internal.Public.WinSSL.CryptImportKey(
				hProv,
				blob,
				blob.Length,
				IntPtr.Zero,
				flags,
				ref hKey);
			if (!result)
			{
				throw new fTY(NSSystem.GetLastError(), "Could not import key.");
			}
		}
	}
}
