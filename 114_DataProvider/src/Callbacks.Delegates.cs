/*
 * Declares delegate types nested in the partial Callbacks class, each fixing one callback
 * signature over native file, page, block, object, context and state types. Outside the class they
 * are named with the Callbacks prefix, for example Callbacks.ActionHandler.
 */
namespace DataProvider
{
	internal partial class Callbacks
	{
		public delegate int ComputeHandler(NativeFile file, int value);
		public delegate void ActionHandler();
		/// <summary>
		/// The ref parameter lets the handler assign a new string into the caller's variable,
		/// separate from the int it returns.
		/// </summary>
		public delegate int ReadStringHandler(NativeFile file, int index, ref string text);
		/// <summary>
		/// As with ReadStringHandler, the value comes back through ref, which leaves the int return
		/// free for another result.
		/// </summary>
		public delegate int ReadLongHandler(NativeFile file, ref long value);
		/// <summary>
		/// offset and length are uint, so a negative int cannot be passed without an explicit cast.
		/// </summary>
		public delegate void WriteBlockHandler(NativePage page, NativeBlock block, uint offset, uint length);
		public delegate void DisposeHandler(NativeObject target);
		public delegate int IntTransformHandler(int value);
		public delegate bool ObjectCheckHandler(NativeObject target);
		public delegate int ContextArgsHandler(NativeContext context, NativeArgs args);
		public delegate void ObjectActionHandler(NativeObject target);
		public delegate void StateHandler(object state);
		/// <summary>
		/// Passing the state by ref lets the handler replace the caller's variable, or change it in
		/// place if it is a struct.
		/// </summary>
		public delegate void StateUpdateHandler(ref NativeState state);
		public delegate void ObjectReleaseHandler(NativeObject target);
		public delegate NativePage PageCreateHandler(int size, bool clear);
		public delegate void PageResizeHandler(NativePage page, uint size);
		public delegate int StateCountHandler(object state);
		/// <summary>
		/// By ref, so a handler can swap the caller's NativePage for another.
		/// </summary>
		public delegate void PageUpdateHandler(ref NativePage page);
		public delegate int ObjectCountHandler(NativeObject target);
		public delegate byte[] BufferTransformHandler(byte[] buffer, int length);
		public delegate int PageSizeHandler(NativePage page);
		public delegate NativeObject ObjectCreateHandler(int size);
		public delegate bool ObjectTestHandler(NativeObject target);
		public delegate int ContextInfoHandler(NativeContext context, ref NativeInfo info);
		public delegate void BlockReleaseHandler(NativePage page, NativeBlock block, bool discard);
		public delegate NativeBlock BlockFetchHandler(NativePage page, uint key, int mode);
		public delegate int BufferCountHandler(byte[] buffer);
		public delegate void PageActionHandler(NativePage page, int value);
		public delegate int CountHandler();
		public delegate int StatusHandler();
	}
}
