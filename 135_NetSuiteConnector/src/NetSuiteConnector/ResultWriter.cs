/*
 * Base for output writers. It holds mapping tables for aggregates, elements, delimited paths and
 * repeat elements, and maps between WriterKind values and concrete writer types. Construction with
 * settings stores them, calls the subclass Initialize and, unless begin is false, Begin. The path
 * tables come from an OpSettings object when one is present, and otherwise from indexed settings
 * through LoadPaths.
 */
namespace NetSuiteConnector
{
	internal abstract class ResultWriter
	{
		public ConnectionStringDictionary aggregates = new ConnectionStringDictionary();
		public ConnectionStringDictionary elements = new ConnectionStringDictionary();
		public ConnectionStringDictionary delimited = new ConnectionStringDictionary();
		public ConfigSource Settings;
		public FormatWriter Writer;
		protected internal int depth;
		public ItemList<string> repeatElements = new ItemList<string>();
		public ItemList<string> subRepeatElements = new ItemList<string>();

		/// <summary>
		/// Leaves Settings null and calls neither Initialize nor Begin.
		/// </summary>
		public ResultWriter()
		{
		}

		public ResultWriter(ConfigSource settings) : this(settings, true) {}

		/// <summary>
		/// Initialize runs inside the base constructor, so an override sees subclass field
		/// initializers but not assignments made in the subclass constructor body. Begin always
		/// follows Initialize.
		/// </summary>
		public ResultWriter(ConfigSource settings, bool begin)
		{
			this.Settings = settings;
			this.Initialize(settings);

			if (begin) {
				this.Begin();
			}
		}

		public abstract void WriteString(string text);

		public virtual void CreateWriter()
		{
			this.Writer = new FormatWriter(Settings);
		}

		public abstract void Initialize(ConfigSource settings);

		/// <summary>
		/// The first matching type test wins, so a type deriving from an earlier-tested type takes
		/// that earlier kind; unmatched types get JSON_NODE.
		/// </summary>
		public WriterKind GetKind()
		{
			WriterKind kind;

			if (this is NullResultWriter) {
				kind = WriterKind.L_FILE;
			} else if (this is PathResultWriter) {
				kind = WriterKind.LINE_DELIMITED_ARRAY;
			} else if (this is DelimitedResultWriter) {
				kind = WriterKind.LINE_DELIMITED;
			} else if (this is ArrayResultWriter) {
				kind = WriterKind.CSV_FILE;
			} else if (this is JsonResultWriter) {
				kind = WriterKind.JSON_FILE;
			} else if (this is XmlResultWriter) {
				kind = WriterKind.JSON_OBJECT;
			} else if (this is CsvResultWriter) {
				kind = WriterKind.JSON_LINE_DELIMITED;
			} else if (this is ExcelResultWriter) {
				kind = WriterKind.JSON_PATH;
			} else if (this is TabularResultWriter) {
				kind = WriterKind.JSON_TOKENIZED;
			} else if (this is FileResultWriter) {
				kind = WriterKind.XML_FILE;
			} else if (this is StreamResultWriter) {
				kind = WriterKind.XML_NODE;
			} else {
				kind = WriterKind.JSON_NODE;
			}

			return kind;
		}

		/// <summary>
		/// An OpSettings object, when present, replaces the indexed settings entirely; the two
		/// sources are never combined.
		/// </summary>
		public void LoadOpSettings(ConfigSource settings)
		{
			OperationSettings opSettings = (OperationSettings)settings.nB("OpSettings");

			if (opSettings != null) {
				this.aggregates.K(opSettings.N());
				this.elements.K(opSettings.V());
				this.repeatElements.d(opSettings.y());
				this.subRepeatElements.d(opSettings.M());
				this.delimited.K(opSettings.p());
			} else {
				this.LoadPaths(settings);
			}
		}

		/// <summary>
		/// This table is separate from GetKind, so a change to one does not reach the other.
		/// Unlisted kinds get DefaultResultWriter, and XML_FILE reads the filepath and append
		/// settings.
		/// </summary>
		public static ResultWriter Create(WriterKind kind, ConfigSource settings)
		{
			ResultWriter writer;

			if (kind == WriterKind.L_FILE) {
				writer = new NullResultWriter(settings);
			} else if (kind == WriterKind.CSV_FILE) {
				writer = new ArrayResultWriter(settings);
			} else if (kind == WriterKind.LINE_DELIMITED_ARRAY) {
				writer = new PathResultWriter(settings);
			} else if (kind == WriterKind.LINE_DELIMITED) {
				writer = new DelimitedResultWriter(settings);
			} else if (kind == WriterKind.XML_TOKENIZED) {
				writer = new KeyedResultWriter(settings);
			} else if (kind == WriterKind.JSON_FILE) {
				writer = new JsonResultWriter(settings);
			} else if (kind == WriterKind.JSON_OBJECT) {
				writer = new XmlResultWriter(settings);
			} else if (kind == WriterKind.XML_FILE) {
				writer = new FileResultWriter(settings, settings.nn("filepath"), StringUtil.yV(settings.nn("append"), true));
			} else if (kind == WriterKind.XML_NODE) {
				writer = new StreamResultWriter(settings, null);
			} else {
				writer = new DefaultResultWriter(settings);
			}

			return writer;
		}

		/// <summary>
		/// The counts come from aggregatename, elementname and delimitedname, and each name is
		/// paired with the path at the same index; the repeat lists take their entries as they are.
		/// </summary>
		public void LoadPaths(ConfigSource settings)
		{
			int index;

			for (index = 0; index < settings.nS("aggregatename"); ++index) {
				aggregates.J(settings.Rz("aggregatepath", index), settings.Rz("aggregatename", index));
			}

			for (index = 0; index < settings.nS("elementname"); ++index) {
				this.elements.J(settings.Rz("elementpath", index), settings.Rz("elementname", index));
			}

			for (index = 0; index < settings.nS("repeatelementxpath"); ++index) {
				repeatElements.Add(settings.Rz("repeatelementxpath", index));
			}

			for (index = 0; index < settings.nS("subrepeatelement"); ++index) {
				this.subRepeatElements.Add(settings.Rz("subrepeatelement", index));
			}

			for (index = 0; index < settings.nS("delimitedname"); ++index) {
				delimited.J(settings.Rz("delimitedpath", index), settings.Rz("delimitedname", index));
			}
		}

		public virtual string GetOutputName()
		{
			string name = null;
			return name;
		}

		public abstract void WriteValue(object value);

		public abstract void Begin();

		public abstract void WriteChars(char[] buffer, int offset, int count);

		public abstract void End();
	}
}
