/*
 * Declares a public fluent builder. Five Chain methods return IChainBuilder, so calls can be
 * chained. Eight Build methods return strings, and AppendToBuilder writes into a caller's
 * StringBuilder.
 */
using System.Text;


namespace QueryRewriting
{
	public interface IChainBuilder
	{
		IChainBuilder ChainKey(string key);

		IChainBuilder ChainText(string text);

		/// <summary>
		/// ChainLong is the only chain step that takes a numeric value rather than a string.
		/// </summary>
		IChainBuilder ChainLong(long value);

		IChainBuilder ChainName(string name);

		IChainBuilder ChainValue(string value);

		string BuildText();

		string BuildKey();

		string BuildName();

		string BuildValue();

		string BuildLabel();

		string BuildTitle();

		string BuildSummary();

		string BuildDetail();

		void AppendToBuilder(StringBuilder builder);
	}
}
