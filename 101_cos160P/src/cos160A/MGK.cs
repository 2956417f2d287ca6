/*
 * Holds one column's settings as strings and booleans, plus an MNK in s. MGa's bulk delete fills
 * U, p, t, b, m and H for each schema row and stores each instance in its columns map under the
 * lowercased column name. G sets three string fields in one call. Q copies every instance field
 * except s onto the target, so the target keeps its own s.
 */
using cosmos;
namespace cos160A
{
	internal sealed class MGK
	{
		static internal char[] F;
		internal string U=
"";
		internal string E=
"";
		internal bool cfn=
false;
		internal string t=
"";
		internal string b=
"";
		internal string cfl=
"This field is dynamic and maps to the OData column with the same name.";
		internal MNK s=
new MNK();
		internal string k=
"";
		internal string f=
"";
		internal string J=
"";
		internal string p=
"";
		internal string h=
"";
		internal string d=
"";
		internal string cfm=
"";
		internal string C=
"";
		internal string X=
"";
		internal string O=
"";
		internal string r=
"";
		internal bool I=
false;
		internal string m=
"";
		internal string n=
"";
		internal string V=
"";
		internal string y=
"";
		internal bool H=
false;
		internal bool g=
false;
		internal bool cfo=
false;
		internal bool j=
false;
		internal bool o=
false;
		/// <summary>
		/// The argument order differs from the field order: first goes to cfm, second to C and
		/// third to h.
		/// </summary>
		public void G(string first, string second, string third)
		{
			h
=
third
;
			cfm
=
first
;
			this.C
=
second
;
		}
		public void Q(MGK target)
		{
			target.U
=
this.U
;
			target.E
=
E
;
			target.f
=
f
;
			target.t
=
t
;
			target.b
=
b
;
			target.cfl
=
cfl
;
			target.k
=
k
;
			target.J
=
J
;
			target.p
=
this.p
;
			target.d
=
d
;
			target.h
=
h
;
			target.C
=
this.C
;
			target.cfm
=
cfm
;
			target.X
=
X
;
			target.O
=
O
;
			target.r
=
r
;
			target.m
=
m
;
			target.n
=
n
;
			target.V
=
this.V
;
			target.y
=
this.y
;
			target.H
=
this.H
;
			target.cfo
=
cfo
;
			target.cfn
=
cfn
;
			target.I
=
I
;
			target.j
=
this.j
;
			target.g
=
g
;
			target.o
=
o
;
		}
	}
}
