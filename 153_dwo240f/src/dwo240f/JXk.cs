using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// Schema-inference transform: feeds sample rows to the guesser, then writes one schema row per
	/// column.
	/// </summary>
	internal class JXk : JXM {
		public JXk():base(false, true)
		{
		}
		
		/// <summary>
		/// Should all header names be written?
		/// </summary>
		private bool writeAllHeaders;
		
		/// <summary>
		/// Should table names be simplified.
		/// </summary>
		private bool useSimpleNames = false;
		
		/// <summary>
		/// The schema guesser engine.
		/// </summary>
		private EJ guesser = null;
		
		/// <summary>
		/// The names of the headers used for guessing schema.
		/// </summary>
		private DPL<int, string> headerNames = null;
		
		/// <summary>
		/// The max number of rows to scan before guessing the schema.
		/// </summary>
		private int rowScanDepth = 0;
		
		/// <summary>
		/// Internal current row counter.
		/// </summary>
		private int rowCount = 0;
		
		/// <summary>
		/// The table name to append to the result schema.
		/// </summary>
		private string tableName = "";
		
		/// <summary>
		/// The names already used as simple names.
		/// </summary>
		private gEA<string> simpleNames = new gEA<string>();
		
		/// <summary>
		/// Holds the optional PrimaryKey. Needs o be determined if the user provides it.
		/// </summary>
		protected internal string diy = "";
		
		/// <summary>
		/// The type detection scheme specifies how the types are determined.
		/// </summary>
		private string typeDetectionScheme = "";
		
		/// <summary>
		/// Holds key indicies.
		/// </summary>
		private DPL<string, int> keyIndices;
		
		/// <summary>
		/// Sets up a guessing backlog, and gets the max row count to wait for.
		/// </summary>
		public override void TO(MelmeTro.RSBContext context) {
			// Configure the schema generator.
			EV gcfg = new EV();
			// These options configure the guesser and must be set before EJ is constructed, which
			// happens just below.
			gcfg.s = LA.LS(context.GetInput("PercentageToDecimal"), false);
			string culture = context.GetInput("culture");
			if(!LA.Gh(culture))
			{
				gcfg.u = culture;
			}
			kE conn = (kE)context.GetObject("connection");
			string dateFormats = conn.Wu("PreferredDateFormats");
			if(!LA.Gh(dateFormats))
			{
				gcfg.Q = LA.NU(dateFormats, true);
			}
			// Now create the schema generator.
			guesser = new EJ(gcfg);
			// Defaults to 100 sample rows; -1 scans every row (see fT).
			rowScanDepth = LA.LQ(context.GetInput("RowScanDepth"), 100);
			rowCount = 0;
			tableName = context.GetInput("TableName");
			useSimpleNames = LA.LS(context.GetInput("UseSimpleNames"), false);
			// Blank when no primary key is given; the key column is then not written first.
			diy = LA.LU(context.GetInput("PrimaryKey"), "");
			this.typeDetectionScheme = context.GetInput("TypeDetectionScheme");
			headerNames = new DPL<int, string>();
			keyIndices = new DPL<string, int>();
		}
		
		public override void TA(RSBItem item) {
			rowCount++;
		}
		
		public override void Tq(RSBItem item) {
			foreach(string key in item.ListAttrs())
			{
				// Only attributes that are present in the header index and have non-blank names
				// are sampled. The name-to-ordinal maps keep the last value seen.
				if((item.GetKeyIndex().ContainsKey(key))&&(!LA.Gh(key)))
				{
					int ordinal;
					ordinal = (int)item.GetKeyIndex()[key];
					keyIndices.e(key, ordinal);
					headerNames.e(ordinal, key);
					guesser.i(key, item.GetAttr(key));
				}
			}
		}
		
		///<summary>
		/// Keep going until the scan depth is reached.
		/// </summary>
		public override bool fT() {
			// Since rowCount goes up before the check, a depth of 100 takes in 101 rows.
			bool more = rowCount <= rowScanDepth || rowScanDepth == -1;
			return more;
		}
		
		///<summary>
		/// Write the output row to the result.
		/// </summary>
		public override void TE(RSBContext context) {
			// Rows done, lets do the output.
			if(context.GetOutputItem().GetValues().Count > 0)
			{
				// Not quite done, we need to get it a little ready first.
				this.Tq(context.GetOutputItem());
			}
			// Do we have a PK? Write that first.
			if(!LA.Gh(diy))
			{
				// The key column is written first at ordinal 1. If the guesser never saw it, it is
				// declared as a string.
				EW t = guesser.y().S(diy);
				// Did we get the choosen PK? If not, lets make it.
				if(t == null)
				{
					t = new EW(diy);
					t.U("string");
				}
				writeColumn(context, t, 1);
			}
			// Now do we need null header rows?
			if(writeAllHeaders)
			{
				// Run through the header names.
				for(int i = 0;i < headerNames.o();i++)
				{
					string hName = headerNames.S(i);
					// Check the hname.
					if(!((LA.NL(hName, "rows@next")||LA.NL(hName, diy))||(hName == null)))
					{
						writeColumn(context, guesser.y().S(hName), i);
					}
				}
			} else {
				// We only need what we have detected.
				string[] strlist = LA.sc(guesser.w().i());
				for(int i = 0;i < strlist.Length;i++)
				{
					string hName = strlist[i];
					// Check the hname.
					if(!(LA.NL(hName, "rows@next")||LA.NL(hName, diy)))
					{
						writeColumn(context, guesser.y().S(hName), keyIndices.S(hName));
					}
				}
			}
		}
		
		private void writeColumn(RSBContext context, EW column, int ordinal) {
			K(context, column, ordinal, true);
		}
		
		/// <summary>
		/// Write any row getting called.
		/// </summary>
		protected internal virtual void K(RSBContext context, EW column, int ordinal, bool push) {
			context.GetOutputItem().ClearAttrs(null);
			// The "none" scheme makes every column a string, regardless of what the guesser found.
			string tType = LA.NL(typeDetectionScheme, "none")?"string":column.DD();
			// Simple names are made unique against simpleNames, which lives for the whole
			// transform.
			string tName = useSimpleNames ? LA.j(simpleNames, LA.GY(column.DJ()), true) : column.DJ();
			// The key column always gets ordinal 1, whatever ordinal the caller passed.
			if(LA.NL(tName, diy))
			{
				context.SetOutput("ColumnName", tName);
				ordinal = 1;
				context.SetOutput("IsKey", "true");
			} else {
				context.SetOutput("IsKey", "false");
			}
			context.SetOutput("Ordinal", ordinal + "");
			context.SetOutput("other:Ordinal", ordinal + "");
			context.SetOutput("ColumnName", tName);
			context.SetOutput("TableName", tableName);
			context.SetOutput("other:internalname", column.DJ());
			// Unknown becomes string. Currency becomes decimal and is tagged with
			// other:iscurrency, the flag JXN reads.
			if(JqD.t(tType, "unknown"))
			{
				tType = "string";
			} else if(JqD.t(tType, "currency"))
			{
				tType = "decimal";
				// Add the attribute.
				context.SetOutput("other:iscurrency", "true");
			}
			context.SetOutput("DataTypeName", tType);
			context.SetOutput("IsReadOnly", "false");
			context.SetOutput("Description", "autogenerated.");
			if(push)
			{
				context.PushItem();
			}
		}
	}
}
