using System;

namespace rno150J {
	/// <summary>
	/// Represents a command-line option (switch or argument)
	/// </summary>
	internal sealed class CommandLineOption {
		private String shortName;
		private String longName;
		private String arg = "arg";
		private String description;
		private Boolean required;
		/// <summary>
		/// -1 means no argument. HasArg is true only for values above zero, and the builders set 1.
		/// </summary>
		private int argCount = -1;
		private XFW<string> values = new XFW<string>();
		private Boolean optionalArg;

		/// <summary>
		/// Creates an Option using the short name and description provided.
		/// </summary>
		internal CommandLineOption(String name, String desc):this(name,null,1,desc) {
		}
		/// <summary>
		/// Creates an Option using the short name, long name, argument count and description provided.
		/// </summary>
		internal CommandLineOption(String name, String longname, int argRange, String desc) {
			shortName=name;
			longName=longname;
			argCount=argRange;
			description=desc;
		}
		public void AddValue(String value) {
			values.Add(value);
		}
		public void ClearValues() {
			values.Clear();
		}

		public String GetKey() {
			// Short name when set, else long name. Long-only options such as --version are keyed
			// by their long name.
			return shortName == null ? longName : shortName;
		}

		/// <summary>
		/// Returns the display argument name of the Option. 
		/// </summary>
		/// <returns>The display argument name of the Option</returns>
		public String GetArgName() {
			return arg;
		}

		/// <summary>
		/// Returns the short name of the Option.
		/// </summary>
		/// <returns>The short name of the Option</returns>
		public String GetShortName() {
			return shortName;
		}
		/// <summary>
		/// Returns the long name of the Option.
		/// </summary>
		/// <returns>The long name of the Option</returns>
		public String GetLongName() {
			return longName;
		}

		/// <summary>
		/// Returns list of argument values of the Option.
		/// </summary>
		/// <returns>list of argument values of the Option</returns>
		public XFW<string> GetValues() {
			return values;
		}

		/// <summary>
		/// Returns the description of the Option.
		/// </summary>
		/// <returns>the description of the Option</returns>
		public String GetDescription() {
			return description;
		}

		/// <summary>
		/// Returns whether this option takes an argument.
		/// </summary>
		/// <returns>Whether this option takes an argument.</returns>
		public Boolean HasArg() {
			return argCount > 0;
		}
		/// <summary>
		/// Returns whether this Option has a description argument name.
		/// </summary>
		/// <returns>whether this Option has a description argument name.</returns>
		public Boolean HasArgName() {
			return arg!=null && arg.Length > 0;
		}
		/// <summary>
		/// Returns whether this option has an long name.
		/// </summary>
		/// <returns>Whethere this option has an long name.</returns>
		public Boolean HasLongName() {
			return longName != null;
		}
		/// <summary>
		/// Returns whether this Option can have an optional argument.
		/// </summary>
		/// <returns>whether this Option can have an optional argument</returns>
		public Boolean HasOptionalArg() {
			return optionalArg;
		}
		/// <summary>
		/// Sets the long name of the Option.
		/// </summary>
		public void SetLongName(String value) {
			longName=value;
		}
		/// <summary>
		/// Sets whether the option is required.
		/// </summary>
		public void SetRequired(Boolean value) {
			required=value;
		}
		/// <summary>
		/// Sets whether the argument of the Option is optional.
		/// </summary>
		public void SetOptionalArg(Boolean value) {
			optionalArg=value;
		}
		/// <summary>
		/// Sets the maximum number of arguments for the Option.
		/// </summary>
		public void SetArgCount(int value) {
			argCount=value;
		}
		/// <summary>
		/// Sets the display name for the argument value.
		/// </summary>
		public void SetArgName(String value) {
			arg=value;
		}
	}
}
