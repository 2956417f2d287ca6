/*
 * Carries a set of public fields with non-null defaults. A PaM made by the parameterless
 * constructor has empty strings, an r of 0, a new Ptl in M and a PaF of two empty strings in col.
 */
using System;



using MelmeTro;





namespace reo150g {
    internal sealed class PaM  {

public String g = "", u = "", x = "", T= "", cok = "";

		public long r = 0;

		public String o = "";

		public Ptl M = new Ptl();

		public PaF col = new PaF("","");

		public String I = "", C = "", y = "", com = "", w = "", s = "", h = "", a = "", d = "", V = "";

		// Constructors

		internal PaM() {}

		/// <summary>
		/// Assigns every field except col, mapping tValue, iValue, cValue and vValue to T, I, C and
		/// V. Any null argument replaces the non-null default.
		/// </summary>
		internal PaM(String gValue, String uValue, String xValue, String tValue, 

                 String cokValue, long rValue, String oValue, Ptl mValue, String iValue, 

                 String cValue, String yValue, String comValue,

                 String wValue, 

                 String sValue,

                 String hValue, 

                 String aValue, 

                 String dValue, 

                 String vValue)
		{

			g=gValue;

			u=uValue;

			x=xValue;

			T=tValue;

			cok=cokValue;

			r=rValue;

			o=oValue;

			M=mValue;

			I=iValue;

			C=cValue;

			y=yValue;

			com=comValue;

			w=wValue;

			s=sValue;

			h=hValue;

			a=aValue;

			d=dValue;

			V=vValue;

		}



		// Methods

		public void R(PaF column) {

			// After construction, col changes only through this method.
			col=column;

		}

	}
}
