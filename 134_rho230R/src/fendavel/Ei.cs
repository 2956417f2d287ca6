/*
 * Routes certificate settings to whichever of many component types an object is, by testing its
 * runtime type in a fixed if/else chain and calling that type's own method. j passes a text
 * setting and returns a string, l passes one string, and x passes a numeric id with three strings.
 * l and x accept the same set of types, which is smaller than j's. O combines them: unless
 * skipped, it tries l with the raw text, falls back to x, and then sends a CA-certs setting
 * through j, logging each failure instead of rethrowing. p and C each return Eh.M.
 */
using System;

namespace fendavel
{
	/// <summary>
	/// Every member is static and the class declares no fields, so calls need no order beyond the
	/// sequence O itself follows.
	/// </summary>
	internal class Ei
	{
		/// <summary>
		/// Sends propertyName to the matched type's method and returns that method's string
		/// unchanged. Branches are tested top to bottom and the first match wins, so if one listed
		/// type derives from another, the earlier check decides which method runs; reordering
		/// branches can change behaviour. O calls this with text of the form "SSLServerCACerts="
		/// plus a value, so the single argument carries both name and value.
		/// </summary>
		public static string j(object obj, string propertyName)
		{
			string result;
			if (obj is kM kM)
			{
				result = kM.ew(propertyName);
			}
			else if (obj is ka ka)
			{
				result = ka.S(propertyName);
			}
			else if (obj is GsD gsD)
			{
				result = gsD.v(propertyName);
			}
			else if (obj is Gao gao)
			{
				result = gao.f(propertyName);
			}
			else if (obj is Gvi gvi)
			{
				result = gvi.a(propertyName);
			}
			else if (obj is GvY gvY)
			{
				result = gvY.q(propertyName);
			}
			else if (obj is GsU gsU)
			{
				result = gsU.B(propertyName);
			}
			else if (obj is Gii gii)
			{
				result = gii.C(propertyName);
			}
			else if (obj is GfD gfD)
			{
				result = gfD.i(propertyName);
			}
			else if (obj is Gfx gfx)
			{
				result = gfx.j(propertyName);
			}
			else if (obj is GfZ gfZ)
			{
				result = gfZ.C(propertyName);
			}
			else if (obj is GvU gvU)
			{
				result = gvU.C(propertyName);
			}
			else if (obj is GvR gvR)
			{
				result = gvR.Y(propertyName);
			}
			else if (obj is GvM gvM)
			{
				result = gvM.T(propertyName);
			}
			else if (obj is GvW gvW)
			{
				result = gvW.l(propertyName);
			}
			else if (obj is Gvf gvf)
			{
				result = gvf.Y(propertyName);
			}
			else if (obj is Gva gva)
			{
				result = gva.f(propertyName);
			}
			else if (obj is GvJ gvJ)
			{
				result = gvJ.n(propertyName);
			}
			else if (obj is Gvo gvo)
			{
				result = gvo.H(propertyName);
			}
			else if (obj is GvB gvB)
			{
				result = gvB.x(propertyName);
			}
			else if (obj is GvD gvD)
			{
				result = gvD.uJQ(propertyName);
			}
			else if (obj is Gvx gvx)
			{
				result = gvx.a(propertyName);
			}
			else if (obj is GvZ gvZ)
			{
				result = gvZ.C(propertyName);
			}
			else if (obj is GaU gaU)
			{
				result = gaU.R(propertyName);
			}
			else if (obj is GaR gaR)
			{
				result = gaR.R(propertyName);
			}
			else if (obj is GaM gaM)
			{
				result = gaM.R(propertyName);
			}
			else if (obj is GaW gaW)
			{
				result = gaW.e(propertyName);
			}
			else if (obj is Gaf gaf)
			{
				result = gaf.p(propertyName);
			}
			else if (obj is Gaa gaa)
			{
				result = gaa.O(propertyName);
			}
			else if (obj is Gai gai)
			{
				result = gai.e(propertyName);
			}
			else if (obj is GaY gaY)
			{
				result = gaY.B(propertyName);
			}
			else if (obj is GaJ gaJ)
			{
				result = gaJ.q(propertyName);
			}
			else if (obj is GaD gaD)
			{
				result = gaD.m(propertyName);
			}
			else if (obj is Gax gax)
			{
				result = gax.C(propertyName);
			}
			else if (obj is GaZ gaZ)
			{
				result = gaZ.G(propertyName);
			}
			else if (obj is GsR gsR)
			{
				result = gsR.f(propertyName);
			}
			else if (obj is GsM gsM)
			{
				result = gsM.G(propertyName);
			}
			else if (obj is GsW gsW)
			{
				result = gsW.R(propertyName);
			}
			else if (obj is Gsf gsf)
			{
				result = gsf.w(propertyName);
			}
			else if (obj is Gsa gsa)
			{
				result = gsa.D(propertyName);
			}
			else if (obj is Gsi gsi)
			{
				result = gsi.e(propertyName);
			}
			else if (obj is kf kf)
			{
				result = kf.e(propertyName);
			}
			else if (obj is Gsp gsp)
			{
				result = gsp.R(propertyName);
			}
			else if (obj is ki ki)
			{
				result = ki.x(propertyName);
			}
			else if (obj is Gsq gsq)
			{
				result = gsq.O(propertyName);
			}
			else if (obj is GsJ gsJ)
			{
				result = gsJ.O(propertyName);
			}
			else if (obj is Belmevan belmevan)
			{
				result = belmevan.O(propertyName);
			}
			else if (obj is Gsx gsx)
			{
				result = gsx.e(propertyName);
			}
			else if (obj is GsZ gsZ)
			{
				result = gsZ.R(propertyName);
			}
			else if (obj is GiU giU)
			{
				result = giU.H(propertyName);
			}
			else if (obj is GiR giR)
			{
				result = giR.C(propertyName);
			}
			else if (obj is GiM giM)
			{
				result = giM.e(propertyName);
			}
			else if (obj is GiW giW)
			{
				result = giW.e(propertyName);
			}
			else if (obj is Gif gif)
			{
				result = gif.f(propertyName);
			}
			else if (obj is Gia gia)
			{
				result = gia.w(propertyName);
			}
			else if (obj is GiY giY)
			{
				result = giY.U(propertyName);
			}
			else if (obj is GiJ giJ)
			{
				result = giJ.w(propertyName);
			}
			else if (obj is Gio gio)
			{
				result = gio.O(propertyName);
			}
			else if (obj is GiD giD)
			{
				result = giD.U(propertyName);
			}
			else if (obj is Gix gix)
			{
				result = gix.q(propertyName);
			}
			else if (obj is GiZ giZ)
			{
				result = giZ.H(propertyName);
			}
			else if (obj is GpU gpU)
			{
				result = gpU.T(propertyName);
			}
			else if (obj is Rcc rcc)
			{
				result = rcc.eI(propertyName);
			}
			else if (obj is GpR gpR)
			{
				result = gpR.f(propertyName);
			}
			else if (obj is GpM gpM)
			{
				result = gpM.G(propertyName);
			}
			else if (obj is GpW gpW)
			{
				result = gpW.U(propertyName);
			}
			else if (obj is Gpf gpf)
			{
				result = gpf.G(propertyName);
			}
			else if (obj is Gpa gpa)
			{
				result = gpa.w(propertyName);
			}
			else if (obj is Gpi gpi)
			{
				result = gpi.p(propertyName);
			}
			else if (obj is kR kR)
			{
				result = kR.f(propertyName);
			}
			else if (obj is GpY gpY)
			{
				result = gpY.f(propertyName);
			}
			else if (obj is GpJ gpJ)
			{
				result = gpJ.O(propertyName);
			}
			else if (obj is Gpo gpo)
			{
				result = gpo.q(propertyName);
			}
			else if (obj is GpD gpD)
			{
				result = gpD.O(propertyName);
			}
			else if (obj is Gpx gpx)
			{
				result = gpx.G(propertyName);
			}
			else if (obj is GpZ gpZ)
			{
				result = gpZ.q(propertyName);
			}
			else if (obj is kJ kJ)
			{
				result = kJ.V(propertyName);
			}
			else if (obj is GYU gyU)
			{
				result = gyU.k(propertyName);
			}
			else if (obj is GYR gyR)
			{
				result = gyR.O(propertyName);
			}
			else if (obj is GYM gyM)
			{
				result = gyM.H(propertyName);
			}
			else if (obj is GYW gyW)
			{
				result = gyW.G(propertyName);
			}
			else if (obj is kB kB)
			{
				result = kB.n(propertyName);
			}
			else if (obj is GYf gyf)
			{
				result = gyf.O(propertyName);
			}
			else if (obj is GYa gya)
			{
				result = gya.O(propertyName);
			}
			else if (obj is GYi gyi)
			{
				result = gyi.e(propertyName);
			}
			else if (obj is GYY gyY)
			{
				result = gyY.O(propertyName);
			}
			else if (obj is GYJ gyJ)
			{
				result = gyJ.l(propertyName);
			}
			else if (obj is GYo gyo)
			{
				result = gyo.e(propertyName);
			}
			else if (obj is GYD gyD)
			{
				result = gyD.p(propertyName);
			}
			else if (obj is GYx gyx)
			{
				result = gyx.C(propertyName);
			}
			else if (obj is GYZ gyZ)
			{
				result = gyZ.s(propertyName);
			}
			else if (obj is GqU gqU)
			{
				result = gqU.k(propertyName);
			}
			else if (obj is GqR gqR)
			{
				result = gqR.B(propertyName);
			}
			else if (obj is GqM gqM)
			{
				result = gqM.U(propertyName);
			}
			else if (obj is GqW gqW)
			{
				result = gqW.p(propertyName);
			}
			else if (obj is Gqf gqf)
			{
				result = gqf.D(propertyName);
			}
			else if (obj is Gqv gqv)
			{
				result = gqv.Ei(propertyName);
			}
			else if (obj is Gqs gqs)
			{
				result = gqs.G(propertyName);
			}
			else if (obj is Gqp gqp)
			{
				result = gqp.p(propertyName);
			}
			else if (obj is kn kn)
			{
				result = kn.C(propertyName);
			}
			else if (obj is Gqq gqq)
			{
				result = gqq.O(propertyName);
			}
			else if (obj is Gqc gqc)
			{
				result = gqc.O(propertyName);
			}
			else if (obj is GqB gqB)
			{
				result = gqB.p(propertyName);
			}
			else
			{
				// Reached for any type not listed above and also for a null obj, since an
				// is-pattern never matches null; concatenating null gives an empty name in the
				// message.
				throw new Exception("Object " + obj + " is not a configurable component");
			}
			return result;
		}

		/// <summary>
		/// Passes value to the single-string method of the matched type. It covers the same types,
		/// in the same order, as x, but fewer than j: GfD, Gvf and Gvo, for example, are accepted
		/// by j and rejected here. In O this is the first attempt to load a certificate, made only
		/// when vE.H(str) is true.
		/// </summary>
		public static void l(object obj, string value)
		{
			if (obj is kM kM)
			{
				kM.eH(value);
			}
			else if (obj is ka ka)
			{
				ka.t(value);
			}
			else if (obj is GsD gsD)
			{
				gsD.m(value);
			}
			else if (obj is Gao gao)
			{
				gao.e(value);
			}
			else if (obj is Gvi gvi)
			{
				gvi.k(value);
			}
			else if (obj is GvY gvY)
			{
				gvY.O(value);
			}
			else if (obj is GsU gsU)
			{
				gsU.k(value);
			}
			else if (obj is Gii gii)
			{
				gii.O(value);
			}
			else if (obj is Gfx gfx)
			{
				gfx.G(value);
			}
			else if (obj is GfZ gfZ)
			{
				gfZ.p(value);
			}
			else if (obj is GvU gvU)
			{
				gvU.O(value);
			}
			else if (obj is GvR gvR)
			{
				gvR.U(value);
			}
			else if (obj is GvM gvM)
			{
				gvM.U(value);
			}
			else if (obj is GvW gvW)
			{
				gvW.U(value);
			}
			else if (obj is Gva gva)
			{
				gva.e(value);
			}
			else if (obj is GvJ gvJ)
			{
				gvJ.w(value);
			}
			else if (obj is GvD gvD)
			{
				gvD.uJS(value);
			}
			else if (obj is GaR gaR)
			{
				gaR.p(value);
			}
			else if (obj is GaZ gaZ)
			{
				gaZ.Y(value);
			}
			else if (obj is GsR gsR)
			{
				gsR.e(value);
			}
			else if (obj is GsZ gsZ)
			{
				gsZ.p(value);
			}
			else if (obj is GiR giR)
			{
				giR.O(value);
			}
			else if (obj is Gif gif)
			{
				gif.e(value);
			}
			else if (obj is Gix gix)
			{
				gix.O(value);
			}
			else if (obj is GpU gpU)
			{
				gpU.O(value);
			}
			else if (obj is Rcc rcc)
			{
				rcc.eN(value);
			}
			else if (obj is GpR gpR)
			{
				gpR.a(value);
			}
			else if (obj is kR kR)
			{
				kR.e(value);
			}
			else if (obj is GpY gpY)
			{
				gpY.s(value);
			}
			else if (obj is Gpo gpo)
			{
				gpo.O(value);
			}
			else if (obj is Gpx gpx)
			{
				gpx.B(value);
			}
			else if (obj is kJ kJ)
			{
				kJ.D(value);
			}
			else if (obj is kB kB)
			{
				kB.C(value);
			}
			else if (obj is GYf gyf)
			{
				gyf.Y(value);
			}
			else if (obj is GqU gqU)
			{
				gqU.U(value);
			}
			else if (obj is kn kn)
			{
				kn.O(value);
			}
			else
			{
				// Also thrown for a null obj. O catches and logs this exception, which leaves its
				// loaded flag false so that the call to x still runs.
				throw new Exception("Object " + obj + " is not an SSL-enabled component");
			}
		}

		/// <summary>
		/// Forwards propid and the three strings unchanged to the matched type's method. O calls it
		/// with propid 9, the result of vE.z(str, false), an empty string and "*".
		/// </summary>
		public static void x(object obj, int propid, string value1, string value2, string value3)
		{
			if (obj is kM kM)
			{
				kM.k(propid, value1, value2, value3);
			}
			else if (obj is ka ka)
			{
				ka.M(propid, value1, value2, value3);
			}
			else if (obj is GsD gsD)
			{
				gsD.Fu(propid, value1, value2, value3);
			}
			else if (obj is Gao gao)
			{
				gao.k(propid, value1, value2, value3);
			}
			else if (obj is Gvi gvi)
			{
				gvi.G(propid, value1, value2, value3);
			}
			else if (obj is GvY gvY)
			{
				gvY.O(propid, value1, value2, value3);
			}
			else if (obj is GsU gsU)
			{
				gsU.O(propid, value1, value2, value3);
			}
			else if (obj is Gii gii)
			{
				gii.w(propid, value1, value2, value3);
			}
			else if (obj is Gfx gfx)
			{
				gfx.O(propid, value1, value2, value3);
			}
			else if (obj is GfZ gfZ)
			{
				gfZ.B(propid, value1, value2, value3);
			}
			else if (obj is GvU gvU)
			{
				gvU.O(propid, value1, value2, value3);
			}
			else if (obj is GvR gvR)
			{
				gvR.k(propid, value1, value2, value3);
			}
			else if (obj is GvM gvM)
			{
				gvM.s(propid, value1, value2, value3);
			}
			else if (obj is GvW gvW)
			{
				gvW.p(propid, value1, value2, value3);
			}
			else if (obj is Gva gva)
			{
				gva.U(propid, value1, value2, value3);
			}
			else if (obj is GvJ gvJ)
			{
				gvJ.Y(propid, value1, value2, value3);
			}
			else if (obj is GvD gvD)
			{
				gvD.e(propid, value1, value2, value3);
			}
			else if (obj is GaR gaR)
			{
				gaR.B(propid, value1, value2, value3);
			}
			else if (obj is GaZ gaZ)
			{
				gaZ.U(propid, value1, value2, value3);
			}
			else if (obj is GsR gsR)
			{
				gsR.Y(propid, value1, value2, value3);
			}
			else if (obj is GsZ gsZ)
			{
				gsZ.O(propid, value1, value2, value3);
			}
			else if (obj is GiR giR)
			{
				giR.i(propid, value1, value2, value3);
			}
			else if (obj is Gif gif)
			{
				gif.e(propid, value1, value2, value3);
			}
			else if (obj is Gix gix)
			{
				gix.H(propid, value1, value2, value3);
			}
			else if (obj is GpU gpU)
			{
				gpU.w(propid, value1, value2, value3);
			}
			else if (obj is Rcc rcc)
			{
				rcc.U(propid, value1, value2, value3);
			}
			else if (obj is GpR gpR)
			{
				gpR.q(propid, value1, value2, value3);
			}
			else if (obj is kR kR)
			{
				kR.I(propid, value1, value2, value3);
			}
			else if (obj is GpY gpY)
			{
				gpY.j(propid, value1, value2, value3);
			}
			else if (obj is Gpo gpo)
			{
				gpo.k(propid, value1, value2, value3);
			}
			else if (obj is Gpx gpx)
			{
				gpx.U(propid, value1, value2, value3);
			}
			else if (obj is kJ kJ)
			{
				kJ.B(propid, value1, value2, value3);
			}
			else if (obj is kB kB)
			{
				kB.P(propid, value1, value2, value3);
			}
			else if (obj is GYf gyf)
			{
				gyf.O(propid, value1, value2, value3);
			}
			else if (obj is GqU gqU)
			{
				gqU.C(propid, value1, value2, value3);
			}
			else if (obj is kn kn)
			{
				kn.Q(propid, value1, value2, value3);
			}
			else
			{
				// Same message and type coverage as l, so an object that l rejects inside O is
				// rejected here too, and both failures are logged.
				throw new Exception("Object " + obj + " is not an SSL-enabled component");
			}
		}

		/// <summary>
		/// Applies certificate text str to obj in best-effort steps. For example, if l succeeds, x
		/// is skipped and j still runs; if vE.H(str) is false or l throws, x runs next; if
		/// isWildcard is true, only the j call runs. Failures inside l, x and j are caught and,
		/// when log is not null, written through log.h with level 4 and hY.P. The vE calls made
		/// before the try blocks are not guarded.
		/// </summary>
		public static void O(object obj, string str, Ws log)
		{
			// When vE.DZ(str) is false, nothing is applied and nothing is logged.
			if (!vE.DZ(str))
			{
				return;
			}
			// Computed once. It gates both certificate-loading attempts but not the CA-certs step
			// at the end.
			bool isWildcard = vE.IV("*", str);
			bool loaded = false;
			if (!isWildcard)
			{
				// Direct loading through l is attempted only when vE.H(str) is true; otherwise
				// loaded stays false and control goes straight to the fallback.
				if (vE.H(str))
				{
					try
					{
						l(obj, str);
						// Set only after l returns without throwing, so an exception leaves it
						// false and triggers the x call below.
						loaded = true;
					}
					catch (Exception ex)
					{
						// log may be null; in that case the exception is dropped silently and
						// processing continues.
						if (log != null)
						{
							log.h(4, hY.P, "SSLServerCert File: {0}", new object[] { vE.RP(ex) });
						}
					}
				}
				// The fallback runs both when l was skipped and when it threw.
				if (!loaded)
				{
					try
					{
						// vE.z is evaluated inside the try, so an exception from it is caught and
						// logged just like one from x.
						x(obj, 9, vE.z(str, false), "", "*");
					}
					catch (Exception ex)
					{
						if (log != null)
						{
							log.h(4, hY.P, "SSLServerCert Encoded: {0}", new object[] { vE.RP(ex) });
						}
					}
				}
			}
			// Runs whenever the vE.DZ check passes, whether or not str is a wildcard and whether
			// or not a certificate was loaded above.
			try
			{
				// The property name and its value travel as one string, and the string that j
				// returns is discarded.
				j(obj, "SSLServerCACerts=" + vE.z(str, false));
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.h(4, hY.P, "SSLServerCACert: {0}", new object[] { vE.RP(ex) });
				}
			}
		}

		public static EW p(RGt component)
		{
			// The result is Eh.M for any component argument; C below does the same for a qB
			// argument.
			return Eh.M;
		}

		public static EW C(qB component)
		{
			return Eh.M;
		}
	}
}
