using System;

namespace rno150J {
	/// <summary>
	/// Stores results of option list from the command-line.
	/// </summary>
	internal class CommandLine {
		
		/// <summary>
		/// Returns whether the specified long or short name is in the current command.
		/// </summary>
		public bool HasOption(string name) {
			// If the name is unknown, FindOption returns null, and Contains(null) is false unless
			// a null entry was added.
			return m_options.Contains(this.FindOption(name));
		}
		internal void AddOption(CommandLineOption o) {
			m_options.Add(o);
		}
		/// <summary>
		/// Returns a String[] representation of the argument for the specified option 
		/// name(long or short).
		/// </summary>
		/// <param name="name">the long or short name of the option</param>
		private String[] GetOptionValues(String name) {
			XFW<string> strList = new XFW<string>();
			foreach (CommandLineOption opt in m_options) {
				// Unlike FindOption, the name is compared as given, without pUJ.H. Callers pass
				// bare names such as "P".
				if(name.Equals(opt.GetShortName()) || name.Equals(opt.GetLongName())) {
					strList.S(opt.GetValues());
				}
			}
			// Null means no values collected. Callers must check for null before indexing.
			return strList.c() ? null : strList.ToArray(typeof(String)) as String[];
		}

		/// <summary>
		/// Returns the first String representation of the argument for the specified
		/// option name.
		/// </summary>
		/// <param name="name">the long or short name of the option</param>
		/// <returns>The first arguments for the option name. Null if the option does not exist or has no arguments.</returns>
		public string GetOptionValue(string name) {
			string[] values=GetOptionValues(name);
			string v = null;
			if(values!=null) {
				v=values[0];
			}
			return v;
		}
		/// <summary>
		/// Returns a Option object of the corresponding method call
		/// </summary>
		/// <param name="key">The short or long name of the Option</param>
		private CommandLineOption FindOption(String key) {
			// The key goes through pUJ.H first, so FindOption and HasOption accept the same forms
			// that CommandLineOptions.HasOption accepts.
			key=pUJ.H(key);
			CommandLineOption c;
			foreach(object _c in m_options) {
				c = (CommandLineOption)_c;
				if(key.Equals(c.GetShortName())||key.Equals(c.GetLongName())) {
					return c;
				}
			}
			return null;
		}
		private XFW<CommandLineOption> m_options=new XFW<CommandLineOption>();
	}
}
