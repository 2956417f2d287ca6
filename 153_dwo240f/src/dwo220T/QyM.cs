/*
 * Sets up static lookup tables once and builds a nested chain of aS objects for a connection. The
 * static constructor fills q with settings keyed by gnd values and fills b with dotted upper-case
 * operation names, each paired with a type, while W stays null. H nests each new object around the
 * one built before it, so gof is innermost and zn outermost.
 */
using atvHlF;
using dwo220T;
using GhWQs;
using jExSc;
using quCuD;
using MelmeTro;
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using WQw3W4;
namespace dwo220T
{
	internal class QyM
	{
		/// <summary>
		/// The mapping is many-to-one: the CSV ADD, MERGE and DELETE names all map to Qzt, and both
		/// CSV read names map to rPt.
		/// </summary>
		public static PoP<string, Type> b;

		public static PoP<string, Type> W;

		public static gni q;

		/// <summary>
		/// Each object gets the same connection plus the object built just before it, and the first
		/// gets null. When mode is gna.Q the chain is gof, god, kd, PCu, zn. For any other mode PCu
		/// is left out and zn wraps kd directly.
		/// </summary>
		public static aS H(da connection, gna mode)
		{
			aS layer1;
			aS layer2;
			aS layer3;
			aS layer4;
			aS outer;
			aS result;
			checked
			{
				bool flag = mode == gna.Q;
				if (flag)
				{
					layer1 = new gof(connection, null);
					layer2 = new god(connection, layer1);
					layer3 = new kd(connection, layer2);
					layer4 = new PCu(connection, layer3);
					outer = new zn(connection, layer4);
					result = outer;
				}
				else
				{
					layer1 = new gof(connection, null);
					layer2 = new god(connection, layer1);
					layer3 = new kd(connection, layer2);
					outer = new zn(connection, layer3);
					result = outer;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs once before QyM is first used, so b and q are filled before H or any reader of
		/// these fields runs.
		/// </summary>
		static QyM()
		{
			QyM.b = new PoP<string, Type>();
			QyM.W = null;
			QyM.q = new gni();
			PMQ.I(2, true);
			PMQ.I(10, true);
			QyM.q.L((gnd)160, "*");
			QyM.q.L((gnd)168, "Token");
			QyM.q.L((gnd)109, true);
			QyM.q.L((gnd)70, gdW.M(""));
			QyM.q.L((gnd)41, new string[]
			{
				"CreateSchema.RSB"
			});
			QyM.q.L((gnd)4, true);
			QyM.q.L((gnd)54, true);
			QyM.q.L((gnd)64, new string[]
			{
				"Location"
			});
			QyM.q.L((gnd)94, typeof(Qyd));
			QyM.q.L((gnd)30, new string[]
			{
				"XPath=other:path"
			});
			QyM.b.Rf("MELMETRO.RESTADOOPS.TESTCONNECTION", typeof(Qyf));
			QyM.b.Rf("MELMETRO.RESTADOOPS.DISCONNECT", typeof(QyC));
			QyM.b.Rf("MELMETRO.RESTADOOPS.SYSTABLES", typeof(Qyb));
			QyM.b.Rf("MELMETRO.RESTADOOPS.SYSTABLECOLUMNS", typeof(QyH));
			QyM.b.Rf("MELMETRO.RESTADOOPS.CREATESCHEMA", typeof(Qyo));
			QyM.b.Rf("MELMETRO.RESTADOOPS.GET", typeof(Qyi));
			QyM.b.Rf("MELMETRO.XMLPROVIDEROPS.GET", typeof(QzS));
			QyM.b.Rf("MELMETRO.JSONPROVIDEROPS.GET", typeof(Qyu));
			QyM.b.Rf("MELMETRO.CSVPROVIDEROPS.GET", typeof(Qzn));
			QyM.b.Rf("MELMETRO.CSVPROVIDEROPS.ADD", typeof(Qzt));
			QyM.b.Rf("MELMETRO.CSVPROVIDEROPS.MERGE", typeof(Qzt));
			QyM.b.Rf("MELMETRO.CSVPROVIDEROPS.DELETE", typeof(Qzt));
			QyM.b.Rf("MELMETRO.CSVV3OPS.CSVCLOUDREAD", typeof(rPt));
			QyM.b.Rf("MELMETRO.CSVV3OPS.CSVREAD", typeof(rPt));
			QyM.b.Rf("MELMETRO.CSVV3OPS.LISTCOLUMNS", typeof(rPd));
			QyM.b.Rf("MELMETRO.CSVV3OPS.LISTTABLES", typeof(rPH));
			QyM.b.Rf("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(QaH));
			QyM.b.Rf("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(Qaf));
			QyM.b.Rf("MELMETRO.FILEOPS.DELETE", typeof(QSu));
			QyM.b.Rf("MELMETRO.FILEOPS.READ", typeof(QWj));
			QyM.b.Rf("MELMETRO.FILEOPS.WRITE", typeof(QWP));
			QyM.b.Rf("MELMETRO.HTTPOPS.GET", typeof(rQj));
			QyM.b.Rf("MELMETRO.HTTPOPS.POST", typeof(rQg));
			QyM.b.Rf("MELMETRO.HTTPOPS.UPLOAD", typeof(rQP));
			QyM.b.Rf("MELMETRO.UTILADOOPS.PUSHPAGETOKEN", typeof(Qyx));
			QyM.b.Rf("MELMETRO.UTILADOOPS.SLEEP", typeof(QyS));
			QyM.b.Rf("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(Qtl));
		}
	}
}
