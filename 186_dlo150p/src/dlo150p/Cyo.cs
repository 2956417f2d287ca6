/*
 * Moves result sets between ChJ results and a cache document opened with Crr.r. o() fills results
 * with one meta row and then the data rows. k() saves an ObjectList whose element 0 is the meta
 * row and whose later elements are the data rows. A caller-given csch name replaces the default
 * "data" container. Attributes with several values are written under columns key#1, key#2 and so
 * on, with their values joined by commas. Every failure is rethrown as a CodedException with code
 * "rsb:cache", and the handle is passed to Crr.e in a finally block.
 */
using System;

namespace dlo150p
{
	/// <summary>
	/// Helper class for SOAP read and write operations on the Cache.
	/// Converts XML to/from RSB 
	/// </summary>
	internal sealed class Cyo
	{
		/// <summary>
		/// Reads cached content into a results stream.
		/// </summary>
		public static void o(ChJ results, string cdoc, string csch) {
			// rs is declared outside the try so the finally block can hand it to Crr.e even when
			// Crr.r throws, in which case it is still null.
			Crx rs = null;

			try {
				rs = Crr.r(cdoc);
				Crr.w (rs);

				if (Crr.g (rs, "meta")) {                                  // read the meta information
					read_meta (rs, results);
				}

				// A non-empty csch is read only when Crr.g reports it; otherwise the reader falls
				// back to "data".
				if ((csch != null) && csch.Length > 0 && Crr.g (rs, csch)) {
					read_rows (rs, results, csch);
				} else if (Crr.g (rs, "data")) {
					read_rows (rs, results, null);
				}
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			} finally {
				Crr.e (rs);
			}
		}

		/// <summary>
		/// Save a resultset in a SOAP document 
		/// </summary>
		public static void k(ChJ results, ObjectList rSet, string cdoc, string csch) {
			// Nothing is written for a null or empty cdoc or an empty list. write_rows further
			// needs at least one data row after the meta row.
			if ((cdoc == null) || (cdoc.Length < 1) || (rSet == null) || (rSet.t() < 1)) {
				return;
			}

			Crx rs = null;

			try {
				rs = Crr.r(cdoc);
				Crr.w (rs);

				// Without csch, the meta, data and namespace containers are each passed to Crr.o
				// and the meta row is written. With csch only that container is touched and no
				// meta is saved.
				if (csch == null || csch.Length == 0) {
					Crr.o (rs, "meta");
					Crr.o (rs, "data");
					Crr.o (rs, "namespace");

					write_meta (rs, (Cat)rSet.u (0));
					write_rows (rs, rSet, null);
				} else {
					Crr.o (rs, csch);
					write_rows (rs, rSet, csch);
				}
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			} finally {
				Crr.e (rs);
			}
		}

		/// <summary>
		/// Columns are matched by name, so their order does not matter. A row that lacks "prefix"
		/// or "xnamespace" passes null for that value to OM.
		/// </summary>
		private static void read_namespaces(Crx link, Cat origRow, string container) {
			try {
				string query = Crr.F ("namespace", "type= '" + container + "'");
				link.A (query);

				link.K ();
				while (link.u ()) {
					// record each row
					int c = link.p ();
					string pre = null;
					string ns = null;
					int i = 0;

					while (i < c) {
						if (link.g (i).Equals ("prefix")) {
							pre = link.K (i);
						} else if (link.g (i).Equals ("xnamespace")) {
							ns = link.K (i);
						}

						i++;
					}

					origRow.OM (pre, ns);
				}
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			}
		}

		private static void read_rows(Crx link, ChJ results, string type) {
			try {
				string query = Crr.F (
					((type != null) && (type.Length > 0)) ? type : "data", null);
				bool bgns = false;
				link.A (query);

				link.K ();
				while (link.u ()) {                           // record each row
					Cat r = results.VD ();

					// Namespace prefixes are attached only to the first row read; bgns stops the
					// namespace query from running again for later rows.
					if (!bgns) {
						if (Crr.g (link, "namespace")) {
							read_namespaces (link, r, "item");
						}

						bgns = true;
					}

					int c = link.p ();
					int i = 0;

					while (i < c) {
						string val = link.K (i);

						if (val != null) {
							r.Ob (link.g (i), val);
						}

						i++;
					}

					results.VF (r);

					// Exceptions from jT("*") are ignored so that one row cannot stop the rest
					// from loading.
					try {
						r.jT ("*");
					} catch (CodedException) {}				// ignore if this fails
				}
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			}
		}

		/**
		* Reads meta information from the stream and adds to results as the
		* first row of the meta resultset.
		*/
		private static void read_meta(Crx link, ChJ results) {
			// The meta row comes from results.VB(). Unlike read_rows there is no loop over
			// link.u(), so only one row's columns are copied.
			Cat r = results.VB ();

			try {
				if (Crr.g (link, "namespace")) {
					read_namespaces (link, r, "meta");
				}

				string query = Crr.F ("meta", null);
				link.A (query);

				link.K ();
				int c = link.p ();
				int i = 0;

				while (i < c) {
					string val = link.K (i);

					if (val != null) {
						r.Ob (link.g (i), val);
					}

					i++;
				}
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			}
		}

		private static void write_namespaces(Crx link, Cat curRow, string container) {
			ObjectList cols = namespace_columns ();

			if (cols == null || cols.t() == 0) {
				return;
			}

			try {
				if (!Crr.g (link, "namespace")) {
					Crr.X (link, cols, "namespace");
				}

				string query = Crr.D ("namespace", cols);
				link.A (query);

				// One record (container, prefix, namespace) is written for each prefix in the
				// row's namespace map, and each record is ended with link.g().
				CyB nsMap = curRow.jO ();
				ListEnumerator rows = Cff.cL (nsMap);

				while (rows.jW()) {
					string pre = (string)rows.ji ();
					string ns = (string)nsMap.D (pre);

					link.w (container);
					link.w (pre);
					link.w (ns);
					link.g ();
				}
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			}
		}

		private static void write_rows(Crx link, ObjectList rSet, string type) {
			string cStr = (type == null || type.Length == 0) ? "data" : type;

			if ((rSet == null) || (rSet.t () < 2)) {
				return;
			}

			// The column set is taken from the first data row at index 1 and applied to every row
			// written.
			Cat origRow = (Cat)rSet.u (1);
			ObjectList cols = h (origRow);

			if (cols == null || cols.t () == 0)
			{
				return;
			}

			try {
				Crr.X (link, cols, cStr);

				if (type == null || type.Length == 0) {
					write_namespaces (link, origRow, "item");
				}

				string query = Crr.D (cStr, cols);
				link.A (query);

				// start from 1, start of actual rows
				for (int i = 1; i < rSet.t (); i++) {
					p (link, (Cat)rSet.u (i), cols);
					link.g ();
				}
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			}
		}

		private static void write_meta(Crx link, Cat curRow) {
			ObjectList cols = h (curRow);

			if (cols == null || cols.t () == 0) {
				return;
			}

			SimpleDateFormat df = new SimpleDateFormat ("EEE, d MMM yyyy HH:mm:ss 'GMT'");

			// rsb:cached_date is stored in RFC 1123 form ("r"), and the columns are rebuilt so the
			// new attribute is included.
			curRow.Ob ("rsb:cached_date", System.DateTime.Now.ToString ("r"));
			cols = h (curRow);

			try {
				Crr.X (link, cols, "meta");
				write_namespaces(link, curRow, "meta");
				string query = Crr.D ("meta", cols);
				link.A (query);
				p (link, curRow, cols);
				link.g ();
			} catch (Exception ex) {
				throw new CodedException ("rsb:cache", ex.Message);
			}
		}

		private static ObjectList namespace_columns() {
			ObjectList cols = new ObjectList ();
			cols.Add ("type");
			cols.Add ("prefix");
			cols.Add ("xnamespace");
			return cols;
		}

		public static ObjectList h(Cat curRow) {
			ObjectList names = w (curRow, true);
			return names;
		}

		/// <summary>
		/// With nsgen true, a key with several values is replaced in place by numbered keys. For
		/// example, "tag" with 3 values at index i becomes "tag#1", "tag#2", "tag#3" at i, i+1 and
		/// i+2. The i-- leaves i on "tag#3", so the loop's i++ moves on to the next original key.
		/// An exception on one key skips only that key.
		/// </summary>
		public static ObjectList w(Cat curRow, bool nsgen) {
			ObjectList it = curRow.K (null);                 // get all attribute names

			for (int i = 0; i < it.t () && nsgen; i++) {
				try {
					string key = (string)it.e (i);
					int c = curRow.J (key);

					if (c > 1) {                            // handle multi-values attributes.
						it.S (i);
						int j = 1;

						while (j <= c) {
							it.g (key + "#" + j, i);
							j++;
							i++;
						}

						i--;                                 // one less to compensate the start
					}
				} catch (Exception) { }
			}

			return it;
		}

		public static void p(Crx link, Cat r, ObjectList nar) {
			g (link, r, nar, ",");
		}

		/// <summary>
		/// Writes one value for each column in order: several values are joined with csep, so a and
		/// b become "a,b", and a single value comes from r.m(key).
		/// </summary>
		public static void g(Crx link, Cat r, ObjectList nar, string csep) {
			for (int i = 0; i < nar.t (); i++) {
				string key = (string)nar.u (i);
				int c = r.J (key);
				string val = "";

				if (c > 1) {                             // handle multi-valued attributes
					for (int j = 0; j <= c - 1; j++) {
						if (j > 0) {
							val += csep;
						}

						val += r.p (key, j + 1);
					}
				} else {                                   // handle singled attributes
					val = r.m (key);
				}

				link.w (val);
			}
		}
	}
}
