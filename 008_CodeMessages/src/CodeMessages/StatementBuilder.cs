/*
 * Joins two string arrays, the first then the second, skipping either when it is null or empty,
 * and passes the joined array to the abstract Format that each subclass supplies.
 */
namespace CodeMessages
{
    internal abstract class StatementBuilder {

	public string Combine(string[] first, string[] second)
	{
	    ItemList<string> parts = new ItemList<string>();

	    string[] combined;
	    string result;

	    bool skip = first == null || !(first.Length > 0);
		if (!skip)
		{
			foreach (string part in first)
			{
				parts.Add(part);
			}
		}
		skip = second == null || second.Length <= 0;
		if (!skip)
		{
			foreach (string part in second)
			{
				parts.Add(part);
			}
		}
	    combined = parts.j(typeof(string));
	    result = Format(combined);
	    return result;
	}
	
	public abstract string Format(string[] parts);

}
}
