/*
 * Writes a dataset as an Atom feed, building the text in output and pushing it to a response
 * stream after each call. jd picks up the attributes and the Chf info that StartFeed later writes.
 * Ri handles each record and starts the feed lazily on the first one. jl closes the feed element,
 * and RW puts error elements into the feed. StartFeed and AddNamespaces put the xmlns attributes
 * in the opening tag, and they check namespaces so that each prefix is declared only once.
 */
using System;
using System.Web;
namespace dlo150p {
  // A formatter for Datasets which will return an xml in Atom feed format 

  sealed class CoB : CoJ, Coa {
    // Start a xml feed

    private
    void StartFeed(ChJ context, Cat record)
    // throws CodedException
    {
      feedStarted = true;
      
      output.Mj("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
      output.Mj("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
      output.Mj(""); 
      output.Mj("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
      namespaces.r("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
      output.Mj("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
      // The x and dc prefixes are written literally above and also recorded in namespaces, so
      // attribute or record names that use them add no second xmlns declaration.
      namespaces.r("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
      namespaces.r("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");

      // Add any namespace attributes and any other global attributes 
      if (context != null && attributes == null)
	attributes = context.Q();

      if (attributes != null)
	{
	  attributes.OG("rss:generator" , Cff.Y("MelmeTro - http://www.melmetro.com"));
	  CyB iter = attributes.jO() ;
	  ListEnumerator keys = Cff.cL(iter);
	  // An attribute key is written only when namespaces.D has nothing for it. The text from
	  // attribute.W after attribute.I(arg, value) is both recorded and added to the opening tag.
	  while (keys.jW() != false)
	    {
	      String arg = (String)keys.ji() ; String value = (String)iter.D(arg);
	      attribute.I(arg, value) ;
	      if (namespaces.D(arg) == null)
		{
		  namespaces.r(arg, attribute.W);
		  output.Mj(" " + attribute.W);
		}
	    }
	  AddNamespaces(attributes);
	} // End: If (...

      // ok to write global attributes
      if (record != null)
	AddNamespaces(record);

      // print closing `>' bracket of feed 
      output.Mj(">");
      
      if (info != null)
	output.Mj(info.I());

      // When attributes exist, the feed-level header comes from a CyC built over them. Without
      // them, only a fixed generator element is written.
      if (attributes != null)
	{
	  CyC writer = new CyC(namespaces, true, attributes);
	  writer.i = true;
	  writer.bzc = false;
	  output.Mj(writer.w());  
	}
      else
	output.Mj("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" + Cff.Y("MelmeTro - http://www.melmetro.com") + "</generator>");
    }

    private
    void AddNamespaces(Cat record)
    // throws CodedException
    {
      // Every prefixed name, such as geo:lat, declares geo once. The declaration comes from
      // record.jH when it returns one, and from the anonymous namespace otherwise. The prefix rss
      // is skipped, and unprefixed names make sure x is declared. Example: the names dc:title and
      // price add nothing, because StartFeed already recorded both dc and x.
      ObjectList names = record.OO(null, false);
      for (Int32 pos = 0; pos < names.t() ; pos++)
	{
	  String name = (String)names.u(pos); Int32 colon = 0;
	  if ((colon = name.IndexOf(':')) != -1)
	    {
	      String prefix = Cuo.t(name, 0, colon);
	      if (prefix.Equals("rss") == false && namespaces.D(prefix) == null)
		{
		  String declaration = record.jH(prefix);
		  if (declaration != null)
		    {
		      attribute.I(prefix, declaration);
		      namespaces.r(prefix, attribute.W);
		      output.Mj(" " + attribute.W);
		    }
		  else
		    {
		      namespaces.r(prefix, "xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
		      output.Mj(" " + "xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
		    }
		}
	    }
	  else
	    {
	      if (namespaces.D("x") == null)
		{
		  namespaces.r("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
		  output.Mj(" " + "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
		}
	    }
	}     
    }

    public
    void Ri(ChJ context, Cat record)
    // throws CodedException
    {
      // Create feed when column data is received and we are still
      // waiting for header data.
      if (!feedStarted)
	{
	  StartFeed(context, record);
	  feedStarted = true;
	}
      // Each record is rendered over the shared namespaces, so it can use the prefixes declared in
      // the feed tag, and it is flushed straight away.
      CyC writer = new CyC(namespaces, false, record);
      writer.i = true ;
      output.Mj(writer.w());
      
      Flush(context);
    }

    public
    void jl(ChJ context)
    // throws CodedException;
    {
      // create feed when result set header is not received before first row
      if (!feedStarted)
	{
	  StartFeed(context, null);
	  feedStarted = true;
	}
      
      output.Mj("</feed>\n");
      
      Flush(context);
    }

    private
    void Flush(ChJ context)
    // throws CodedException
    {
      {
	// The text is encoded with CxS.t and written to buh, or to context.R when buh is null, and
	// that stream is then flushed. output is reset even when neither stream exists. Any failure is
	// rethrown as a CodedException that carries CxP.p of the cause.
	try
	  {
	    byte[] bytes = null;
	    Col stream = buh;
	    bytes = CxS.t(output.ToString());
	    if (stream == null && context.R != null)
	      stream = context.R;
	    if (stream != null)
	      {
		stream.jE(bytes);
		stream.bN();
	      }
	    output = new Cue();
	  } // end: try
	catch (System.Exception error)
	  {
	    throw new CodedException("rsb:atom_repsonse" , "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + CxP.p(error)) ;
	  }
      } // End: Try ...
    } // End: Method ...

    
    public
    void RW(ChJ context, CodedException error)
    // throws CodedException;
    {
      // Concatenating with an empty string turns a null error.m() into an empty message.
      String message = "" + error.m();
      if (feedStarted == false)
	{
	  if (context != null && attributes == null)
	    attributes = context.Q();
	  if (attributes != null)
	    {
	      attributes.Ob("rss:title" , "Error code: " + error.m());
	      attributes.Ob("rss:description" , "Error : " + error.m());
	    }
	  StartFeed(context, null);
	  feedStarted = true;
	}
      output.Mj("<rsb:ecode>" + Cff.Y(error.B()) + "</rsb:ecode>") ;
      output.Mj("<rsb:emessage>" + Cff.Y(message) + "</rsb:emessage>") ;

      Flush(context);
    }

    public
    void jd(ChJ context)
    // throws CodedException
    {
      // When context.bxw.I.K() is positive, info comes from the Caf returned by B(). Otherwise it
      // is looked up in context.bxw.k by the _opname attribute. It stays null when neither gives
      // one.
      if (attributes == null)
	attributes = context.Q();
      if (context.bxw.I.K() > 0)
	{
	  Caf op = (Caf)context.bxw.I.B();
	  if (op != null)
	    info = op.D();
	}
      else
	{
	  // get the information of the attached operation
	  String opName = attributes.OR("_opname", false);
	  if (opName != null)
	    info = (Chf)context.bxw.k.D(opName);
	}
    } // End: Method ...


    Cue output = new Cue() ;
    Boolean feedStarted = false;
    Cat attributes = null;
    public Col buh = null;
    public Boolean V = true;
    
    Cfo attribute = new Cfo();
    CyB namespaces = new CyB() ;
    Chf info = null ;

    public CoB()
    {
    }
  }

} // namespace dlo150p
