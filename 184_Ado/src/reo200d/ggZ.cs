/*
 * Holds one message's fields. The constructor fills fifteen of them from its parameters, while b,
 * P, A and n keep their defaults until G, m, O or K sets them. The parameterless constructor
 * leaves every field at its default.
 */
using System;
namespace reo200d {
	internal sealed class ggZ {
		public String X = "";

		public String F = "";

		public String H = "";

		public String k = "";

		public String Q = "";

		public long q = 0L;

		public String u = "";

		public PeR t = new PeR();
		
		public gdP n = new gdP("", "", "", "");
		
		public String g = "";
		
		public String D = "";
		
		public String i = "";
		
		public String y = "";
		
		public String cpo = "";
		
		public String V = "";

		public String c = "";
		
		public String b = "";
		
		public String P = "";
		
		public String A = "";

		internal ggZ()
		{}

		/// <summary>
		/// Parameter order matches the field order X through c; p_size fills the long field q, and
		/// p_attachments replaces the default PeR in t.
		/// </summary>
		internal ggZ(String p_id, String p_actualId, String p_mailbox, String p_short, String p_subj, long p_size, String p_flags, PeR p_attachments, String p_fullFrom, String p_fullTo, String p_fullCC, String p_bcc, String p_date, String p_body, String p_threadId)
		{
			X = p_id;
			F = p_actualId;
			H = p_mailbox;
			k = p_short;
			Q = p_subj;
			q = p_size;
			u = p_flags;
			t = p_attachments;
			g = p_fullFrom;
			D = p_fullTo;
			i = p_fullCC;
			y = p_bcc;
			cpo = p_date;
			V = p_body;
			c = p_threadId;
		}
	
		public void G(String p_value)
		{
			b = p_value;
		}

		public void m(String p_value)
		{
			P = p_value;
		}

		public void O(String p_value)
		{
			A = p_value;
		}

		/// <summary>
		/// Replaces the default gdP built with four empty strings.
		/// </summary>
		public void K(gdP p_value)
		{
			n = p_value;
		}
	} // End of class ggZ
} // End of namespace reo200d
