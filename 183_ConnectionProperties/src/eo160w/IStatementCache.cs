/*
 * Contract that keeps oF statements under string keys, supporting add, update and remove, boolean
 * flags and defaults per key, and closing by connection id and key.
 */
namespace eo160w
{
	internal interface IStatementCache
	{
		void SetFlag(string key, bool value);

		void SetDefault(string key, bool value);

		void Add(string key, oF statement);

		void Update(string key, oF statement);

		void Remove(string key, oF statement);

		void Close(int connectionId, string key);
	}
}
