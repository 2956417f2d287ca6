using System;
using System.Collections;
using System.Collections.Generic;
namespace QueryEngine
{
	/// <summary>
	/// Carries the sender-side source plus a selected list and message; both stay null as no setter
	/// exists here.
	/// </summary>
	internal class SelectionEventArgs<TSource, TItem> : EventArgs
	{
		private IList<TItem> selected;
		private TSource source;
		private string message;

		public SelectionEventArgs(TSource source) : base()
		{
			this.source = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IList<TItem> Selected()
		{
			IList<TItem> result = this.selected;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Message()
		{
			string result = this.message;
			return result;
		}
	}
}
