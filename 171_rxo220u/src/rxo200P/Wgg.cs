//custom using

namespace rxo200P
{
	sealed class Wgg
	{
		static iii<string, Wgq> handles = new iii<string, Wgq>();		//Key: WqR.r, Value: Wgq*

		public static Wgq s(WqR options, bool create)
		{
			Wgq result = t(options, create, false);
			return result;
		}

		public static Wgq t(WqR options, bool create, bool reopen)
		{
			if (options == null)
			{
				throw new HB("ExcelException", "The ExcelOptions is null.");
			}
			
			Wgq handle = null;
			WqR handleOptions = options;
			bool handleCreate = create;

			if (!LF.Sk(options.r) && handles.ContainsKey(options.r)) {
				handle = handles.F(options.r);
			}

			// A handle first built with create set is rebuilt when asked for without create, and
			// reopen always rebuilds. The rebuild uses the old handle's stored options with this
			// call's create flag.
			if (handle != null && ((!create && handle.d()) || reopen)) {
				//the existing handle must be closed and opened again with its own options
				handleOptions = handle.B();
				handle = null;
				W(options);
			}

			if (handle == null) {
				handle = t(handleOptions, handleCreate);
			}

			if (!LF.Sk(options.r))
			{
				// Only keyed requests are cached. An empty r gives a new, unregistered Wgq on
				// every call.
				handles.d(handleOptions.r, handle);
			}

			Wgq result = handle;
			return result;
		}

		public static bool X(string key)
		{
			bool result = !LF.Sk(key) && handles.ContainsKey(key);
			return result;
		}

		public static void W(WqR options)
		{
			if (X(options.r)) {
				Wgq handle = handles.F(options.r);
				// Closes only an open handle, then drops the key. W does nothing for an unknown
				// key.
				if (handle.U()) {
					handle.X();
				}
				handles.k(options.r);
			}
		}

		public static Wgq t(WqR options, bool create)
		{
			Wgq result = new Wgq(options, create);

			return result;
		}
	}
}
