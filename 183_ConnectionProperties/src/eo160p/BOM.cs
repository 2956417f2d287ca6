/*
 * Declares contracts only: BOM gets fic items by name, returned by P or passed to a BOr callback
 * by j, and BOq exposes a Forms Control through K.
 */
using System;
using System.Windows.Forms;
namespace eo160p{internal interface BOM{void j(string name,fic item,BOr callback);fic[] P(string name,fic item);}
internal interface BOp{string Jx();string JG();string Jh();}
internal interface BOq{string T();bool u(BOO options);void l(BOp settings);Control K();string X();void A(string value);}
internal interface BOr{void u(fic[] items);}
internal interface BOu{int j(int code,int flags,IntPtr handle,int length,out byte[] data);int E(int code,int flags,IntPtr handle,int length,out byte[] data);}
internal interface BOx{object y();object j();object d();}}
