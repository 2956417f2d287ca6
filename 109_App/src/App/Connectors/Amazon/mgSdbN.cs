/*
 * Reads field and row details through one interface over two kinds of source. ValueReaderBase
 * stores the source as an object and casts it to cy on each call, so Source must hold a cy before
 * any accessor runs. ValueReader overrides most accessors to cast Source to ResponseInfo instead,
 * and returns null or 0 for the key, index and count lookups. HasXPath is not overridden, so on a
 * ValueReader it still casts Source to cy.
 */
namespace App.Connectors.Amazon
{
    internal class ValueReaderBase
    {

        /// <summary>
        /// Set by the owner before use; with a null or wrongly typed Source, each accessor throws
        /// on its cast.
        /// </summary>
        protected internal object Source;

		private string[] paths = null;
		private bool loaded = false;

		private string rssNamespace = "http://www.w3.org/XML/melmetro/namespace/";

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected internal ValueReaderBase()
		{
		}

		public virtual int GetFieldCount()
		{
			int result = ((cy)Source).D();
			return result;
		}

		public virtual string GetNameAt(int i)
		{
			string result = ((cy)Source).n(i);
			return result;
		}

		public virtual string GetTypeAt(int i)
		{
			string result = ((cy)Source).F(i);
			return result;
		}

		public virtual string GetValueAt(int i)
		{
			string result = ((cy)Source).D(i);
			return result;
		}

		public virtual string GetDescriptionAt(int i)
		{
			string result = ((cy)Source).P(i);
			return result;
		}

		public virtual int GetRowCount()
		{
			int result = ((cy)Source).G();
			return result;
		}

		public virtual string GetAttributeAt(int i)
		{
			string result = ((cy)Source).r(i);
			return result;
		}

		public virtual string GetAliasAt(int i)
		{
			string result = ((cy)Source).B(i);
			return result;
		}

		public virtual string GetDefaultAt(int i)
		{
			string result = ((cy)Source).h(i);
			return result;
		}

		public virtual string GetLabelAt(int i)
		{
			string result = ((cy)Source).j(i);
			return result;
		}

		public virtual string GetCurrentName()
		{
			string result = ((cy)Source).P();
			return result;
		}

		public virtual string GetCurrentValue()
		{
			string result = ((cy)Source).a();
			return result;
		}

		public virtual string GetCurrentType()
		{
			string result = ((cy)Source).B();
			return result;
		}

		public virtual string GetCurrentDescription()
		{
			string result = ((cy)Source).V();
			return result;
		}

		public virtual void SetPath(string s)
		{
			((cy)Source).C(s);
		}

		public virtual bool HasXPath(string sPath)
		{
			// Sends "HasXPath=" followed by the path to z and passes the reply to ConnectorUtil.y
			// with false as the second argument.
			bool result = ConnectorUtil.y(((cy)Source).z(("HasXPath=" + sPath)), false);
			return result;
		}

		public virtual string GetXPath()
		{
			string result = ((cy)Source).s();
			return result;
		}

		public virtual string GetCurrentPath()
		{
			string result = ((cy)Source).F();
			return result;
		}

		public virtual string GetCurrentLabel()
		{
			string result = ((cy)Source).C();
			return result;
		}

		public virtual string GetKeyAt(int i)
		{
			string result = ((cy)Source).k(i);
			return result;
		}

		public virtual int GetCount()
		{
			int result = ((cy)Source).M();
			return result;
		}

		public virtual string GetIndexAt(int i)
		{
			string result = ((cy)Source).E(i);
			return result;
		}

		/// <summary>
		/// Static and public, so a change here affects every reader.
		/// </summary>
		public static string PathSeparator = "/";
	}


    /// <summary>
    /// Every override casts Source to ResponseInfo, so a ValueReader must be given a ResponseInfo
    /// source.
    /// </summary>
    internal class ValueReader : ValueReaderBase
	{


		public override int GetFieldCount()
		{
			int result = ((ResponseInfo)Source).a();
			return result;
		}

		public override string GetNameAt(int i)
		{
			string result = ((ResponseInfo)Source).n(i);
			return result;
		}

		public override string GetTypeAt(int i)
		{
			string result = ((ResponseInfo)Source).u(i);
			return result;
		}

		public override string GetValueAt(int i)
		{
			string result = ((ResponseInfo)Source).D(i);
			return result;
		}

		public override string GetDescriptionAt(int i)
		{
			string result = ((ResponseInfo)Source).C(i);
			return result;
		}

		public override int GetRowCount()
		{
			int result = ((ResponseInfo)Source).T();
			return result;
		}

		public override string GetAttributeAt(int i)
		{
			string result = ((ResponseInfo)Source).j(i);
			return result;
		}

		public override string GetAliasAt(int i)
		{
			string result = ((ResponseInfo)Source).F(i);
			return result;
		}

		public override string GetDefaultAt(int i)
		{
			string result = ((ResponseInfo)Source).O(i);
			return result;
		}

		public override string GetLabelAt(int i)
		{
			string result = ((ResponseInfo)Source).y(i);
			return result;
		}

		public override string GetCurrentName()
		{
			string result = ((ResponseInfo)Source).F();
			return result;
		}

		public override string GetCurrentValue()
		{
			string result = ((ResponseInfo)Source).y();
			return result;
		}

		public override string GetCurrentType()
		{
			string result = ((ResponseInfo)Source).x();
			return result;
		}

		public override string GetCurrentDescription()
		{
			string result = ((ResponseInfo)Source).C();
			return result;
		}

		public override void SetPath(string s)
		{
			((ResponseInfo)Source).s(s);
		}

		public override string GetXPath()
		{
			string result = ((ResponseInfo)Source).q();
			return result;
		}

		public override string GetCurrentPath()
		{
			string result = ((ResponseInfo)Source).r();
			return result;
		}

		public override string GetCurrentLabel()
		{
			string result = ((ResponseInfo)Source).n();
			return result;
		}

		/// <summary>
		/// Gives no keys: always null, whatever i is.
		/// </summary>
		public override string GetKeyAt(int i)
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Always 0, so a caller looping up to GetCount never visits any entries.
		/// </summary>
		public override int GetCount()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Like GetKeyAt, always null.
		/// </summary>
		public override string GetIndexAt(int i)
		{
			string result = null;
			return result;
		}
	}

}
