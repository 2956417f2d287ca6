namespace QueryEngine
{
	internal static class StringUtil2
	{
		/// <summary>The buffer's characters from start up to, not including, end.</summary>
		public static string E(SqlBuilder source, int start, int end)
		{
			return source.ToString().Substring(start, end - start);
		}
	}
}
