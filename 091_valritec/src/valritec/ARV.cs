/*
 * Returns the process's current working directory through Directory.GetCurrentDirectory, ignoring
 * both values and parameters.
 */
using System.IO;

namespace valritec
{
	// Returns the current working directory.
	internal class ARV : gU
	{
        internal static char[] N;

		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The current working directory.'/></rsb:info>";
			return info;
		}

		public string Jh(string[] values, string[] parameters)
		{
			try {
				return Directory.GetCurrentDirectory();
			} catch (System.IO.IOException ex) {
				// Only IOException is wrapped into Amy with Any.Ql(this); other exceptions
				// propagate unchanged.
				throw new Amy(Any.Ql(this), "Could not get current directory: " + Any.Qa(ex));
			}
	}

		public ARV()
		{
	}
    }
}
