/*
 * Opens BCrypt algorithm handles on demand and keeps one per hash name, with separate handles for
 * plain hashing and for HMAC, so callers share a provider instead of opening their own.
 * GetHashProvider and GetHmacProvider open a handle through OpenProvider on the first request and
 * return the cached handle afterwards. Names other than the four SHA constants yield IntPtr.Zero.
 * OpenProvider first asks for reusable hash objects; if that is refused, it retries without the
 * flag and clears the shared flag that IsReusable reports. Handles are closed only by the
 * finalizer.
 */
using System;
namespace fn240G
{
    internal sealed class HashProviderCache
    {
        /// <summary>
        /// There is no Dispose, so the handles stay open until the cache is collected. Each open
        /// handle is closed once and zeroed, and handles that were never opened are skipped.
        /// </summary>
        ~HashProviderCache()
        {
            if(!(hmacSha1 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(hmacSha1, 0);
                hmacSha1 = IntPtr.Zero;
            }
            if(!(hmacSha256 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(hmacSha256, 0);
                hmacSha256 = IntPtr.Zero;
            }
            if(!(hmacSha384 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(hmacSha384, 0);
                hmacSha384 = IntPtr.Zero;
            }
            if(!(hmacSha512 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(hmacSha512, 0);
                hmacSha512 = IntPtr.Zero;
            }
            if(!(sha1 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(sha1, 0);
                sha1 = IntPtr.Zero;
            }
            if(!(sha256 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(sha256, 0);
                sha256 = IntPtr.Zero;
            }
            if(!(sha384 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(sha384, 0);
                sha384 = IntPtr.Zero;
            }
            if(!(sha512 == IntPtr.Zero))
            {
                BCryptNative.CloseAlgorithmProvider(sha512, 0);
                sha512 = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Starts true and becomes false after any provider, plain or HMAC, had to be opened
        /// without HashReusableFlag. After that it applies to every handle here, and only
        /// SetReusable sets it back.
        /// </summary>
        public bool IsReusable()
        {
            bool result = reusable;
            return result;
        }

        public void SetReusable(bool value)
        {
            reusable = value;
        }

        /// <summary>
        /// Matches algorithm against the SHA constants with case-sensitive string equality and
        /// opens the HMAC handle on first use. E.g. "SHA256" returns hmacSha256, while "sha256" or
        /// null returns IntPtr.Zero without throwing.
        /// </summary>
        public IntPtr GetHmacProvider(string algorithm)
        {
            IntPtr result;
            if(algorithm == BCryptNative.Sha1)
            {
                if(hmacSha1 == IntPtr.Zero)
                {
                    OpenProvider(BCryptNative.Sha1, true, out hmacSha1);
                }
                result = hmacSha1;
            }
            else
            {
                if(algorithm == BCryptNative.Sha256)
                {
                    if(hmacSha256 == IntPtr.Zero)
                    {
                        OpenProvider(BCryptNative.Sha256, true, out hmacSha256);
                    }
                    result = hmacSha256;
                }
                else
                {
                    if(algorithm == BCryptNative.Sha384)
                    {
                        if(hmacSha384 == IntPtr.Zero)
                        {
                            OpenProvider(BCryptNative.Sha384, true, out hmacSha384);
                        }
                        result = hmacSha384;
                    }
                    else
                    {
                        if(algorithm == BCryptNative.Sha512)
                        {
                            if(hmacSha512 == IntPtr.Zero)
                            {
                                OpenProvider(BCryptNative.Sha512, true, out hmacSha512);
                            }
                            result = hmacSha512;
                        }
                        else
                        {
                            result = IntPtr.Zero;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup over the plain hash handles, which are opened without HmacFlag. The two sets
        /// of handles are independent, so asking for both kinds opens two providers.
        /// </summary>
        public IntPtr GetHashProvider(string algorithm)
        {
            IntPtr result;
            if(algorithm == BCryptNative.Sha1)
            {
                if(sha1 == IntPtr.Zero)
                {
                    OpenProvider(BCryptNative.Sha1, false, out sha1);
                }
                result = sha1;
            }
            else
            {
                if(algorithm == BCryptNative.Sha256)
                {
                    if(sha256 == IntPtr.Zero)
                    {
                        OpenProvider(BCryptNative.Sha256, false, out sha256);
                    }
                    result = sha256;
                }
                else
                {
                    if(algorithm == BCryptNative.Sha384)
                    {
                        if(sha384 == IntPtr.Zero)
                        {
                            OpenProvider(BCryptNative.Sha384, false, out sha384);
                        }
                        result = sha384;
                    }
                    else
                    {
                        if(algorithm == BCryptNative.Sha512)
                        {
                            if(sha512 == IntPtr.Zero)
                            {
                                OpenProvider(BCryptNative.Sha512, false, out sha512);
                            }
                            result = sha512;
                        }
                        else
                        {
                            result = IntPtr.Zero;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the handle straight into the caller's field, which is how the cache gets filled.
        /// Throws ORS 1005 only when both attempts fail, and reports the second status.
        /// </summary>
        private void OpenProvider(string algorithm, bool hmac, out IntPtr handle)
        {
            int flags = 0;
            if(hmac)
            {
                flags |= BCryptNative.HmacFlag;
            }
            // The first attempt adds HashReusableFlag: an HMAC request passes 8 | 32 = 40, and if
            // that is refused the retry passes just 8.
            int status = BCryptNative.OpenAlgorithmProvider(out handle, algorithm, null, flags | BCryptNative.HashReusableFlag);
            if(!(status == 0))
            {
                status = BCryptNative.OpenAlgorithmProvider(out handle, algorithm, null, flags);
                // The reusable flag is cleared only when the retry succeeds. If both attempts
                // fail, the exception is thrown and the flag keeps its value.
                if(status == 0)
                {
                    reusable = false;
                }
            }
            if(!(status == 0))
            {
                throw new ORS(1005, "Cannot open algorithm provider: " + algorithm + ". Error: " + status);
            }
        }

        /// <summary>
        /// A zero field means the handle is not open yet; the getters test for this to decide
        /// whether to open it.
        /// </summary>
        private IntPtr hmacSha1 = IntPtr.Zero;
        private IntPtr hmacSha256 = IntPtr.Zero;
        private IntPtr hmacSha384 = IntPtr.Zero;
        private IntPtr hmacSha512 = IntPtr.Zero;
        private IntPtr sha1 = IntPtr.Zero;
        private IntPtr sha256 = IntPtr.Zero;
        private IntPtr sha384 = IntPtr.Zero;
        private IntPtr sha512 = IntPtr.Zero;
        private bool reusable = true;
    }
}
