/*
 * Event data tied to the source object passed to the constructor. It exposes a list of selected
 * items of type TItem and a text message through getters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace QueryEngine
{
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
			return this.selected;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Message()
		{
			return this.message;
		}
	}
}
