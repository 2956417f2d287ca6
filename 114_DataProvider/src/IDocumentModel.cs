/*
 * Document model with input, output and settings bags, named values with optional indexes, and
 * per-name object state. Operations are invoked, queued or queried by string name or by IIdentity,
 * through overloads that add one argument at a time.
 */
namespace DataProvider
{
	internal interface IDocumentModel
	{
		IPropertyBag GetInput();
		IPropertyBag GetOutput();
		IPropertyBag GetSettings();
		int GetCount(string name);
		string GetValue(string name);
		/// <summary>
		/// The indexed GetValue and SetValue address one of several values under a name, and
		/// GetCount takes that same name.
		/// </summary>
		string GetValue(string name, int index);
		void SetValue(string name, string value);
		void SetValue(string name, string value, int index);
		void Remove(string name);
		IPropertyBag CreateItem();
		void Reset();
		void AddValue(string name, string value);
		string Resolve(string expression);
		/// <summary>
		/// The string Invoke overloads add input, options, output and settings one at a time, so
		/// each shorter form leaves out trailing arguments.
		/// </summary>
		void Invoke(string operation);
		void Invoke(string operation, IPropertyBag input);
		void Invoke(string operation, IPropertyBag input, ReportOptions options);
		void Invoke(string operation, IPropertyBag input, ReportOptions options, IPropertyBag output);
		void Invoke(string operation, IPropertyBag input, ReportOptions options, IPropertyBag output, IPropertyBag settings);
		/// <summary>
		/// Enqueue mirrors the five string Invoke overloads parameter for parameter.
		/// </summary>
		void Enqueue(string operation);
		void Enqueue(string operation, IPropertyBag input);
		void Enqueue(string operation, IPropertyBag input, ReportOptions options);
		void Enqueue(string operation, IPropertyBag input, ReportOptions options, IPropertyBag output);
		void Enqueue(string operation, IPropertyBag input, ReportOptions options, IPropertyBag output, IPropertyBag settings);
		/// <summary>
		/// Query returns an array of bags, while QueryEnumerable returns an IPropertyEnumerable
		/// with paging members.
		/// </summary>
		IPropertyBag[] Query(string operation, IPropertyBag input);
		IPropertyBag[] Query(string operation, IPropertyBag input, IPropertyBag settings);
		object GetObject(string name);
		/// <summary>
		/// The IIdentity Invoke overloads stop at output and have no settings form. Invoke(null)
		/// without a cast is ambiguous between the string and IIdentity overloads.
		/// </summary>
		void Invoke(IIdentity operation);
		void Invoke(IIdentity operation, IPropertyBag input);
		void Invoke(IIdentity operation, IPropertyBag input, ReportOptions options);
		void Invoke(IIdentity operation, IPropertyBag input, ReportOptions options, IPropertyBag output);
		IPropertyBag[] Query(IIdentity operation, IPropertyBag input);
		IPropertyBag[] Query(IIdentity operation, IPropertyBag input, IPropertyBag settings);
		/// <summary>
		/// GetState and SetState take object values, where GetValue and SetValue use strings.
		/// </summary>
		object GetState(string name);
		void SetState(string name, object value);
		IPropertyEnumerable QueryEnumerable(IIdentity operation, IPropertyBag input);
		IPropertyEnumerable QueryEnumerable(string operation, IPropertyBag input);
	}
}
