using EvdeFen.Db.ADO.Util;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Db.ADO.Util.WebResponse;

namespace dgp220H {
	/// <summary>
	/// Handler class for metadata operations.
	/// </summary>
    abstract class lvP {
		// Fields
	    internal string H = "EvdeFen";

	    protected internal string p = null;

	    protected internal lmK a;

	    // Constructors

	    /// <summary>
	    /// Constructs a new metadata handler;
	    /// this constructor only exists for subclassing.
	    /// </summary>
	    protected lvP() {}

		// Methods

		/// <summary>
		/// Instantiates a relational or legacy metadata handler based on the mode argument.
		/// </summary>
	    /// <param name="mode"> the pivot mode </param>
	    /// <returns> the instantiated metadata handler </returns>
	    public static lvP T (string mode) {
		// Any mode other than Relational, including null, selects the legacy handler.
		if (yh.oC ("Relational", mode)) {
		    return new lvZ();
		}
		else {
		    return new lvK();
		}
	    }

	    /// <summary>
	    /// Sets the logical database name field; this name will be used/reported
	    /// as the TABLE_CAT, a.k.a. catalog name.
	    /// </summary>
	    /// <param name="name"> the name </param>
		public void h (string name) {
		    H = name;
		}

	    /// <summary>
	    /// Sets the database driver
	    /// </summary>
	    public void G(lmK driver) {
		this.a = driver;
	    }

	    /// <summary>
	    /// Sets the table name argument.
	    /// </summary>
	    public void n(string table) {
		p = table;
	    }

		/// <summary>
		/// Returns the metadata rows of this handler.
		/// </summary>
		/// <returns> results </returns>
	    public abstract XcD[] cc ();
    }
}
