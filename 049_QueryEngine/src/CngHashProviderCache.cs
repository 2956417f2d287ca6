/*
 * Opens CNG hash algorithm providers for SHA1, SHA256, SHA384 and SHA512 on first request and
 * keeps one handle per algorithm, returning the same handle afterwards. Any other name yields
 * IntPtr.Zero. OpenProvider asks first for a provider with reusable hash objects. If only a plain
 * open succeeds, it clears cacheEnabled, which IsCacheEnabled reports. The handles are released
 * only by the finalizer.
 */
using System ;

namespace QueryEngine
{
	internal sealed class CngHashProviderCache
	{
		public bool IsCacheEnabled()
		{
			bool enabled = default(bool);
			enabled = cacheEnabled;
			return enabled;
		}
		
		public void SetCacheEnabled ( bool enabled )
		{
			cacheEnabled = enabled;
		}
		
		#region Fields

		IntPtr sha1Provider = IntPtr.Zero;
		IntPtr sha256Provider = IntPtr.Zero;
		IntPtr sha384Provider = IntPtr.Zero;
		IntPtr sha512Provider = IntPtr.Zero;
		
		/// <summary>
		/// Starts true, is cleared by OpenProvider when the reusable open fails, and can be
		/// overridden through SetCacheEnabled.
		/// </summary>
		bool cacheEnabled = true;

		#endregion
		
		#region Finalizer

		/// <summary>
		/// Closes each provider opened so far when the object is collected; there is no earlier
		/// release path.
		/// </summary>
		~CngHashProviderCache()
		{
      if (sha1Provider != IntPtr.Zero)
      {
        BCryptNative.BCryptCloseAlgorithmProvider(sha1Provider, 0);
        sha1Provider = IntPtr.Zero;
      }
			if ( sha256Provider != IntPtr.Zero ){
				BCryptNative.BCryptCloseAlgorithmProvider(sha256Provider, 0);
				sha256Provider = IntPtr.Zero;
			}
			if ( sha384Provider != IntPtr.Zero ){
				BCryptNative.BCryptCloseAlgorithmProvider(sha384Provider, 0);
				sha384Provider = IntPtr.Zero;
			}
			if ( sha512Provider != IntPtr.Zero ){
				BCryptNative.BCryptCloseAlgorithmProvider(sha512Provider, 0);
				sha512Provider = IntPtr.Zero;
			}
		}

		#endregion
		
    #region Methods

    /// <summary>
    /// Names are matched exactly and case-sensitively. A failed open throws from OpenProvider and
    /// leaves the field zero, so a later call tries again.
    /// </summary>
    public IntPtr GetHashProvider(string algorithm)
    {
        IntPtr provider = default(IntPtr);

        if (algorithm == "SHA1")
        {
            if (sha1Provider == IntPtr.Zero)
            {
                // Every provider is opened in plain hashing mode, so these handles compute unkeyed
                // digests.
                OpenProvider(BCryptNative.Sha1Algorithm, false, out sha1Provider);
            }
            provider = sha1Provider;
        }
        else if (algorithm == "SHA256")
        {
            if (sha256Provider == IntPtr.Zero)
            {
                OpenProvider(BCryptNative.Sha256Algorithm, false, out sha256Provider);
            }
            provider = sha256Provider;
        }
        else if (algorithm == "SHA384")
        {
            if (sha384Provider == IntPtr.Zero)
            {
                OpenProvider(BCryptNative.Sha384Algorithm, false, out sha384Provider);
            }
            provider = sha384Provider;
        }
        else if (algorithm == "SHA512")
        {
            if (sha512Provider == IntPtr.Zero)
            {
                OpenProvider(BCryptNative.Sha512Algorithm, false, out sha512Provider);
            }
            provider = sha512Provider;
        }
		else {
			provider = IntPtr.Zero;
		}
        return provider;
    }

    private void OpenProvider(string algorithm, bool hmac, out IntPtr handle)
    {
      int flags = 0;
      int status;

      if (hmac)
      {
        flags |= BCryptNative.AlgHandleHmacFlag;
      }

      // Tries the reusable-hash flag first; on failure it retries once without it, keeping the
      // HMAC flag if one was requested.
      status = BCryptNative.BCryptOpenAlgorithmProvider(out handle, algorithm, null, flags | BCryptNative.HashReusableFlag);
      if (status != 0)
      {
        status = BCryptNative.BCryptOpenAlgorithmProvider(out handle, algorithm, null, flags);
        if (status == 0)
        {
          cacheEnabled = false;
        }
      }

      if (status != 0)
      {
        throw new CodecException( 1005 , "Cannot open algorithm provider: " + algorithm + ". Error: " + status);
      }

    }

    #endregion
  }
}
