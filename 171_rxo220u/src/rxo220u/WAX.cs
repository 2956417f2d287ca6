using System;

namespace rxo220u
{
	/// <summary>
	///  This class represents the base for the context free functions which may or may not have parameters.
	/// </summary>
	internal abstract class WAX:WAV
	{

		/// <summary>
		/// evaluates the function for the given argument values.
		/// </summary>
		public abstract object ov(object[] args,bool option);

		/// <summary>
		/// Returns the maximum number of parameters.
		/// </summary>
		public abstract int Py();

		/// <summary>
		/// Returns the minimum number of parameters.
		/// </summary>
		public abstract int Pa();

		/// <summary>
		/// false by default.
		/// </summary>
		public virtual bool tt (int index)
		{
			bool result=false;
			return result;
		}
		
		/// <summary>
		/// Context-free functions report 0 here and define their argument counts through Pa and Py.
		/// </summary>
		public override int PI ()
		{
			int result=0;
			return result;}

		/// <summary>
		/// Not supported by context free functions.
		/// </summary>
		public virtual Object He (Object []args, int row, int column)
		{
			throw new System.NotSupportedException("The method cannot work with context free functions.");
		}

		/// <summary>
		/// false by default.
		/// </summary>
		public virtual bool PN()
		{
			bool result=false;
			return result;
			}

		/// <summary>
		/// false by default.
		/// </summary>
		public virtual bool Pe()
		{
			bool result=false;
			return result;
			}
		
		/// <summary>
		/// true by default.
		/// </summary>
		public virtual bool Po ()
		{
			bool result = true;
			return result;
		}

	}
}
