/*
 * Sends an AdWords report download request and turns the CSV text of a report into output rows.
 * k(Gpa, string, string) builds the request from the connection settings, the bearer token and
 * three named values, then sends it. When sending throws a GpX, it reads the error body and passes
 * it to k(string, Gpa), which always throws. Q(string, Gpa) parses report text by matching the
 * selectcolumns and selecttypes inputs against the returned columns, normalising each cell by its
 * type and emitting one row per data line. Q(Gpa, string, int) writes log lines only when a
 * logfile input is set.
 */
using System;
using System.Text; //StringBuilder

using MelmeTro;

namespace dzo150j
{
	// Utility class. Performs operations assisting other classes.
	class GqS
	{
		// The project namespace.
		public static string s = "<ns prefix='ad' name='http://www.melmetro.com/ns?AdWordsOps/v1/' />";

		public static string R = "<input name=oauthaccesstoken            desc='The OAuth Access Token.' />";
		public static string cim = "";

		public static string h = R + cim + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";

		public static string M = "https://adwords.google.com/api/adwords/reportdownload/{0}";
		public static string o = "MelmeTro";

		private GaX<Gaq> entries = new GaX<Gaq>();
		
		public GqS()
		{
		}
		
		/// <summary>
		/// Returns the raw bytes from request.h() after a successful send; a failed send never
		/// reaches the return.
		/// </summary>
		public byte[] k(Gpa rsf, string reportType, string requestBody)
		{
			GKX connSet = rsf.KH();
			GXS.xQ(rsf.KK(), connSet, false);
			// Runs after GXS.xQ has copied the settings in, so it overrides any verbosity value
			// copied there.
			connSet.qO("verbosity", "0");

			GCX request = new GCX(connSet);

			request.c(reportType);

			string oauthAccessToken = rsf.Kx("oauthaccesstoken");
			string clientCustomerID = rsf.Kx("clientcustomerid");
			string developerToken = rsf.Kx("developertoken");

			// Checked before any header is set, so a request is never sent without a token.
			if (GXS.ue(oauthAccessToken))
			{
				throw Gqt.B("Google AdWords Core", "An OAuth Access Token must be set to retrieve data from Google AdWords.");
			}

			// The value is the word Bearer, one space, then the token; for example, token abc
			// gives "Bearer abc".
			request.I("Bearer " + oauthAccessToken);
			request.k("clientCustomerId", clientCustomerID);
			request.k("developerToken", developerToken);
			request.k("userAgent", o);

			request.U(requestBody);

			Q(rsf, "Request: " + requestBody, 3);

			// On a GpX from E, the error body is read, logged at verbosity 3 and handed to
			// k(string, Gpa). Every path through that method ends in a throw. When that throw is a
			// GpX, its message is appended to the first one in a single new GpX.
			try
			{
				request.E();
			}
			catch (GpX ex)
			{
				string r3 = null;

				try
				{
					r3 = request.U();
					Q(rsf, "Error Response: " + r3, 3);
					k(r3, rsf);
				}
				catch (GpX ex2)
				{
					throw new GpX("Google AdWords Error", ex.Message + " " + ex2.Message);
				}
			}
			finally
			{
				// Runs whether E succeeded or threw, and calls B only when F returns false.
				if (!request.F())
				{
					request.B();
				}
			}

			var returnVal = request.h();
			return returnVal;
		}
		
		/// <summary>
		/// Always throws. When the parsed body has both the type and trigger nodes, the message is
		/// "type: trigger". Otherwise it is "UNKNOWN_ERROR: " followed by the whole body.
		/// </summary>
		public void k(string body, Gpa rsf)
		{
			if (GXS.ue(body))
			{
				throw Gqt.B("Google AdWords Core", "The response from Google AdWords is null or empty.");
			}

			string code = "";
			string err = "";

			var xds = new tO();
			xds.N(true);
			xds.dR(body);

			if (xds.dN("/[1]/[1]/type") && xds.dN("/[1]/[1]/trigger"))
			{
				xds.dT("/[1]/[1]/type");
				code = xds.Z();
				xds.dT("/[1]/[1]/trigger");
				err = GXS.uM(xds.Z());
			}
			else
			{
				code = "UNKNOWN_ERROR";
				err = body;
			}

			throw new GpX("Google AdWords Error", code + ": " + err);
		}

		/// <summary>
		/// Expects selectcolumns and selecttypes to be comma-separated lists of the same length and
		/// order as the report's columns.
		/// </summary>
		public void Q(string body, Gpa rsf)
		{
			if (GXS.ue(body))
			{
				throw Gqt.B("Google AdWords Core", "The response from Google AdWords is null or empty.");
			}

			Q(rsf, "Unzipped response:\r\n" + body, 3);

			// The start index is one past the first newline, so the first line is dropped. When
			// there is no newline, IndexOf gives -1 and the index is 0.
			body = Gja.I(body, body.IndexOf('\n') + 1);

			string[] selectColumns = GXS.E(rsf.Kx("selectcolumns"), true, ",");
			string[] selectTypes = GXS.E(rsf.Kx("selecttypes"), true, ",");

			var dataSet = rsf.KO();
			dataSet.dp(true);

			// Maps each lower-cased selected column name to its position in the select list.
			var sortCols = new GaC<string, int>();
			for (int i = 0; i < selectColumns.Length; i++)
			{
				sortCols.P(selectColumns[i].ToLower(), i);
			}

			var tokenizer = new GCN(body, ",", "\n", true);
			tokenizer.E(new Gau());

			var rows = tokenizer.G(0, -1);
			var firstRow = tokenizer.P();

			// Throws when the number of selected columns differs from the number of columns in the
			// first parsed row.
			if (selectColumns.Length != firstRow.B())
			{
				throw Gqt.B("Google AdWords Core", "Selected columns do not match returned columns.");
			}

			if ((rows != null) && (firstRow != null) && (firstRow.B() > 0) && (rows.B() > tokenizer.m()))
			{
				// Data rows are read from index tokenizer.m() up to the last row. Every row takes
				// exactly as many cells as the first row.
				for (int row = tokenizer.m(); row < rows.B(); row++)
				{
					var newRow = new GaX<string>();

					for (int col = 0; col < firstRow.B(); col++)
					{
						string value = ((Gau)rows.m(row)).m(col).ToString();

						// A first cell of exactly "Total" ends parsing at once. That row and any
						// later rows are not emitted.
						if ((col == 0) && value.Equals("Total"))
						{
							return;
						}

						// Empty cells and cells holding only "--" after trimming become null.
						if (!GXS.ue(value) && !value.Trim().Equals("--"))
						{
							//For some CSV columns it is better to represent certain values that they would be represented (i.e. switch from exponential to decimal notation) 
							if (selectTypes[col].Equals("money"))
							{
								try
								{
									// Treats the cell as an amount in millionths and puts a
									// decimal point six places from the right. With fewer than
									// seven characters it pads with zeros: "42" gives "0.000042"
									// and "123456" gives "0.123456".
									int right6 = value.Length;
									string microValue = null;

									if (right6 >= 7)
									{
										microValue = Gja.D(value, 0, right6 - 6) + "." + Gja.D(value, right6 - 6, right6);
									}
									else
									{
										microValue = "0.";

										for (int i = 0; i < (6 - right6); i++)
										{
											microValue += "0";
										}

										microValue += value;
									}

									// The parsed number is only a check: the text form is kept,
									// and a parse failure becomes a "money value" error.
									double dummyVal = Double.Parse(microValue);
									value = microValue;
								}
								catch (Exception ex2)
								{
									throw Gqt.B("Google AdWords Core", "Error parsing money value {0}", value);
								}
							}
							else if (selectTypes[col].Equals("double"))
							{
								string workingValue = value;

								if (value.EndsWith("%"))
								{
									// A trailing % is cut off, and the start index is 1 when the
									// cell begins with < or >. A trailing x is cut off from index
									// 0. The result must then parse as a double.
									workingValue = Gja.D(value, (value.StartsWith("<") || value.StartsWith(">")) ? 1 : 0, value.Length - 1);
								}
								else if (value.EndsWith("x"))
								{
									workingValue = Gja.D(value, 0, value.Length - 1);
								}

								try
								{
									double dummyVal = Double.Parse(workingValue);
									value = workingValue;
								}
								catch (Exception ex2)
								{
									throw Gqt.B("Google AdWords Core", "Error parsing double value {0}", value);
								}
							}
							else if (selectTypes[col].Equals("enum"))
							{
								value = value.ToUpper();
							}
							else if (selectTypes[col].Equals("long"))
							{
								// Long cells that begin with < or > are cut from index 1 and
								// trimmed, with no numeric check.
								if (value.StartsWith("<") || value.StartsWith(">"))
								{
									value = Gja.I(value, 1).Trim();
								}
							}
							newRow.Add(value);
						}
						else
						{
							newRow.Add(null);
						}
					}

					//Apply the proper order
					dataSet.dq(sortCols);

					dataSet.dK(newRow);
					// Called once per data row, after the row is added to the data set.
					rsf.KM();
				}
			}
		}

		/// <summary>
		/// Does nothing when the logfile input is empty. Otherwise it writes the message at the
		/// given verbosity to that file's log.
		/// </summary>
		public void Q(Gpa rsf, string message, int verbosity)
		{
			string sessionLogFile = rsf.Kx("logfile");
			if (GXS.ue(sessionLogFile) == false)
			{
        Guq.I(sessionLogFile).Q(verbosity, message);
			}
		}
	}
}
