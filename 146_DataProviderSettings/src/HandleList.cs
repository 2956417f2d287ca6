/*
 * Keeps handles in registration order so the owner can reach the newest one and release them all
 * at once.
 */
namespace DataProviderSettings
{
	using System.Collections;

	internal sealed class HandleList : IEnumerable
	{
		#region Private Fields

		/// <summary>
		/// Created by the first Register and dropped by ReleaseAll, so every reader checks for null
		/// first.
		/// </summary>
		private ArrayList handles;

		#endregion

		#region Public Methods

		public OdbcHandle Register(OdbcHandle handle)
		{
			if (handles == null)
			{
				handles = new ArrayList();
			}

			handles.Add(handle);

			return handle;
		}

		public OdbcHandle LastHandle
		{
			get
			{
				if (handles != null && handles.Count > 0)
				{
					return handles[handles.Count - 1] as OdbcHandle;
				}

				return null;
			}
		}

		#endregion

		#region IEnumerable Membres


		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			// An empty array's enumerator lets foreach run over a list that has never been
			// registered into.
			return (handles == null) ? new OdbcHandle[0].GetEnumerator() : handles.GetEnumerator();
		}

		#endregion

		public void ReleaseAll()
		{
			if (handles != null)
			{
				foreach (OdbcHandle handle in handles)
				{
					if (handle != null)
					{
						handle.ReleaseHandle();
					}
				}

				// Dropping the list means a later Register starts a fresh one rather than reusing
				// released handles.
				handles = null;
			}
		}
	}
}
