/*
 * Handle lifecycle callbacks that each take a handle string, plus errors and BeginUpdate and
 * EndUpdate calls.
 */
namespace QueryRewriting {
	internal interface IHandleSink
	{
		void OnError(int code, string description);

		void OnCreated(string handle);

		void OnOpened(string handle);

		void OnClosed(string handle);

		void OnRemoved(string handle);

		void OnChanged(string handle);

		void BeginUpdate();

		void EndUpdate();
	}
}
