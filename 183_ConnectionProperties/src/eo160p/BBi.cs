/*
 * Declares BBi for byte ranges, plus delegates with row-updating and row-updated event signatures.
 */
using System.Data.Common;
namespace eo160p{internal interface BBi{void fd(byte[] buffer,int offset,int count);byte[] Jr();long JM();}
internal delegate void BBv(object sender,RowUpdatingEventArgs e);
internal delegate void Bfi(object sender,RowUpdatedEventArgs e);}
