namespace ConnectionProperties
{
	interface IValueNode
	{
		/// <summary>
		/// Value is declared as a method, not a property, so callers need the parentheses.
		/// </summary>
		object Value();

		void SetValue(object value);

		void SetRawValue(object value);

		bool IsEmpty();

		int CompareTo(IValueNode other, IBinder binder);

		int GetIndex();

		int GetFlags();
    }
}
