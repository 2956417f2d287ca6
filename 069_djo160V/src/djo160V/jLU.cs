/*
 * Declares an internal class holding two private strings, an equals sign and an empty text, with a
 * constructor that does nothing.
 */
namespace djo160V {
    internal class jLU
    {
		private string equalsSign = "=";
		private string emptyText = "";
		
		internal jLU()
		{
		}
	}
}
