namespace dvo160b {
	using System.Collections;

	/// <summary>
	/// A typed list over ArrayList, used for option lists and option values.
	/// </summary>
	internal class TypedList<T> : ArrayList
	{
		/// <summary>
		/// Appends every element of the given collection.
		/// </summary>
		internal virtual void AddAll(ICollection values)
		{
			AddRange(values);
		}

		/// <summary>
		/// Returns whether the list holds no elements.
		/// </summary>
		internal bool IsEmpty()
		{
			return Count == 0;
		}
	}

}
