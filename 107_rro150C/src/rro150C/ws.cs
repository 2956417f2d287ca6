/*
 * Implements feed operations that each describe their inputs in the info string returned by TR and
 * do their work in eR. Most of them ask the input to fetch the feed named by the feed input and
 * pass themselves as the handler, so their ez method receives every item. The random-order and
 * sort operations buffer copies of the items and emit them afterward, while the range and save
 * operations act on each item as it arrives. The union operation instead runs one Wjy reader per
 * feed, then merges their buffered items into groups. Wjn compares items for sorting, WjW gathers
 * the text of an XML fragment, and Wjv closes a connection by id.
 */
using System;




using System.Management;

using System.Security.Cryptography;


using System.Web;





namespace rro150c

{
	/// <summary>
	/// Emits a feed's items in random order: every item is buffered first, because a random pick
	/// needs the whole list.
	/// </summary>
	internal class WWM : WWa, Ke, ov

	{

		public string TR()

		{

			string info = "<rsb:info desc='Returns the items of a feed in a random order.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the input feed.' required='true'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
			return info;
		}


		/// <summary>
		/// J must be assigned before fetching starts, because ez builds each buffered copy from
		/// this.J.CA().
		/// </summary>
		public void eR(XXG input)
		{
			this.J = input;
			if (ZF.c())
			{
				ZF.om(input, null);
			}
			WWi state = null;
			try
			{
				string[] feeds = new string[1];
				// The state returned by WWa.d is handed back to WWa.W in the finally block, even
				// when fetching or emitting throws.
				WWa.M(input);
				state = WWa.d(input);
				feeds[0] = input.Cf("feed");
                if ("true".Equals(input.Cf("nolocal"))) WWa.h(feeds);

                ((XXS)input).t(input.Cf("feed"), input.CA(), this);
				// The count is taken once, before the loop, because each pass removes an item and
				// this.c.Count shrinks. For example, with 3 items the picks come from ranges of
				// size 3, 2 and 1, and each item is emitted exactly once.
				int count = this.c.j();
				for (int index = 0; index < count; index++)
				{
					int pick = this.random.Next(this.c.Count);
					XjK item = (XjK)this.c.iH(pick);
					// The chosen item is copied into the input's current item and emitted by CT,
					// then removed so it cannot be picked again.
					input.CL().CopyFrom(item);
					this.c.Remove(item);
					input.CT();
				}
			}
			finally
			{
				WWa.W(input, state);
			}
		}


		/// <summary>
		/// Items are copied rather than kept as given, and the copy is built from the input J, so
		/// eR must set J before the feed is fetched.
		/// </summary>
		public void ez(XjK item)
		{
			XjK copy = this.J.CA();
			copy.CopyFrom(item);
			this.c.Add(copy);
		}

		/// <summary>
		/// Buffered item copies, filled by ez and drained in random order by eR.
		/// </summary>
		internal XvX c = new XvX();

		/// <summary>
		/// A single generator per instance, seeded by the default constructor.
		/// </summary>
		private System.Random random = new System.Random();

	}

	/// <summary>
	/// Emits only the items whose zero-based position falls between first and last, counting
	/// positions as the items arrive.
	/// </summary>
	internal class WWZ : WWa, Ke, ov
	{

		public string TR()
		{
			string info = "<rsb:info desc='Gets a range of items from a feed.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the input feed.' required='true'/><input name=first desc='The index of the first item returned (starting from 0).' required=true default='0'/><input name=last desc='The index of the last item returned (starting from 0).' required=true default='end'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
			return info;
		}


		public void eR(XXG input)
		{
			WWi state = null;
			if (ZF.c())
			{
				ZF.om(input, null);
			}
			this.J = input;
			try
			{
				string[] feeds = new string[1];
				feeds[0] = input.Cf("feed");
                if ("true".Equals(input.Cf("nolocal"))) WWa.h(feeds);

                WWa.M(input);
				state = WWa.d(input);
				// k holds the first index to emit, parsed from the first input.
				this.k = Wrh.u(input.Cf("first"));
				string last = input.Cf("last");
				// The literal "end" sets the upper bound to Int64.MaxValue, so every item from
				// first onward passes. For example, first=2 with last=end on a 5-item feed emits
				// positions 2, 3 and 4.
				if (last.Equals("end"))
				{
					this.H = System.Int64.MaxValue;
				}
				else
				{
					this.H = Wrh.u(last);
				}
				// The position counter is reset before fetching, because ez compares it against k
				// and H for every item.
				this.i = 0L;
				((XXS)input).t(input.Cf("feed"), input.CA(), this);
			}
			finally
			{
				WWa.W(input, state);
			}
		}


		/// <summary>
		/// Emits when k &lt;= i &lt;= H, and an H of -1 also counts as no upper bound. For example,
		/// first=1 and last=2 emit at i=1 and i=2 and skip i=0 and i=3. The counter advances for
		/// every item, emitted or not.
		/// </summary>
		public void ez(XjK item)
		{
			if (this.i >= this.k && (this.H == -1L || this.i <= this.H))
			{
				this.J.CT();
			}
			this.i += 1L;
		}


		/// <summary>
		/// Inclusive lower bound on item position.
		/// </summary>
		protected internal long k = 0L;


		/// <summary>
		/// Inclusive upper bound on item position. Int64.MaxValue or -1 means unbounded.
		/// </summary>
		protected internal long H = 0L;


		/// <summary>
		/// Zero-based position of the next item passed to ez.
		/// </summary>
		protected internal long i = 0L;

	}

	/// <summary>
	/// Orders items by a list of attributes, each with its own direction and comparison type. The
	/// three arrays are read at the same index, so they must have equal length.
	/// </summary>
	internal class Wjn : System.Collections.IComparer

	{


		public Wjn(string[] attributes, bool[] ascending, int[] sortTypes)
		{
			this.attributes = attributes;
			this.ascending = ascending;
			this.sortTypes = sortTypes;
		}


		/// <summary>
		/// Any XXK thrown while comparing is turned into -1, so such a pair always reports the
		/// first item as smaller.
		/// </summary>
		public int Compare(object first, object second)
		{
			int result;
			try
			{
				result = this.CompareItems(first, second);
			}
			catch (XXK)
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Attributes are tried in order, and the first one giving a nonzero result decides, after
		/// its direction is applied. A null item sorts before a non-null one.
		/// </summary>
		private int CompareItems(object first, object second)
		{
			int result = 0;
			if (first != null && second != null)
			{
				for (int index = 0; index < this.attributes.Length; index++)
				{
					string left = ((XjK)first).GetAttr(this.attributes[index]);
					string right = ((XjK)second).GetAttr(this.attributes[index]);
					if (left != null && right != null)
					{
						int sortType = this.sortTypes[index];
						switch (sortType)
						{
						// Type 1 compares dates. Values that parse as dates sort after ones that
						// do not, and two unparsable values count as equal.
						case 1:
							bool leftIsDate = System.DateTime.TryParse(left, out System.DateTime leftDate);
							bool rightIsDate = System.DateTime.TryParse(right, out System.DateTime rightDate);
							if (leftIsDate && rightIsDate)
							{
								result = System.DateTime.Compare(leftDate, rightDate);
							}
							else if (leftIsDate)
							{
								result = 1;
							}
							else if (rightIsDate)
							{
								result = -1;
							}
							else
							{
								result = 0;
							}
							break;
						// Type 2 uses string.CompareTo, which compares using the current culture.
						case 2:
							result = left.CompareTo(right);
							break;
						// Type 3 lowercases both values first, so "Apple" and "apple" compare
						// equal.
						case 3:
							result = left.ToLower().CompareTo(right.ToLower());
							break;
						// Type 4 compares values parsed as float. Parsable numbers sort after
						// unparsable text, so "10" sorts after "abc" ascending. "2" sorts before
						// "10" here, unlike a text comparison.
						case 4:
							bool leftIsNumber = float.TryParse(left, out float leftNumber);
							bool rightIsNumber = float.TryParse(right, out float rightNumber);
							if (leftIsNumber && rightIsNumber)
							{
								if (leftNumber > rightNumber)
								{
									result = 1;
								}
								else if (leftNumber == rightNumber)
								{
									result = 0;
								}
								else
								{
									result = -1;
								}
							}
							else if (leftIsNumber)
							{
								result = 1;
							}
							else if (rightIsNumber)
							{
								result = -1;
							}
							else
							{
								result = 0;
							}
							break;
						}
					}
					else if (left == null && right == null)
					{
						result = 0;
					}
					else if (left == null)
					{
						result = -1;
					}
					else
					{
						result = 1;
					}
					// A descending attribute flips the sign after the comparison, so missing
					// values end up last when that attribute is sorted descending.
					if (!this.ascending[index])
					{
						result = result * -1;
					}
					if (result != 0)
					{
						break;
					}
				}
			}
			else if (first == null && second == null)
			{
				result = 0;
			}
			else if (first == null)
			{
				result = -1;
			}
			else
			{
				result = 1;
			}
			int returnValue = result;
			return returnValue;
		}

		private string[] attributes;


		private bool[] ascending;


		private int[] sortTypes;

	}

	/// <summary>
	/// Writes a fetched feed to a file through the engine's file service, optionally capping the
	/// number of items. It reports the file name, item count and file size as outputs.
	/// </summary>
	internal class WjX : Ke, ov

	{

		public string TR()

		{

			string info = "<rsb:info desc='Saves a feed to a file.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to save.' required=true/><input name=file desc='The file that the feed will be saved to.' required='true'/><input name=maxitems desc='Maximum number of items to save to the file.' default='-1'/><output name=file desc='The name of the file that the feed was saved to.'/><output name=items desc='The number of items saved in the file.'/><output name=size desc='The size of the file.'/></rsb:info>";
			return info;
		}


		public void eR(XXG input)
		{
			if (ZF.c())
			{
				throw new XXK("", "Oops! This operation doesn't work in GAE platform.");
			}
			XnZ output = null;
			string fileName = input.Cf("file");
			WWi state = null;
			// The engine is saved in a field because ez passes it to the writer for every item.
			this.engine = ((XXS)input).a();
			try
			{
				string[] feeds = new string[1];
				feeds[0] = input.Cf("feed");
                if ("true".Equals(input.Cf("nolocal"))) WWa.h(feeds);

                // A missing or unparsable maxitems value falls back to -1, which ez treats as no
                // limit.
                this.maxItems = -1L;
                try
				{
					this.maxItems = Wrh.u(input.Cf("maxitems"));
				}
				catch (System.Exception)
				{
					this.maxItems = -1L;
				}
				Zq fileService = (Zq)this.engine.Ad("file.service");
				output = (XnZ)fileService.R(fileName, "wf", true);
				WWa.M(input);
				state = WWa.d(input);
				// The writer must be set up with the output stream and the engine before fetching,
				// because ez writes each item to it while the feed is read.
				this.writer = new Xrb();
				this.writer.H = output;
				this.writer.Ce(this.engine);
				((XXS)input).t(input.Cf("feed"), input.CA(), this);
				input.CL().ClearAttrs("rsb");
				// Once the writer is finished it is set to null, and the stream is set to null
				// after closing. This keeps the finally block from finishing or closing them a
				// second time.
				this.writer.CT(this.engine);
				this.writer = null;
				output.QR();
				output = null;
				Xyu file = new Xyu(fileName);
				input.TT("file", fileName);
				// The items output is the smaller of count and a set maxItems. For example, with
				// maxitems=3 and 5 items fetched it reports 3, and with maxitems=-1 it reports 5.
				input.TT("items", "" + ((this.maxItems != -1L && this.count > this.maxItems) ? this.maxItems : this.count));
				input.TT("size", "" + file.r());
				input.Te("Feed " + input.Cf("feed") + " saved to file " + fileName, null);
			}
			catch (System.IO.IOException ex)
			{
				throw new XXK("rsb:savefeed", "Could not save the feed to the file '" + fileName + "' because of the following error." + Xha.iK(ex));
			}
			catch (XXK xex)
			{
				throw new XXK("rsb:savefeed", Xha.iK(xex));
			}
			finally
			{
				// These steps run only when the try block stopped early, leaving the writer or
				// stream still set. They release both before the state is restored.
				if (this.writer != null)
				{
					this.writer.CT(this.engine);
				}
				if (output != null)
				{
					try
					{
						output.QR();
					}
					catch (System.IO.IOException closeError)
					{
						throw new XXK("rsb:savefeed", "Could not save the feed to the file '" + fileName + "' because of the following error." + Xha.iK(closeError));
					}
				}
				WWa.W(input, state);
			}
		}


		/// <summary>
		/// Every item is counted, but only the first maxItems are written. With maxItems=2 the
		/// third call makes count 3, which fails maxItems &gt;= count and is skipped.
		/// </summary>
		public void ez(XjK item)
		{
			this.count += 1;
			if (this.maxItems == -1L || this.maxItems >= this.count)
			{
				XXP element = ((Xju)item).l();
				this.writer.Am(this.engine, element);
			}
		}

		/// <summary>
		/// Number of items seen so far, including any skipped by the limit.
		/// </summary>
		private int count = 0;


		/// <summary>
		/// Item limit, where -1 means unlimited.
		/// </summary>
		private long maxItems = -1L;


		/// <summary>
		/// Writer for the feed being saved. It is non-null only while a save is in progress.
		/// </summary>
		private Xrb writer = null;


		/// <summary>
		/// Engine taken from the input at the start of eR and passed to every writer call.
		/// </summary>
		private XjG engine = null;

	}

	/// <summary>
	/// Gathers the text of an XML fragment by parsing it with itself as the callback target.
	/// </summary>
	internal sealed class WjW : bi

	{

		/// <summary>
		/// The value is wrapped in one root element so that a fragment with several top-level parts
		/// can still be parsed. If parsing throws, the original value is returned unchanged.
		/// </summary>
		public string k(string value)
		{

			// The buffer is cleared first, so text from an earlier call never leaks into this
			// result.
			this.text = "";

			try

			{



				Xhi parser = new Xhi(this, this);

				parser.r("<xmlInput>" + value + "</xmlInput>");



				

			}

			catch (System.Exception)

			{

				this.text = value;

			}

			string result = this.text;

			return result;

		}


		/// <summary>
		/// The only callback that records anything: each string the parser passes here is appended
		/// to the result. All other callbacks are ignored.
		/// </summary>
		public void QQ(string value)
		{
			this.text += value;
		}


		public void QC(string value)
		{
		}


		public void f(string first, string second, string third, bool flag)
		{
		}


		public void Qi(string value)
		{
		}


		public void Ap(int number, string value)
		{
		}


		public void AA(string name, string[] values)
		{
		}


		public void Qg(string value)
		{
		}


		public void QS(string value)
		{
		}


		public void QV(string value)
		{
		}


		public void AT(string name, string value)
		{
		}


		public void N(string first, string second, string third, bool flag)
		{
		}


		public void Ae(string name, string value)
		{
		}

		/// <summary>
		/// Text collected during the current call of k.
		/// </summary>
		private string text = "";

	}

	/// <summary>
	/// Sorts a feed's items by the attributes listed in the sort input, then emits them in sorted
	/// order.
	/// </summary>
	internal class Wjj : WWa, Ke, ov

	{

		public string TR()

		{

			string info = "<rsb:info desc='Sort the items of a feed based on a particular item element.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of a feed to call and sort.' required='true' default=''/><input name=sort desc='List of attributes to sort by, use the prefix + for ascending sort and - for descending. for e.g (+rss:pubdate, -rss:title) would sort by pudate ascending and title descending.' required='true' default='rss:title'/><input name=type desc='The type of the sort:  text, date, textnocase, or numeric for e.g. date, text.' values='date, text, numeric' default='text'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
			return info;
		}


		public void eR(XXG input)
		{
			this.J = input;
			if (ZF.c())
			{
				ZF.om(input, null);
			}
			WWi state = null;
			try
			{
				string[] feeds = new string[1];
				feeds[0] = input.Cf("feed");
                // The feed URL goes through WWa.h only when nolocal is exactly the lowercase
                // string "true".
                if ("true".Equals(input.Cf("nolocal"))) WWa.h(feeds);

                WWa.M(input);
				((XXS)input).t(input.Cf("feed"), input.CA(), this);
				state = WWa.d(input);
				// Both lists are split on spaces and commas, and types are matched to sort
				// attributes by position. For example, sort "+rss:pubdate, -rss:title" with type
				// "date" gives pubdate as an ascending date sort and title as a descending text
				// sort. Title falls back to text because it has no type entry.
				Xyo sortList = ZF.oW(input.Cf("sort"), " ,");
				Xyo typeList = ZF.oW(input.Cf("type"), " ,");
				string[] attributes = new string[sortList.n()];
				bool[] ascending = new bool[sortList.n()];
				int[] sortTypes = new int[sortList.n()];
				for (int index = 0; index < sortList.n(); index++)
				{
					bool isAscending = true;
					// Text (2) is the default. A type word other than date, numeric or textnocase,
					// compared without regard to case, keeps this default.
					int sortType = 2;
					string attribute = (string)sortList.P(index);
					// A leading '-' means descending and '+' means ascending. With no sign the
					// attribute is ascending and its name is used unchanged.
					if (attribute[0] == '-')
					{
						isAscending = false;
						attribute = Xvc.F(attribute, 1);
					}
					else if (attribute[0] == '+')
					{
						isAscending = true;
						attribute = Xvc.F(attribute, 1);
					}
					if (typeList.n() > index)
					{
						string typeName = (string)typeList.P(index);
						if (typeName.ToLower().Equals("date"))
						{
							sortType = 1;
						}
						else if (typeName.ToLower().Equals("numeric"))
						{
							sortType = 4;
						}
						else if (typeName.ToLower().Equals("textnocase"))
						{
							sortType = 3;
						}
					}
					attributes[index] = attribute;
					ascending[index] = isAscending;
					sortTypes[index] = sortType;
				}
				Wjn comparer = new Wjn(attributes, ascending, sortTypes);
				// All items were buffered by ez during the fetch above, so sorting can see the
				// whole feed.
				this.items.Sort(comparer);
				for (int index = 0; index < this.items.j(); index++)
				{
					XjK item = (XjK)this.items.iH(index);
					input.CL().CopyFrom(item);
					input.CT();
				}
			}
			finally
			{
				WWa.W(input, state);
			}
		}


		/// <summary>
		/// Buffers a copy built from this.J, so eR must assign J before fetching.
		/// </summary>
		public void ez(XjK item)
		{
			XjK copy = this.J.CA();
			copy.CopyFrom(item);
			this.items.Add(copy);
		}

		/// <summary>
		/// Copies of every fetched item, sorted and emitted by eR.
		/// </summary>
		private XvX items = new XvX();

	}

	/// <summary>
	/// Merges several feeds into groups of items that share the same values of the filter
	/// attributes. It emits one item per group, listing the feeds and channel details the group
	/// came from.
	/// </summary>
	internal class Wjr : WWa, Ke

	{

		public string TR()

		{

			string info = "<rsb:info desc='Gets the items from all the feeds avoiding repetitions, i.e. the union of the feeds specified.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to compare.' required=true/><input name=filter desc='List of attributes used to determine uniqueness. for e.g. cust:name, cust:email' default='rss:guid' /><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><output name='feed:source#' desc='The source feeds of the item.' /><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='feed:count' desc='The number of repetitions of this item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
			return info;
		}


		public void eR(XXG input)
		{
			this.J = input;
			if (ZF.c())
			{
				ZF.om(input, null);
			}
			bool parallel = Wrh.a(input.Cf("parallel"));
			this.filter = ZF.oW(input.Cf("filter"), " ,");
			// One reader per feed input. The user, password and auth values are read at the same
			// index as the feed.
			Wjy[] readers = new Wjy[input.Cw("feed")];
			string[] feeds = new string[input.Cw("feed")];
			for (int index = 0; index < readers.Length; index++)
			{
				readers[index] = new Wjy();
				readers[index].G = input.TA("feed", index);
        ((WWh)readers[index]).N = (input);
        readers[index].P = (input);
        readers[index].N = input.TA("user", index);
				readers[index].i = input.TA("password", index);
				readers[index].C = input.TA("auth", index);
				feeds[index] = input.TA("feed", index);
			}

      if ("true".Equals(input.Cf("nolocal"))) WWa.h(feeds);
      // Readers 1 and up are started on worker threads through WWa.q when parallel is true, or run
      // in turn otherwise. Reader 0 always runs on the calling thread.
      for (int index = 1; index < readers.Length; index++)
			{
				if (parallel)
				{
					WWa.q(readers[index]);
				}
				else
				{
					readers[index].gU();
				}
			}
			readers[0].gU();
			readers[0].a.Set();
			if (parallel)
			{
				// When parallel, WWa.W is called with all readers before any reader's items are
				// read below.
				WWa.W(readers);
			}
			for (int index = 0; index < readers.Length; index++)
			{
				this.itemIndex = 0;
				Wjy reader = readers[index];
				this.currentSource = reader.G;
				// The channel each reader captured is loaded into the engine's channel before that
				// feed's items are added, because AddItem reads the title, description and link
				// from it.
				XXP channel = ((XXS)input).a().o();
				channel.TS(reader.cvw, false);
				for (int itemNumber = 0; itemNumber < reader.V.j(); itemNumber++)
				{
					XjK item = (XjK)reader.V.iH(itemNumber);
					this.AddItem(item);
				}
			}
			// One item is emitted for each distinct key, with the attributes from every occurrence
			// attached at indexes 0, 1, 2 and so on.
			Xyq keys = this.groups.o();
			while (keys.Cw())
			{
				string key = (string)keys.CH();
				Wjr.XV group = (Wjr.XV)this.groups.E(key);
				// All attributes are cleared first so values from the previous group do not carry
				// over.
				input.CL().ClearAttrs("*");
				input.TT("feed:count", "" + group.L.j());
				for (int index = 0; index < group.L.j(); index++)
				{
					input.pQ("feed:source", (string)group.L.iH(index), index);
				}
				for (int index = 0; index < group.n.j(); index++)
				{
					input.pQ("feed:link", (string)group.n.iH(index), index);
				}
				for (int index = 0; index < group.m.j(); index++)
				{
					input.pQ("feed:description", (string)group.m.iH(index), index);
				}
				for (int index = 0; index < group.V.j(); index++)
				{
					input.pQ("feed:title", (string)group.V.iH(index), index);
				}
				// The group's own item, the first one seen with that key, supplies the remaining
				// attributes.
				input.CL().CopyFrom(group.p);
				input.CT();
			}
		}

		/// <summary>
		/// The key joins each filter attribute with all its values. For example, the filter
		/// rss:guid and a guid of "a1" give "rss:guid:a1". An item lacking the attribute gets its
		/// position in the current feed instead, such as "rss:guid:3", so it does not join other
		/// groups by having no value.
		/// </summary>
		private void AddItem(XjK item)
		{
			XjK firstItem = item;
			this.itemIndex += 1;
			string key = "";
			for (int index = 0; index < this.filter.n(); index++)
			{
				string attribute = (string)this.filter.P(index);
				key = key + attribute + ":";
				if (item.GetAttrCount(attribute) == 0)
				{
					key = key + this.itemIndex;
				}
				for (int valueIndex = 0; valueIndex < item.GetAttrCount(attribute); valueIndex++)
				{
					key += item.GetAttr(attribute, valueIndex);
				}
			}
			// The first item with a key becomes the group's representative. Later matches only add
			// their source and channel details.
			Wjr.XV group = (Wjr.XV)this.groups.E(key);
			if (group == null)
			{
				group = new Wjr.XV();
				group.p = firstItem;
			}
			group.L.Add(this.currentSource);
			XXP channel = ((XXS)this.J).a().o();
			// A missing channel title, description or link is stored as an empty string, so the
			// per-group lists stay the same length as the source list.
			string title = (channel.TH("rss:title", false) == null) ? "" : channel.TH("rss:title", false);
			string description = (channel.TH("rss:description", false) == null) ? "" : channel.TH("rss:description", false);
			string link = (channel.TH("rss:link", false) == null) ? "" : channel.TH("rss:link", false);
			group.m.Add(description);
			group.n.Add(link);
			group.V.Add(title);
			this.groups.E(key, group);
		}

		/// <summary>
		/// Groups keyed by the string built in AddItem.
		/// </summary>
		private Xyl groups = new Xyl();


		private Xyo filter = new Xyo();


		private string currentSource = "";


		/// <summary>
		/// 1-based position of the current item within the feed being merged, reset for each feed.
		/// </summary>
		private int itemIndex = 0;


		/// <summary>
		/// One group of matching items. p is the first item, L holds the source feed URLs, V the
		/// titles, m the descriptions and n the links, with one entry per occurrence.
		/// </summary>
		internal sealed class XV
		{
			public XjK p;

			public XvX L = new XvX();

			public XvX V = new XvX();

			public XvX m = new XvX();

			public XvX n = new XvX();
		}

	}

	/// <summary>
	/// Fetches one feed of a union, buffering copies of its items and the channel that was current
	/// when its first item arrived.
	/// </summary>
	internal sealed class Wjy : WWh

	{

		/// <summary>
		/// Credentials are registered for the feed URL only when user, password and auth are all
		/// set. basic maps to 0 and digest to 1, compared without regard to case.
		/// </summary>
		public override void gU()
		{
			if (this.N != null && this.i != null && this.C != null)
			{
				ZM credentials = new ZM();
				credentials.l = this.N;
				credentials.b = this.i;
				credentials.g = this.G;
				if (this.C.Equals("basic", StringComparison.OrdinalIgnoreCase))
				{
					credentials.c = 0;
				}
				else if (this.C.Equals("digest", StringComparison.OrdinalIgnoreCase))
				{
					credentials.c = 1;
				}
				((XXS)this.P).a().n(credentials);
			}
			base.gU();
		}


		/// <summary>
		/// The channel is captured on the first item only, so a feed with no items leaves cvw null.
		/// </summary>
		public override void ez(XjK item)
		{
			XjK copy = this.P.CA();
			if (this.cvw == null)
			{
				this.cvw = ((XXS)this.P).a().o();
			}
			copy.CopyFrom(item);
			this.V.Add(copy);
		}


		/// <summary>
		/// Copies of every item this reader received.
		/// </summary>
		public XvX V = new XvX();


		public string N;


		public string i;


		public string C;


		public XXP cvw = null;

	}

	/// <summary>
	/// Closes the connection named by the required connectionid input.
	/// </summary>
	internal class Wjv : Ke

	{

		public string TR()

		{

			string info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";

			return info;

		}


		public void eR(XXG input)
		{
			WjG.E(input.Cf("connectionid"));
		}

	}

}
