/*
 * Name-to-value configuration contract. GetValue comes in two forms, one taking a required flag
 * and one taking a default value, and GetText takes a masked flag.
 */
namespace QueryRewriting {
	internal interface IConfigReader
	{
		LookupTable<string, string> GetValues();

		ValueList<string> GetNames();

		string GetText(bool masked);

		string GetSource();

		string GetValue(string name, bool required);

		bool Contains(string name);

		string GetValue(string name, string defaultValue);

		void Reload();
	}
}
