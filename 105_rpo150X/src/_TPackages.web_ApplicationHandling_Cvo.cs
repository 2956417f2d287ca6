/*
 * Presents the item returned by context.kA() as a single Col. Every overridden read and write is
 * forwarded to whichever item kA returns at the moment of the call, so code holding one Cvo
 * follows that item as it changes.
 */
using System;

namespace rpo150X
{
	/// <summary>
	/// A class for simplifying the use of the opinput stack.
	/// </summary>
	internal sealed class Cvo:Col
	{
		private Caa context=null;
		private String prefix="_";
		
		/// <summary>
		/// Only the owning context is stored; no item is held here.
		/// </summary>
		public Cvo (Caa owner)
		{
			context=owner;
		}
			
		public override void nw (String name,  String value)
		{
			// The item is fetched anew on each call, so a change on the context between two calls
			// redirects the next one.
			Col current=context.kA();
			current.nw (name, value);
		}
		
		public override void Gp (Col item)
		{
			Col current=context.kA();
			current.Gp(item);
		}
		
		public override void Us (String name,  String value)
		{
			Col current=context.kA();
			current.Us(name, value);
		}
		
		public override void Gq (String name)
		{
			Col current=context.kA();
			current.Gq(name);
		}
		
		public override void DA ()
		{
			Col current=context.kA();
			current.DA();
		}
		
		public override Col Ui (String name,  bool flag)
		{
			Col current=context.kA();
			// The result comes straight from the current item, with no wrapping by this forwarder.
			Col result=current.Ui(name, flag);
			return result;
		}
	
		public override void UE (Col item,  bool flag)
		{
			Col current=context.kA();
			current.UE(item, flag);
		}
		
		public override String UY (String name,  bool flag)
		{
			Col current=context.kA();
			String result=current.UY(name, flag);
			return result;
		}
		
		public override String wA (String name,  bool flag,  int index)
		{
			Col current=context.kA();
			String result=current.wA(name, flag, index);
			return result;
		}
			
		public override int UF (String name,  bool flag)
		{
			Col current=context.kA();
			int result=current.UF(name, flag);
			return result;
		}
		
		public override CHM UL (String name,  bool flag)
		{
			Col current=context.kA();
			CHM result=current.UL(name, flag);
			return result;
		}
	
		public override String Uo (String name,  bool flag)
		{
			Col current=context.kA();
			String result=current.Uo(name, flag);
			return result;
		}
		
		/// <summary>
		/// Dj and DK hand back whatever the current item returns.
		/// </summary>
		public override CHM Dj ()
		{
			Col current=context.kA();
			CHM result=current.Dj();
			return result;
		}
		
		public override String Gj (String name)
		{
			Col current=context.kA();
			String result=current.Gj(name);
			return result;
		}

		public override CHW DK ()
		{
			Col current=context.kA();
			CHW result=current.DK();
			return result;
		}
			
		public override CHM UC (String name,  bool flag)
		{
			Col current=context.kA();
			CHM result=current.UC(name, flag);
			return result;
		}
	
		public override void nv (String name,  String value)
		{
			Col current=context.kA();
			current.nv (name, value);
		}
		
		public override bool Ux (String name,  String value)
		{
			Col current=context.kA();
			bool result=current.Ux(name, value);
			return result;
		}		
	
		public override void UZ (String name,  String value)
		{
			Col current=context.kA();
			current.UZ(name, value);
		}
	
		/// <summary>
		/// Both nb overloads, for one value or a CHM of values, write to the current item, not to
		/// any item seen earlier.
		/// </summary>
		public override void nb (String name,  String value)
		{
			Col current=context.kA();
			current.nb(name, value);
		}

		public override void nb (String name,  CHM values)
		{
			Col current=context.kA();
			current.nb(name, values);
		}

		public override void GA (CHM values)
		{
			Col current=context.kA();
			current.GA(values);
		}
	}
}
