/*
 * Picks and builds the storage backend for a settings object. A single shared instance holds the
 * set of supported source codes. GC reads the code from the settings, tests it against each
 * backend's own code list in a fixed order, creates the first match, and wraps the result in a WTB
 * that turns errors recorded in the sink into exceptions. OP is the same call with a new sink made
 * from the settings.
 */
using System;

namespace rxo200P
{
	internal class WTs : WTL
	{
		private readonly iii<int, bool> sources = new iii<int, bool> ();
		
		/// <summary>
		/// Registers every code from 1 through 22; GM answers from this map alone, so a code listed
		/// here that no backend claims passes GM yet fails in GC.
		/// </summary>
		private WTs()
		{
			sources.d(2, true);
			sources.d(3, true);
			sources.d(4, true);
			sources.d(18, true);
			sources.d(5, true);
			sources.d(6, true);
			sources.d(7, true);
			sources.d(1, true);
			sources.d(8, true);
			sources.d(9, true);
			sources.d(10, true);
			sources.d(11, true);
			sources.d(12, true);
			sources.d(13, true);
			sources.d(14, true);
			sources.d(15, true);
			sources.d(16, true);
			sources.d(17, true);
			sources.d(19, true);
			sources.d(20, true);
			sources.d(21, true);
			sources.d(22, true);
		}

		/// <summary>
		/// Creates the instance on first use and returns the same one afterward.
		/// </summary>
		public static WTL r()
		{
			bool missing = instance == null;
			if (missing)
			{
				instance = new WTs ();
			}
			return instance;
		}
		
		public WMc OP (WPX settings)
		{
			return GC (settings, new WPg (settings));
		}

		public WMc GC (WPX settings, WPg sink)
		{
			bool found;
			int source = settings.Y ();
			WMc storage = null;

			found = sources.ContainsKey (source);
			if (found)
			{
				// Order decides ties: a code in two backends' lists goes to the one tested first.
				// Most backends are wrapped in WTR with the settings; WTV, WTA, WTX and WTq are
				// used directly.
				found = IsAnyOf (source, WTW.s ());
				if (found)
				{
					storage = new WTR (new WTW (settings, sink), settings);
				} else {
					found = IsAnyOf (source, WTV.n ());
					if (found)
					{
						// For code 1, if WTW.s() does not list it, WTV.n() does, giving a plain
						// WTV that ends up as WTB(WTN(WTV)).
						storage = new WTV (settings, sink);
					} else {
						found = IsAnyOf (source, WTM.r ());
						if (found)
						{
							storage = new WTR (new WTM (settings, sink), settings);
						} else {
							found = IsAnyOf (source, WPW.c ());
							if (found)
							{
								storage = new WTR (new WPW (settings, sink), settings);
							} else {
								found = IsAnyOf (source, WTA.g ());
								if (found) 
								{
									storage = new WTA (settings, sink);
								} else {
									found = IsAnyOf (source, WTc.d ());
									if (found)
									{
										storage = new WTR (new WTc (settings, sink), settings);
									} else {
										found = IsAnyOf (source, WMd.J ());
										if (found)
										{
											storage = new WTR (new WMd (settings, sink), settings);
										} else {
											found = IsAnyOf (source, WMN.d ());
											if (found)
											{
												storage = new WTR (new WMN (settings, sink), settings);
											} else {
												found = IsAnyOf (source, WPs.h ());
												if (found)
												{
													storage = new WTR (new WPs (settings, sink), settings);
												} else {
													found = IsAnyOf (source, WPL.V ());
													if (found)
													{
														storage = new WTR (new WPL (settings, sink), settings);
													} else {
														found = IsAnyOf (source, WTX.B ());
														if (found)
														{
															storage = new WTX (settings, sink);
														} else {
															found = IsAnyOf (source, WTd.vf ());
															if (found)
															{
																storage = new WTR (new WTd (settings, sink), settings);
															} else {
																found = IsAnyOf (source, WTq.Q ());
																if (found)
																{
																	storage = new WTq (settings, sink);
																} else {
																	found = IsAnyOf (source, WTZ.o ());
																	if (found)
																	{
																		storage = new WTR (new WTZ (settings, sink), settings);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			found = storage == null;
			if (found)
			{
				throw new HB ("500", "The selected storage source is not supported!");
			}

			WMc result;
			// Codes 13 and 17 skip the WTN layer; every other code gets WTN between the backend
			// and WTB.
			found = (source == 13 || source == 17);
			if (found)
			{
				result = new WTB (storage, sink);
			} else {
				result = new WTB (new WTN (storage), sink);
			}
			return result;
		}

		public bool GM (string name, yP options)
		{
			int source = WPA.A (name, options);
			bool supported = sources.ContainsKey (source);
			return supported;
		}

		/// <summary>
		/// Linear scan; an empty candidate array never matches.
		/// </summary>
		private bool IsAnyOf (int source, int[] candidates)
		{
			foreach (int candidate in candidates)
			{
				bool match = (source == candidate);
				if (match)
				{
					return true;
				}
			}
			
			return false;
		}

		private static WTL instance = null;
	}
}
