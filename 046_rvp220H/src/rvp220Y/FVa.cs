/*
 * Opens a path for writing in Append or Create mode via FVb.p and stores the result in r; every
 * constructor funnels into the three-argument one.
 */
using System;
using System.IO;
namespace rvp220Y
{
internal sealed class FVa: hI
{
	internal FVa(FVb property): this(property.ar()) {}
	internal FVa(FVb  property,bool append): this(property.at(),append) {}
	   internal FVa(string path): this(path,false) {}
internal FVa(string path,bool append): this(path,append,
	FileShare.None) {}
	internal FVa(string path,bool append,FileShare share)
	{
		  try {
			// Any exception from FVb.p is rethrown as IOException with the same message, keeping
			// the original as its inner exception.
			r=FVb.p(path,append?FileMode.Append:FileMode.Create,FileAccess.Write,share);
		  } catch(Exception e) {throw new
			IOException(e.Message,e);}
	} 
} 
}
