namespace bj220M
{
  /// <summary>
  /// Iterator for iterators without paged read semantics, e.g. restricted select iperators.
  /// </summary>
  sealed class Qtz : Qtl
  {
    /// <summary>
    /// The event listener that acts on the events fired when each row of data is loaded.
    /// </summary>
    private QFF listener = null;
    
    /// <summary>
    /// The page.
    /// </summary>
    private Jlw page = null;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="Qtz"/> class.
    /// </summary>
    /// <param name="connection">
    /// The handle to the RDB connection.
    /// </param>
    /// <param name="tables">
    /// The known RDB table names.
    /// </param>
    /// <param name="args">
    /// The rselect arguments.
    /// </param>
    /// <param name="fetchWindow">
    /// <see cref="JyJ"/> instance holding the fetch window and source to the desired row data.
    /// </param>
    /// <param name="eventListener">
    /// The event listener that acts on the events fired when each row of data is loaded.
    /// </param>
    public Qtz(ae connection, Jns tables, object args, JyJ fetchWindow, QFF eventListener) : base(connection,tables,args,fetchWindow)
    {
      listener = eventListener;
    }
    
    /// <summary>
    /// Query the data source and prepare for iterating over the results.
    /// </summary>
    public override void To()
    {
      // Unlike QtK, the arguments are always cast to string, so a non-string argument throws here
      // instead of being skipped.
      aM query = this.y.R((string)A);
      JyJ fetchWindow;

      if(null != query)
      {
        fetchWindow = d;
        if(null == fetchWindow)
        {
          fetchWindow = new JyJ();
        }
        // No iterator key is reserved or placed in the fetch window, so this iterator is not
        // limited by the per-connection semaphore.
        page = this.y.h(i, query, fetchWindow, listener);
      }

      if(null != page)
      {
        // No page size is set here, unlike the paged iterator, so the page keeps whatever size it
        // was given by default.
        page.S(1);
        page.w(-1);
        if(listener is QFs)
        {
          page.Y((QFs)(object)listener);
        }
      }
    }
    
    /// <summary>
    /// Get the paged objects.
    /// </summary>
    /// <returns>
    /// The list of paged objects.
    /// </returns>
    public override QOa<JlX> TH()
    {
      QOa<JlX> rows = new QOa<JlX>();
      if(null == page)
      {
        return rows;
      }
      while(false == page.N() && page.k(-1))
      {
        rows.Add(page.V());
      }
      return rows;
    }
    
  }
}
