namespace QueryEngine
{
	/// <summary>
	/// Represent hide column/machine directives.
	/// </summary>
	internal class PseudoColumnSpec
	{
		/// <summary>
		/// <para>The name of a column</para>
		/// </summary>
		public string Name;
		/// <summary>
		/// <para>The machine name(s)</para>
		/// <para>May be * for all machines</para>
		/// </summary>
		public string TableName;
		/// <summary>
		/// <para>The action (Hide or Show)</para>
		/// </summary>
		public PseudoColumnKind Kind;
	}
}
