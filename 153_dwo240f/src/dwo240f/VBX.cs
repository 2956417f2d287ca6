/*
 * Extends the Wh parser so that, when no repeat elements are given, it picks row paths itself from
 * the JSON it reads. DD turns this on by clearing aiv and setting C. gE then adds "/json", or the
 * path of an object opened where s.d at s.Z() minus 2 is "[", to aiv. Until the first such object
 * appears (O true), DW keeps values by path in S, and PushSavedValues passes them to T once at
 * that object before clearing S. Q reads one value back from T by name.
 */
namespace dwo240f
{
	using System;


	using MelmeTro;

	internal class VBX : Wh
	{
		public VBX(RSBContext context) : base(context)
		{
		}


		internal bool C = false;
		internal bool O = true;
		internal DPL<string, string> S = new DPL<string, string>();

		public override void DD(gEA<string> elements)
		{
			base.DD(elements);
			if (elements.Lq() == 0)
			{
				aiv.Clear();
				C = true;
			}

		}

		/// <summary>
		/// Once Q holds an exception, later tokens are ignored; exceptions from this step are
		/// stored in Q instead of thrown.
		/// </summary>
		public override void gE(string token)
		{
			if (((WT) this).Q != null)
			{
				return;
			}

			try
			{
				if (C == true)
				{
					if (base.Q == WT.Y && token.Equals("json"))
					{
						((Wf) this).T.v("/json");
						if (!aiv.Contains("/json"))
						{
							aiv.Add("/json");
						}

						O = false;
					}
					else if (O == true && token.Equals("json"))
					{
						((Wf) this).T.v("/json");
					}
					else if (token.Equals("{"))
					{
						int index = s.Z() - 2;
						if (s.d(index).Equals("["))
						{
							if (O == true)
							{
								((Wf) this).T.n();
								PushSavedValues();
							}

							if (!(E == 0 && ((Wf) this).T.v() == true))
							{
								string path = ((Wf) this).J.ToString();
								if (!aiv.Contains(path))
								{
									aiv.Add(path);
								}

							}

							O = false;
						}

					}

				}

				base.gE(token);
			}
			catch (System.Exception ex)
			{
				((WT) this).Q = ex;
			}

		}


		protected internal override void DW(string value)
		{
			if (C == true && O == true && ((Wf) this).y != null)
			{
				string path = ((Wf) this).J.ToString();
				if (ajc == true && aiu.ContainsKey(path))
				{
					S.e(path, ((Wf) this).y);
				}
				else if (base.O == true && ((Wf) this).T.v() == true)
				{
					S.e(path, ((Wf) this).y);
				}

			}

			base.DW(value);
		}

		void PushSavedValues()
		{
			var paths = S.w();
			while (paths.Tq())
			{
				var path = (string) paths.TA();
				if (ajc == true && aiu.ContainsKey(path))
				{
					((Wf) this).T.b(path, (string) aiu.S(path), S.S(path));
				}
				else
				{
					((Wf) this).T.m(path, S.S(path));
				}
			}

			S.Clear();
		}

		/// <summary>
		/// Returns null when the name is unknown, when there are no values or when the index is
		/// past the end; a nested JAL yields its first entry.
		/// </summary>
		public string Q(string name)
		{
			string result;
			if (((Wf) this).T.w().ContainsKey(name))
			{
				JAL values = ((Wf) this).T.m();
				if (values.m() > 0) {
					int index = (int) ((Wf) this).T.w().S(name);
					if (index < values.m()) {
						if (values.m(index) is JAL) {
							result = (string) ((JAL)values.m(index)).m(0);
						} else {
							result = (string) values.m(index);
						}
					} else {
						result = null;
					}
				} else {
					result = null;
				}
			}
			else
			{
				result = null;
			}

			return result;
		}

	}
}
