/*
 * Registers, removes and renders named templates, each with its own property bag.
 */
namespace DataProvider
{
	internal interface ITemplateStore
	{
		void Remove(string name);
		void Register(string name, string path, string content);
		/// <summary>
		/// Render's second parameter is string[], IPropertyBag or string across the overloads, so a
		/// bare null there is ambiguous and needs a cast.
		/// </summary>
		string Render(string name, string[] keys, string[] values);
		string Render(string name, IPropertyBag values, string[] keys);
		string Render(string name, string text, string[] keys);
		IPropertyBag GetProperties(string name);
		void SetProperties(string name, IPropertyBag properties);
	}
}
