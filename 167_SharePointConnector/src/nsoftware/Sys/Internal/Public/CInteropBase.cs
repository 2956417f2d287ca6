/*
 * Base for disposable interop types; the finalizer calls the virtual Dispose, so subclass
 * overrides run even without explicit disposal.
 */
namespace nsoftware.Sys.Internal.Public {
	using System;
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class CInteropBase : IDisposable {
		~CInteropBase() {
			Dispose();
		}

		public virtual void Dispose() {
		}

		public CInteropBase() {
		}

		/// <summary>
		/// Set once when the type initializes; true whenever the reported platform is anything
		/// other than Win32NT.
		/// </summary>
		protected static bool IsWin9x = !(Environment.OSVersion.Platform == PlatformID.Win32NT);
	}
}
