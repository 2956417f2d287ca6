namespace dvo160b {

	/// <summary>
	/// Describes a single command-line option. It maintains
	/// the short name of the option, the long name,
	/// the number of argument values, whether the argument is optional,
	/// and a self-documenting description of the option.
	/// <p>
	/// It also keeps the list of values given for the option on the command line.
	/// </p> 
	/// </summary>
	internal sealed class CommandOption
	{
		/// <summary>
		/// An option built this way takes exactly one argument value and has no long name.
		/// </summary>
		internal CommandOption(string shortName, string description) : this(shortName, null, 1, description)
		{
		}

		/// <summary>
		/// The short name of the option </summary>
		private string shortName;

		/// <summary>
		/// The long representation of this option
		/// 
		/// </summary>
		private string longName;

		/// <summary>
		/// Description of the option
		/// 
		/// </summary>
		private string description;

		/// <summary>
		/// specifies whether this option is required to be present
		/// 
		/// </summary>
		private bool required;

		/// <summary>
		/// specifies whether the argument value of this Option is optional
		/// 
		/// </summary>
		private bool optionalArg;

		/// <summary>
		/// the number of argument values of the Option
		/// 
		/// </summary>
		private int argCount = -1;

		/// <summary>
		/// the name of the argument for this option
		/// 
		/// </summary>
		private string argName = "arg";

		/// <summary>
		/// the list of argument values
		/// 
		/// </summary>
		private TypedList<string> values = new TypedList<string>();

		/// <summary>
		/// Creates an Option from its names, number of argument values and description.
		/// </summary>
		/// <param name="shortName">
		///            short representation of the option </param>
		/// <param name="longName">
		///            long representation of the option </param>
		/// <param name="argCount">
		///            the number of argument values of this Option </param>
		/// <param name="description">
		///            describes the function of the option </param>
		internal CommandOption(string shortName, string longName, int argCount, string description)
		{
			this.shortName = shortName;
			this.longName = longName;
			this.argCount = argCount;
			this.description = description;
		}

		/// <summary>
		/// Adds the specified value to this Option object's list of argument
		/// values. </summary>
		/// <param name="value"> is a argument of this Option </param>
		public void AddValue(string value)
		{
			this.values.Add(value);
		}

		/// <summary>
		/// Clear this Option object's list of argument values.
		/// </summary>
		public void ClearValues()
		{
			this.values.Clear();
		}

		/// <summary>
		/// Retrieve the option key.
		/// 
		/// </summary>
		/// <returns> the long name if the short name is null, else the short name </returns>
		public string GetKey()
		{
			string key;
			if (null == shortName)
			{
				key = longName;
			} else
			{
				key = shortName;
			}
			return key;
		}

		/// <summary>
		/// Retrieve the name of the argument represented by this
		/// Option.
		/// 
		/// </summary>
		/// <returns> name of the argument for this Option </returns>
		public string GetArgName()
		{
			return this.argName;
		}

		/// <summary>
		/// Retrieve the <i>short</i> representation of the Option.
		/// 
		/// </summary>
		/// <returns> retrieve the short representation of the Option </returns>
		public string GetShortName()
		{
			return shortName;
		}

		/// <summary>
		/// Retrieve the <i>long</i> representation of the Option.
		/// 
		/// </summary>
		/// <returns> retrieve the long representation of the Option, if any </returns>
		public string GetLongName()
		{
			return longName;
		}

		/// <summary>
		/// Retrieve the list of values associated with this Option
		/// 
		/// </summary>
		/// <returns> the list of argument values associated with the
		///         Option </returns>
		public TypedList<string> GetValues()
		{
			return this.values;
		}

		/// <summary>
		/// Retrieve the description of this Option.
		/// 
		/// </summary>
		/// <returns> the description </returns>
		public string GetDescription()
		{
			return description;
		}

		/// <summary>
		/// Returns whether this Option takes an argument value.
		/// 
		/// </summary>
		/// <returns> whether the Option takes an argument value </returns>
		public bool HasArg()
		{
			// Both the default of -1 and 0 mean the option takes no argument.
			return argCount > 0;
		}

		/// <summary>
		/// Returns whether the argument has a display name.
		/// 
		/// </summary>
		/// <returns> whether the argument name is set. </returns>
		public bool HasArgName()
		{
			return this.argName != null && this.argName.Length > 0;
		}

		/// <summary>
		/// Query to see if this Option has a long name
		/// 
		/// </summary>
		/// <returns> flag indicating if a long name is set </returns>
		public bool HasLongName()
		{
			return !(longName == null);
		}

		/// <summary>
		/// Query to see if the argument value of this Option is optional.
		/// 
		/// </summary>
		/// <returns> boolean flag indicating if the argument is optional </returns>
		public bool HasOptionalArg()
		{
			return optionalArg;
		}

		/// <summary>
		/// Sets the long name for this Option.
		/// 
		/// </summary>
		/// <param name="name">
		///            the long name of this Option </param>
		public void SetLongName(string name)
		{
			longName = name;
		}

		/// <summary>
		/// Specifies whether this Option is required to be present. </summary>
		/// <param name="value"> specifies whether this Option must be present </param>
		public void SetRequired(bool value)
		{
			this.required = value;
		}

		/// <summary>
		/// Sets whether the Option can have an optional argument.
		/// 
		/// </summary>
		/// <param name="value">
		///            specifies whether the Option can have an optional
		///            argument. </param>
		public void SetOptionalArg(bool value)
		{
			optionalArg = value;
		}

		/// <summary>
		/// Sets the number of argument values of this Option.
		/// 
		/// </summary>
		/// <param name="count">
		///            the number of argument values </param>
		public void SetArgCount(int count)
		{
			argCount = count;
		}

		/// <summary>
		/// Sets the name of the argument for this Option
		/// 
		/// </summary>
		/// <param name="name">
		///            the name of the argument for this Option </param>
		public void SetArgName(string name)
		{
			this.argName = name;
		}
	}

}
