using System;

namespace ZalroRex.Utils
{
	/// <summary>
	/// Log text of an exception: its message and those of its inner exceptions.
	/// </summary>
	internal static class ExceptionFormatter
	{
		public static string Format(Exception exc)
		{
			string text = exc.GetType().Name + ": " + exc.Message;
			for (Exception inner = exc.InnerException; inner != null; inner = inner.InnerException)
				text += " ---> " + inner.GetType().Name + ": " + inner.Message;
			return text;
		}
	}
}
