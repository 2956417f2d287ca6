/*
 * Logs in through aMZ and keeps the first result row's sessionid in a, serverurl in S and an
 * expiry in L as a DateTime ticks string; aJa.d copies these onto the connection.
 */
using System;
using rfo150A;

namespace rfo150A
{
		class aJR : cU
		{
			public string a  = "";

			public string S = "";

			public string L = "";

			private aIk results = new aIk();

			public aJR()
			{
			}

			public void B(aRy request, aso settings, int timeoutMinutes)
			{
				asy store = ((aRI)request).w();
				aRv connection = store.A("_connection");
				((aRI)request).tW(new aMZ(), settings, this);
				if (this.results.l() > 0)
				{
					aRv record = (aRv)this.results.H(0);
					this.a = record.G("sessionid");
					this.S = record.G("serverurl");
					if (timeoutMinutes <= 0)
					{
						this.L = DateTime.Now.Ticks.ToString();
					}
					else
					{
						// A tick is 100 ns, so 600000000 ticks are one minute, and 10 minutes adds
						// 6,000,000,000 ticks.
						this.L = (DateTime.Now.Ticks + 600000000L * timeoutMinutes).ToString();
					}
				}
				this.results.Clear();
				return;
			}

			public void kS(aso row)
			{
				aRv record = ((asB)row).R();
				this.results.Add(record);
			}
		}
	}
