/*
 * Event data that keeps an input argument given at construction and exposes a result of a second
 * type through Result().
 */
using System;
namespace QueryEngine
{
	internal class ResultEventArgs<TArgument, TResult> : EventArgs
	{
		private TArgument argument;
		private TResult result;

		public ResultEventArgs(TArgument argument) : base()
		{
			this.argument = argument;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TResult Result()
		{
			return this.result;
		}
	}
}
