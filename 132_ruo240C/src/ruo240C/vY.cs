/*
 * Gives a long list of settings inherited from vi fixed starting values in one override of N. Text
 * settings mostly start empty, with some word codes, "*", two folder paths and digit strings.
 * Flags and numbers get literal values.
 */
using System;

namespace ruo240C
{
	internal sealed partial class vY : vi
	{
		/// <summary>
		/// Writes each listed field unconditionally, so calling it discards earlier changes. No
		/// line reads another field, so the order of assignments does not matter.
		/// </summary>
		public override void N()
		{
			zp = "ReadWrite";
			v = "";
			G = "Password";
			E = false;
			zr = "GLOBAL";
			R = "";
			zu = "STANDARD";
			B = 0;
			zw = "";
			t = "";
			O = "";
			a = "%APPDATA%\\EvdeFen\\SQL Data Provider";
			d = false;
			U = "";
			zy = 600;
			m = "";
			J = "";
			aaa = "";
			aab = "";
			aac = false;
			aad = "False";
			i = "";
			aae = 0;
			Y = "";
			W = "NONE";
			x = "";
			aaf = false;
			aag = true;
			q = true;
			C = "GETANDREFRESH";
			j = false;
			aah = "";
			aai = "";
			s = "";
			aaj = "";
			z = "";
			vH = "";
			vv = "";
			vG = "";
			A = 255;
			// This path is a's folder plus "\\Schema", so both literals must change together.
			vK = "%APPDATA%\\EvdeFen\\SQL Data Provider\\Schema";
			vR = "";
			vl = "";
			V = false;
			T = false;
			vN = "-1";
			h = true;
			aak = 16000;
			aal = -1;
			vt = "100MB";
			aam = -1;
			vO = "1";
			va = "";
			vU = "";
			vm = "";
			vJ = "";
			vF = "CODE";
			vE = "";
			vP = "";
			aan = "*";
			// this. marks the inherited field, since the class shares the name vY.
			this.vY = "USER";
			vW = "";
			vx = "registry://%DSN%";
			vC = "";
			vB = "";
			aao = false;
			vd = "";
			vs = "";
			vq = "1433";
			vz = "BASIC";
			aap = true;
			GH = "";
			Gv = "";
			o = 80;
			GG = "";
			GK = "AUTO";
			GR = "";
			u = true;
			aaq = false;
			Gl = "";
			GN = "";
			Gt = "Password";
			GO = "";
			Ga = "";
			GU = "*";
			Gm = "PEMKEY_FILE";
			GJ = "";
			GF = "22";
			GE = "";
			GP = "";
			Gi = "";
			GY = "";
			GW = "";
			Gx = "*";
			GC = "USER";
			GB = "";
			Gd = "";
			S = 30;
			L = false;
			Gs = "";
			I = false;
			Gq = "1";
			Gz = "";
		}
	}
}
