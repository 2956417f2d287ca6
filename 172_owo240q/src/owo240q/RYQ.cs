namespace owo240q
{
	/*========================================================================
	 *	This class represents a staging command such as GET or PUT.
	 *	https://docs.snowflake.net/manuals/sql-reference/sql/put.html
	 *	https://docs.snowflake.net/manuals/sql-reference/sql/get.html
	 *=======================================================================*/
	internal abstract class RYQ : eYR
	{
		/// <summary>
		/// Node for a file staging command. The dialect outputs its yH text in place of generic
		/// SQL.
		/// </summary>
		public abstract override void Hp(eWY a);

		public abstract override object kt();

		public abstract string yt();

		public abstract string yH();

		public RYQ(aT a)
			: base(a)
		{ }
	}
}
