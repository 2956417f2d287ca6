/*
 * An attachment part, built either inside a dsF container or from raw data plus command, syntax,
 * description and category strings. Its pHK override can copy the backing file into
 * targetDirectory before returning the base result.
 */
using System.IO;
using dds240O;

namespace dds240O
{
	internal sealed class WHd : dUy
	{
		private string description = "";
		private string syntax = "";
		private string targetDirectory = "";
		public WHd(bool bAsText, dsF pmime) : base(bAsText, pmime)
		{
		}
		public WHd() : this(dgz.u, "", "", "", "")
		{
		}
		public WHd(byte[] syn, string cmd, string synt, string pat, string cat) : base()
		{
			this.E(syn);
			this.IH(cmd);
			this.l(cat);
			this.v(pat);
			this.B(synt);
			// After the data and strings are stored, the part is given E(2) and the value
			// "attachment" through Y.
			base.E(2);
			this.Y("attachment");
			this.IH(cmd);
		}
		public void E(byte[] cName)
		{
			this.ww(cName);
		}
		public void v(string mDesc)
		{
			this.description = mDesc;
		}
		public string Q()
		{
			string retVal = this.description;
			return retVal;
		}
		public override void IH(string str)
		{
			// Every IH call also passes the same string to Ip.
			base.IH(str);
			base.Ip(str);
		}
		public string x()
		{
			// Calls the base pHK directly, so unlike the override below it never copies the file.
			string retVal = base.pHK();
			return retVal;
		}
		public override string pHK()
		{
			// Unless flx is set, W defaults to the base Q() path. If targetDirectory is non-empty,
			// the file is copied into that directory under the name IIB.l() gives for W, and W
			// then points at the copy.
			if (!flx)
			{
				string filePath = base.Q();
				if (this.W.Length == 0) {
					this.W = filePath;
				}
				if (targetDirectory.Length > 0) {
					IIB file = new IIB(filePath);
					IIB file2 = new IIB(Path.Combine(targetDirectory, new IIB(this.W).l()));
					IIL.C(file, file2);
					this.W = file2.aF();
				}    
			}
			string retVal = base.pHK();
			return retVal;
		}
		public void B(string synt)
		{
			syntax = synt;
		}
		public string P()
		{
			string retVal = syntax;
			return retVal;
		}
		public void l(string cat)
		{
			this.F(cat);
		}
		public string g()
		{
			string retVal = this.Y();
			return retVal;
		}
		public void Q(string A)
		{
			targetDirectory = A;
		}
	}
}
