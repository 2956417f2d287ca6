namespace XmlDataProvider {
	/// <summary>
	/// What an operation sees of the call that runs it: named inputs (a name may hold several
	/// values), the output row being filled, and named objects kept between operations.
	/// </summary>
	internal interface IExecutionContext {
		/// <summary>The first value of an input, or null.</summary>
		string Ys(string name);
		/// <summary>How many values an input holds.</summary>
		int YJ(string name);
		/// <summary>The value of an input at index, or null.</summary>
		string Jb(string name, int index);
		/// <summary>All inputs by name, each with its first value.</summary>
		SeenSet Cg();
		/// <summary>Sets an output of the current row.</summary>
		void Jf(string name, string value);
		/// <summary>Sets the value at index of an output of the current row.</summary>
		void gf(string name, string value, int index);
		/// <summary>Ends the current row and starts a new one.</summary>
		void CJ();
		/// <summary>A named object, or null.</summary>
		object Yb(string name);
		/// <summary>Keeps a named object; null removes it.</summary>
		void JW(string name, object value);
	}
}
