/*
 * Defines integer codes 0 through 6 for field kinds; RequestField inherits them, so its subclasses
 * can use them unqualified.
 */
namespace QbXmlRequests
{
	internal class FieldKind
	{
		public FieldKind()
		{
		}

		public static int KindPlain = 0;
		public static int KindFlag = 1;
		public static int KindToken = 2;
		public static int KindDelimited = 3;
		public static int KindGroup = 4;
		public static int KindReference = 5;
		public static int KindNested = 6;
	}
}
