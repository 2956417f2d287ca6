using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
	/// Class to retrieve various error descriptions.
	/// </summary>
	/// <exception cref="HB">Creation of error failed - merely wrapper for generic exception.</exception>
	internal class WMi : F
    {
        /* @category constructors */
        /// <summary>
        /// Creates an exception class.
        /// </summary>
        /// <exception cref="HB">Creation of exception failed - merely wrapper for generic exception.</exception>
        protected internal WMi()
        {
            // The lookup table starts empty, so f() returns the key unchanged until entries are
            // added.
            I = new iii<string, string>();
        }

        /* @category API Condition output methods */
        public static WMi K = new WMi();

        /// <summary>
        /// Assigned by the constructor; every instance, including the shared K, has a table.
        /// </summary>
        private iii<string, string> I = null;
        /// <summary>
        /// Check if the key found in Property Cache.
        /// </summary>
        /// <param name="group_key">Key for which the property needs to be pulled from.</param>
        /// <param name="key_value">Key for which the property needs to be pulled from.</param>
        /// <returns>Return the result.</returns>
        /// <exception cref="HB">Generating error failed - merely wrapper for generic exception.</exception>
        public string f(string group_key, string key_value)
        {
            // The key itself is the fallback result for other groups and for keys with no entry.
            string result = key_value;
            // Only the OV.l group is looked up; any other group returns the key unchanged.
            if (group_key.Equals(OV.l))
            {
                string row = I.F(key_value);
                // An empty entry counts as missing, so the key is returned.
                if (!LF.Sk(row))
                {
                    result = row;  // return the key value from the property cache

                }
            }
            return result;
        }

        /// <summary>
        /// Create an HB instance based on the given exception.
        /// </summary>
        /// <param name="e">Exception.</param>
        /// <returns>Instance of HB.</returns>
        /// <exception cref="HB">Creating HB instance failed - merely wrapper for generic exception.</exception>
        public static HB B(System.Exception e)
        {
            // Every exception is wrapped with the code "300", whatever its type.
            HB CW = new HB("300", LF.jQ(e));
			return CW;
        }
    }
}
