namespace JiraConnector
{
	class PropertyBag                      //' Connection options collection ' 
	{
		//' Fields ' 
		private ErrorPathMap<OptionKey, object> values = new ErrorPathMap<OptionKey, object>();
		
		/// <summary>
		/// Sets a property unless it already has a value.
		/// </summary>
		public PropertyBag SetValue( OptionKey key, object value)
		{
			this.AddIfAbsent(key, value);
			return this;
		}
		
		/// <summary>
		/// Returns the option value as a string,
		/// or <code>""</code> if it is neither a string nor a string array.
		/// </summary>
		public string GetString( OptionKey key)
		{
			return this.GetStringOr(key, "");
		}

		/// <summary>
		/// Returns the option value as a string, joining string arrays with commas,
		/// or the given fallback otherwise.
		/// </summary>
		public string GetStringOr( OptionKey key,  string fallback)
		{
			// A string array is joined with commas, for example {"a","b"} gives "a,b".
			object d = this.Lookup(key);
			return (d is string ? (string)d : 
				(d is string[] ? StringHelpers.Uy(",", (string[])d, true) : 
				fallback)
			);
		}

		/// <summary>
		/// Returns the option values, or an empty array if the value is not a string array.
		/// </summary>
		public string[] GetStringArray( OptionKey key)
		{
			return this.GetStringArrayOr(key, new string[0]);
		}

		/// <summary>
		/// Returns the option values, or the given fallback if the value is not a string array.
		/// </summary>
		public string[] GetStringArrayOr( OptionKey key,  string[] fallback)
		{
			// A single string is not wrapped into an array; it gets the fallback.
			object d = this.Lookup(key);
			return (d is string[] ? (string[])d : fallback);
		}

		/// <summary>
		/// Returns the option value as a bool,
		/// using a default of <code>false</code>.
		/// </summary>
		public bool GetBool( OptionKey key)
		{
			return this.GetBoolOr(key, false);
		}

		/// <summary>
		/// Returns the option value as a bool,
		/// using the specified default.
		/// </summary>
		public bool GetBoolOr( OptionKey key,  bool fallback)
		{
			// Only a boxed bool counts; a string such as "true" gives the fallback.
			object d = this.Lookup(key);
			return (d is bool ? (bool)d : fallback);
		}

		/// <summary>
		/// Returns the option value as a int,
		/// using a default of -1.
		/// </summary>
		public int GetInt( OptionKey key)
		{
			return this.GetIntOr(key, -1);
		}

		/// <summary>
		/// Returns the option value as a int,
		/// using the specified default.
		/// </summary>
		public int GetIntOr( OptionKey key,  int fallback)
		{
			// Only a boxed int counts; a long or a numeric string gives the fallback.
			object d = this.Lookup(key);
			return (d is int ? (int)d : fallback);
		}

		/// <summary>
		/// Returns the raw option value, or null if it was not set.
		/// </summary>
		public object GetObject( OptionKey key)
		{
			return this.Lookup(key);
		}

		/// <summary>
		/// Returns the raw option value, or the given fallback if it was not set.
		/// </summary>
		public object GetObjectOr( OptionKey key,  object fallback)
		{
			// A key set to null explicitly reads the same as an unset key.
			object d = this.Lookup(key);
			return (d == null ? fallback : d);
		}

		//' Private Methods ' 
		/// <summary>
		/// The first value set for a key wins.
		/// </summary>
		private void AddIfAbsent( OptionKey key,  object value)
		{
			if (!this.values.ContainsKey(key))
			{
				this.values.R(key, value);
			}
		}

		/// <summary>
		/// Returns null if the value was not set.
		/// </summary>
		private object Lookup( OptionKey key)
		{
			// Unset keys give null, so a stored null cannot be told apart from an absent key.
			return (this.values.ContainsKey(key) ? this.values.R(key) : null);
		}
	}
}
