/*
 * Counts the "+"-separated parts of a single attribute value and returns the count through
 * StringHelper2.Ny. It rejects more than one attribute, a missing or null attribute, and any
 * parameters, each with its own QbException.
 */
namespace QuickBooksAdapter
{
	internal class SplitCountFormatter : ERR
	{
		public string FormatAttributeCount(string[] attributes, string[] parameters)
		{
			if (attributes.Length > 1)
				throw new QbException(StringHelper2.ga(this), "This formatter accepts only single valued attributes.");
			if (attributes.Length < 1 || attributes[0] == null)
				throw new QbException(StringHelper2.ga(this), "The attribute does not exist. This formatter cannot be called with non-existant attributes.");
			if (parameters.Length > 0)
				throw new QbException(StringHelper2.ga(this), "Formatter accepts no parameters.");
			// uY is called with false and "+" on the one attribute; a null result counts as "0",
			// otherwise Ny receives the number of parts returned.
			string[] parts = StringHelper2.uY(attributes[0], false, "+");
			string count;
			if (parts == null)
				count = "0";
			else
				count = StringHelper2.Ny(parts.Length);
			return count;
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}
	}
}
