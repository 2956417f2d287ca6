/*
 * Record-store contract addressed by path strings or IPathProvider objects. Insert, Update,
 * Select, Delete and Query work on IStringList records, next to named string, int, option and
 * property accessors and root, current and default records.
 */
namespace QueryRewriting {
	internal interface IFileSystemView
	{
		IStringList GetRoot();

		IStringList GetCurrent();

		IStringList GetDefaults();

		int GetInt(string name);

		string GetString(string name);

		string GetString(string name, int index);

		void SetString(string name, string value);

		void SetString(string name, string value, int index);

		void Remove(string name);

		IStringList CreateRecord();

		void Reset();

		void SetOption(string name, string value);

		string GetOption(string name);

		void Delete(string path);

		/// <summary>
		/// Insert overloads add, in turn, an operation handler, then options, then controls; the
		/// shorter forms take fewer arguments.
		/// </summary>
		void Insert(string path, IStringList record);

		void Insert(string path, IStringList record, IOperationHandler handler);

		void Insert(string path, IStringList record, IOperationHandler handler, IStringList options);

		void Insert(string path, IStringList record, IOperationHandler handler, IStringList options, IStringList controls);

		void Clear(string path);

		/// <summary>
		/// Update has the same four-step overload chain as Insert.
		/// </summary>
		void Update(string path, IStringList record);

		void Update(string path, IStringList record, IOperationHandler handler);

		void Update(string path, IStringList record, IOperationHandler handler, IStringList options);

		void Update(string path, IStringList record, IOperationHandler handler, IStringList options, IStringList controls);

		IStringList[] Select(string path, IStringList filter);

		IStringList[] Select(string path, IStringList filter, IStringList options);

		object GetObject(string name);

		/// <summary>
		/// The IPathProvider overloads parallel the string-path ones, though Insert here stops at
		/// options and Update and Clear have no provider form.
		/// </summary>
		void Delete(IPathProvider path);

		void Insert(IPathProvider path, IStringList record);

		void Insert(IPathProvider path, IStringList record, IOperationHandler handler);

		void Insert(IPathProvider path, IStringList record, IOperationHandler handler, IStringList options);

		IStringList[] Select(IPathProvider path, IStringList filter);

		IStringList[] Select(IPathProvider path, IStringList filter, IStringList options);

		object GetProperty(string name);

		void SetProperty(string name, object value);

		/// <summary>
		/// Query returns an IStringCollection, while Select returns an array of records.
		/// </summary>
		IStringCollection Query(string path, IStringList filter);

		IStringCollection Query(IPathProvider path, IStringList filter);
	}
}
