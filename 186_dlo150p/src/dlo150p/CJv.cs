/*
 * Exposes the _rsb object. script reports the current script file, while templateCacheFile and
 * templateCacheKey read and write the template cache of the thread's widget. The cache properties
 * only act when thread.byb is a CoZ; otherwise reads return null and writes do nothing.
 */
using System;

namespace dlo150p
{
	/// <summary>
	/// Properties of the rsb object. Valid properties are:
	/// script : the rsb script file name.
	/// templateCacheFile : the template cache file that the rsb should load or NULL.
	/// templateCacheKey : the key for the template cache file that the rsb should load or NULL.
	/// </summary>
	internal sealed class CJv : Cak
	{
        public string K = "*";
        private ChJ thread = null;

		public CJv(ChJ uriThread)
			: base()
		{
			thread = uriThread;
			M = "_rsb";
		}

		public override Cat Rf(string encode, bool isNamed)
		{
			CJv dyContext = new CJv(thread);
			dyContext.K = encode;
			Cat result = dyContext; ;

			return result;
		}

		public override string Ol(string Value, bool isNamed)
		{
			// This stays null for names other than the three known ones, and for the cache
			// properties when the widget is not a CoZ.
			string toReturn = null;
			Caf key = (Caf)thread.bxw.I.B();

			if (Value.Equals("script"))
			{
				string filename = Cff.cj(Cff.A(key.r()));
				CJB req = Cmv.I();
				toReturn = filename;

				if (req != null)
				{
					string tmpStr = Cff.cj(thread.bxw.O);

					// When a request is present and the script path contains the shorter
					// thread.bxw.O path, the result is given a ~/ prefix instead of the full path.
					if ((filename.IndexOf(tmpStr) != -1) && (tmpStr.Length < filename.Length))
					{
						toReturn = "~/" + Cuo.c(filename, tmpStr.Length);
					}
                }
			}
            else if (Cuo.S((string)Value, "templateCacheFile"))
            {
				if (thread.byb is CoZ)
				{
                    CoZ widget = (CoZ)thread.byb;
                    Coq tCache = widget.Q();
					toReturn = tCache.h();
                }
            }
            else if (Cuo.S((string)Value, "templateCacheKey"))
            {
				if (thread.byb is CoZ)
				{
                    CoZ widget = (CoZ)thread.byb;
                    Coq tCache = widget.Q();
					toReturn = tCache.A();
                }
            }

			return toReturn;
		}

		public override void Ob(string Value, string value)
		{
            // Only the two cache properties can be set; any other name throws, script included.
            if (Cuo.S((string)Value, "templateCacheFile"))
            {
				if (thread.byb is CoZ)
				{
                    CoZ widget = (CoZ)thread.byb;
                    Coq tCache = widget.Q();
					// The literal string NULL clears the setting by passing null.
					if (value.Equals("NULL"))
						tCache.D(null);
					else
						tCache.D(value);
				}
            }
            else if (Cuo.S((string)Value, "templateCacheKey"))
            {
				if (thread.byb is CoZ)
				{
                    CoZ widget = (CoZ)thread.byb;
                    Coq tCache = widget.Q();
					if (value.Equals("NULL"))
						tCache.K(null);
					else
						tCache.K(value);
				}
            }
            else
                throw new CodedException("rsb", "The attribute " + Value + " cannot be set.");
        }

		/// <summary>
		/// The same three names are returned whatever the pattern.
		/// </summary>
		public override ObjectList OO(string pattern, bool nested)
		{
			ObjectList toReturn = new ObjectList();
			string[] list = new string[] { "script", "templateCacheFile", "templateCacheKey" };

			for (int i = 0; i < list.Length; i++)
				toReturn.Add(list[i]);

			return toReturn;
		}
	}
}
