using EvdeFen.Db.ADO.Util;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Db.ADO.Util.WebResponse;

namespace dgp220H {
    /// <summary>
    /// Used to run full <code>text</code> queries.
    /// <p>
    /// The arguments are, in order, the search string, the language,
    /// case sensitivity and diacritic sensitivity; only those given are
    /// written.
    /// <pre>
    ///    <code>
    ///    SELECT * FROM Podcasts WHERE text(('coffee my java', 'en', true, true)) LIMIT 1
    ///    SELECT * FROM Podcasts WHERE text(("coffee my java", 'en', true, true)) LIMIT 1
    ///    </code>
    /// </pre>
    /// </p>
    /// </summary>
    sealed class lvO : lvu {
	/**
	 * Constructs a free text qualifier.
	 *
	 * @param arguments the argument nodes
	 */
	public lvO(Xqe<XqT> arguments) : base(arguments) {
	}
	/**
	 * Builds the object payload for this qualifier.
	 */
	internal override void Wg (lrb writer) {
	    writer.h("$text", 3);

	    // Search string.
	    if (F.X() > 0) {
		writer.h("$search", 2);
		writer.h(F.K(0).kE().v(""));
		writer.G();
	    }

	    // Language.
	    if (F.X() > 1) {
		writer.h("$language", 2);
		writer.h(F.K(1).kE().v(""));
		writer.G();
	    }

	    // Case sensitivity.
	    if (F.X() > 2) {
		writer.h("$caseSensitive", 8);
		writer.h(F.K(2).kE().v(""));
		writer.G();
	    }

	    // Diacritic sensitivity.
	    if (F.X() > 3) {
		writer.h("$diacriticSensitive", 8);
		writer.h(F.K(3).kE().v(""));
		writer.G();
	    }
	    writer.G();
	}
    }

    sealed class lvF {
	/**
	 * Instantiates an expression qual.
	 */
	internal static lvu K(string name, Xqe<XqT> arguments) {
	    // Only TEXT is recognised, matched through yh.oC; any other name returns null, which
	    // callers must handle.
	    if (yh.oC("TEXT", name)) {
		return new lvO(arguments);

	    }
	    return null;
	}
    }
}
