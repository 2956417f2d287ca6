/*
 * Provides string formatters that wrap text and XML-decode or XML-encode values. It also discovers
 * assemblies from a directory and the application's private bin paths and indexes their exported
 * concrete types by kind. A message table maps error texts to Japanese, and a stream provider
 * reads from or posts to HTTP resources. In discovery, hKv loads assembly files and passes each
 * one to hKh.q. That builds one hKN per assembly, cached by lowercased full name, and adds each
 * matching type to one of five TypeIndex maps for kind codes 1 to 5. Lookups try those maps first,
 * then fall back to Type.GetType, which indexes the found type's whole assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace qualaria {
/// <summary>
/// Wraps a string into lines of at most a given width, joining the lines with a break string and
/// splitting at matches of a regular expression.
/// </summary>
internal class hyI : NzI, NON
{

#region string.wordwrap
/* 
 <op name="*">
 <a name="width" required="false"><op name="number"><a name="val" default="75" /></op></a>
 <a name="break" required="false"><op name="string"><a name="val" default="\n" /></op></a>
 <a name="cut" required="false"><op name="boolean"><a name="val" default="false" /></op></a>
 <a name="wrapexp" required="false"><op name="string"><a name="val" default=" " /></op></a>
 <output><op name="string"/></output>
 </op>
*/
#endregion
public string Kz() { 
    var s = "<rsb:info title='[rss:attr | wordwrap([integer_width][, break][, cut][, wrapexp])]' desc='Wraps a string to a given number of characters.'>"
+"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<input name='width' desc='The optional number of characters at which the string will be wrapped.' default='75'/>"
+"<input name='break' desc='The optional break parameter to be used to break the line.' default='\\n' />"
+"<input name='cut' desc='The optional boolean value that specifies whether to wrap the string at or before the specified width. Default is false.' default='false' values='true,false' />"
+"<input name='wrapexp' desc='The optional regex expression to be used as a breakable characters.  Default is space.' default=' '/>"
+"<output desc='Wraps a string to a given number of characters using a string break character.'/>"
+"</rsb:info>";
    return s;
}

/// <summary>
/// Positional arguments are width, break, cut and wrapexp; any missing trailing ones keep the
/// defaults set below. The result is built by repeatedly taking a line off the front of value and
/// appending it to result, with lineBreak between lines.
/// </summary>
public override string ua(string value, params string[] args) { 
    int width = 75;
    string lineBreak = KQ.j;
    bool cut = false;
    string wrapExp = " ";
    if( args != null ) { 
    if( args.Length > 0 ) { 
        // The current default is passed to KQ.U together with the text, so 75 stays in place
        // unless args[0] yields another number.
        width = KQ.U(args[0], width);
    }
    if( args.Length > 1 ) { 
        lineBreak = args[1];
    }
    if( args.Length > 2 ) { 
        cut = KQ.Z(args[2], cut);
    }
    if( args.Length > 3 ) { 
        wrapExp = args[3];
    }
    }
    // Widths of zero or below become 1, which keeps every Substring(0, width) call below
    // non-empty.
    if( width < 1 ) { 
        width = 1;
    }
    // A string that already fits, including an empty one, is returned unchanged without building a
    // regex.
    if( width >= value.Length ) {
        return value;
    }
    // When KQ.kY reports true for the break string, there is nothing to join lines with, so the
    // input is returned as is.
    if( KQ.kY(lineBreak) == true ) {
        return value;
    }
    string result = "";
    // With no wrap expression the text is cut every width characters. For example, "abcdefg" with
    // width 3 yields "abc", then "def", and the final "g" is appended after the loop.
    if( KQ.kY(wrapExp) == true ) {
        while( value.Length > width ) {
            if( result.Length > 0 ) {
                result += lineBreak;
            }
            result += value.Substring(0, width);
            value = value.Substring(width);
        }
    } else {
        // The pattern is compiled again on every call. Each loop pass emits at most one line and
        // shortens value, and the loop ends once the rest fits within width.
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(wrapExp, System.Text.RegularExpressions.RegexOptions.Compiled);
        for( ;; ) {
            int index = -1;
            // Only the first width characters are searched, and the last match found there wins.
            // This gives the latest break point that keeps the line within width.
            System.Text.RegularExpressions.Match match = regex.Match(value.Substring(0, width));
            while( match.Success) {
                index = match.Index;
                match = match.NextMatch();
            }
            // A match at position 0 drops exactly one leading character and emits nothing, so a
            // leading separator is skipped without producing an empty line.
            if( index == 0 ) {
                value = value.Substring(1);
            } else {
                // The line ends just before the match, and the one character at the match position
                // is dropped. For example, "the quick brown" with width 10 and " " finds matches
                // at 3 and 9 in "the quick ", emits "the quick" and keeps "brown".
                if( index > 0 ) {
                    if( result.Length > 0 ) {
                        result += lineBreak;
                    }
                    result += value.Substring(0, index);
                    value = value.Substring(index+1);
                } else {
                    // When no break point fits and cut is true, the line is split hard at width,
                    // just as in the branch without an expression.
                    if( cut ) {
                        if( result.Length > 0 ) {
                            result += lineBreak;
                        }
                        result += value.Substring(0, width);
                        value = value.Substring(width);
                    } else {
                        // Without cut, a word longer than width is kept whole by breaking at the
                        // first match anywhere in the rest. For example, "abcdefghij klm" with
                        // width 4 emits "abcdefghij" and keeps "klm".
                        System.Text.RegularExpressions.Match nextMatch = regex.Match(value);
                        index = nextMatch.Success ? nextMatch.Index : -1;
                        if( index > 0 ) {										
                            if( result.Length > 0 ) {
                                result += lineBreak;
                            }
                            result += value.Substring(0, index);
                            value = value.Substring(index+1);
                        } else {
                            // No usable match is left, so the loop stops and the untouched
                            // remainder is appended as the last line below.
                            break;
                        }
                    }
                }
            }
            if( value.Length <= width ) {
                break;
            }
        }
    }
    // Whatever remains after the loop becomes the final line, preceded by a break only if earlier
    // lines exist.
    if( value.Length > 0 ) {
        if( result.Length > 0 ) {
            result += lineBreak;
        }			
        result += value;
    }
    return result;
}
}
/// <summary>
/// Formatter that turns an XML-encoded value back into plain text.
/// </summary>
internal class hyF : NzI, NON
{

#region string.xmldecode
/* 
 <op name="*">
 <output><op name="string"></op></output>
 </op>
*/
#endregion

public string Kz() { 
    var s = "<rsb:info title = '[rss:attr | xmldecode()]' desc='Converts the attribute value to a XML decoded string.'>"
+ "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+"<output desc='The result of XML decoding.'/>"
 + "</rsb:info>";
    return s;
}

/// <summary>
/// Values for which KQ.kY reports true give an empty string; everything else is passed to KQ.ck.
/// </summary>
public override string ua(string value, params string[] args) { 
    if( KQ.kY(value) == true ) {
        return "";
    } else {
        return KQ.ck(value);
    }
}
}
/// <summary>
/// Formatter that XML-encodes a value, with an optional flag about the whitespace around it.
/// </summary>
internal class hyJ : NzI, NON
{

#region string.xmlencode
/* 
 <op name="*">
 <a name="encodesurroundingwhitespace" required="false"><op name="boolean"><a name="val" default="true" /></op></a>
 <output><op name="string"></op></output>
 </op>
*/
#endregion

public string Kz() { 
    var s = "<rsb:info title='[rss:attr | xmlencode([encodesurroundingwhitespace])]' desc='Converts the attribute value to a XML encoded string.'>"
+ "<input name='encodesurroundingwhitespace' desc='The optional boolean value that specifies whether to escape surrounding whitespace. Default is true.' values='true, false' def='true' />"
+ "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
+ "<output desc='The result of XML encoding.'/>"
+ "</rsb:info>";
    return s;
}

public override string ua(string value, params string[] args) { 
    if( KQ.kY(value) == true ) {
        return "";
    } else {
        // The flag passed to KQ.rH is true when no argument is given; otherwise it is what KQ.Z
        // makes of the first argument, with true as its fallback.
        return KQ.rH(value, ( ( args.Length <= 0 ) || KQ.Z(args[0], true)));
    }
}
}
/// <summary>
/// Summary description for AssemblyTypeFinder.
/// </summary>
internal sealed class hKv: NIK
{
  /// <summary>
  /// Loading starts in the constructor, so discovery from the bin paths and the given directory
  /// finishes before the object is returned.
  /// </summary>
  public hKv(string location, NIh logger)
  {
    this.logger = logger;
    this.localTypeFinder = new hKh(logger);
    J(location);
  }

  /// <summary>
  /// Resolves an assembly from a file path or an assembly name and returns its type map. The map
  /// from an earlier load is reused when the registry already has one. Returns null, after logging,
  /// when nothing can be loaded.
  /// </summary>
  public NIK fc(string assembly) 
  {
    if (string.IsNullOrEmpty(assembly))
        return null;

    System.Reflection.Assembly tmpAssembly = null;
    System.Reflection.AssemblyName nameAssembly = null;
    Exception ex = null;
    try 
    {
        // Only an existing file path is loaded by file; anything else goes through the name-based
        // attempts below.
        if (System.IO.File.Exists(assembly))
        {
            tmpAssembly = System.Reflection.Assembly.LoadFile(new System.IO.FileInfo(assembly).FullName);
            nameAssembly = tmpAssembly.GetName();
        }
    } 
    catch(Exception x) 
    {
        ex = x;
    }

    if (nameAssembly == null) {
        // Couldn't find or load the file so we create a new AssemblyName and cross our fingers
        try {
            nameAssembly = new System.Reflection.AssemblyName(assembly);
        } catch {
            try {
                // LoadWithPartialName returns null when nothing matches, so GetName then throws
                // and the failure ends in the catch below.
                tmpAssembly = System.Reflection.Assembly.LoadWithPartialName(assembly);
                nameAssembly = tmpAssembly.GetName();
            } catch (Exception x1) {
                // Only the first failure is recorded, so the log shows the earliest reason the
                // assembly could not be found.
                if (ex == null)
                {
                    ex = x1;
                }
            }
        }
    }  

    try 
    {
        // We've got an assembly name so we should check whether 
        // we've already got that assembly loaded, and if not, load it ourselves
        if (nameAssembly != null) 
        {
            // A map already registered under the same full name is returned without loading or
            // scanning the assembly again.
            NIK results = localTypeFinder.I(nameAssembly);
            if (results == null) 
            {
                if (tmpAssembly == null) 
                {
                    tmpAssembly = System.Reflection.Assembly.Load(nameAssembly);
                }
                // Loading and scanning register the new map in hKh, so the next request with this
                // name takes the cached path above.
                results = LoadFromAssembly(tmpAssembly);
            }
            return results;
        }
    }
    catch (Exception x) 
    {
        if (ex == null)
        {
            ex = x;
        }
    }

    // This point is reached only when no assembly name could be formed or loading by that name
    // threw.
    if (logger != null) 
    {
        logger.l("Assembly " + assembly + " could not be located.", ex);
    }
    return null;
  }

  /// <summary>
  /// Looks up a type by name for a kind code from 1 to 5, first in the discovered indexes and then
  /// through the runtime.
  /// </summary>
  public NIL BB(string name, int type) 
  {
    // Each kind must be enabled through NSM.T before any lookup. Code 1 needs T(2), codes 2 to 4
    // need T(3) and code 5 needs T(4). Other codes skip this check.
    if ((type == 1 && !NSM.T(2))
      || ((type == 2 || type == 3 || type == 4) && !NSM.T(3))
      || (type == 5 && !NSM.T(4))
      )
    {
      return null;
    }

    NIL result = localTypeFinder.X(name, type);
    if (result == null) 
    {
      try 
      {
        // The runtime lookup ignores case and returns null instead of throwing when the name is
        // unknown.
        System.Type t = System.Type.GetType(name, false, true);
        if (t != null) 
        {
          result = new NIL();
          result.i = t;
          // The whole assembly of the found type is scanned, so its other types become reachable
          // through the indexes on later calls.
          LoadFromAssembly(result.i.Assembly);
        }
      }
      catch (System.TypeLoadException) 
      {
      }
    }

    return result;
  }

  /// <summary>
  /// Runs the loaders in a fixed order, and each loaded assembly goes through LoadFromAssembly into
  /// the shared hKh registry.
  /// </summary>
  public void C() 
  {
    LoadAssemblies(new AssemblyLoader(LoadFromAssembly));
    LoadFromRootDirectory(new AssemblyLoader(LoadFromAssembly));
    // Look in folders under the bin directory and load all the assemblies found
    LoadFromBinDirectory(new AssemblyLoader(LoadFromAssembly));
  }

  /// <summary>
  /// Null or empty locations are ignored. Otherwise the bin paths are scanned first, then the .dll
  /// and .exe files directly in location.
  /// </summary>
  public void J(string location) 
  {
    if ( location == null || location.Length == 0) 
    {
        return;
    }

    C();
    DiscoverAssemblies(System.IO.Directory.GetFiles(location, "*.dll"), new AssemblyLoader(LoadFromAssembly));
    DiscoverAssemblies(System.IO.Directory.GetFiles(location, "*.exe"), new AssemblyLoader(LoadFromAssembly));
  }
  
  #region Loaders
  private void LoadAssemblies(AssemblyLoader loader)
  {
  }

  /// <summary>
  /// Loads each listed file and passes it to the loader. A failure is logged and the loop moves on,
  /// so one bad file does not stop the rest.
  /// </summary>
  private void DiscoverAssemblies(IList<String> iterator, AssemblyLoader loader)
  {
    foreach (String item in iterator) 
    {
        try 
        {
            // First, try loading the assembly into the AppDomain..
            System.Reflection.Assembly assembly = 
                System.Reflection.Assembly.LoadFrom(item);
                loader(assembly);
        }
        catch (Exception ex) 
        {
            if (logger != null && item != null) 
            {
                logger.l("Assembly " + item + " could not be loaded.", ex);
            }
        }
    }
  }


  /// <summary>
  /// Scans each directory in the AppDomain's private search path. Nothing happens when that path is
  /// not set.
  /// </summary>
  private void LoadFromBinDirectory(AssemblyLoader loader)
  {    
    string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
    string binPath = AppDomain.CurrentDomain.RelativeSearchPath;
    if (binPath != null) 
    {
        // The search path is a semicolon-separated list; for example, "bin;plugins" gives two
        // directories under the base directory.
        string[] paths = binPath.Split(';');

        foreach (string p in paths) 
        {
            string path = p;
            if (!System.IO.Path.IsPathRooted(path)) 
            {
                // Relative entries are resolved against the AppDomain base directory, while rooted
                // entries are used as given.
                path = System.IO.Path.Combine(baseDirectory, path);
            }

            // An error in one directory, such as a missing folder, is logged and does not stop the
            // scan of the remaining entries.
            try 
            {
                DiscoverAssemblies(System.IO.Directory.GetFiles(path, "*.dll"), loader);
                DiscoverAssemblies(System.IO.Directory.GetFiles(path, "*.exe"), loader);
            } 
            
            catch (Exception ex) 
            {
                if (logger != null) 
                {
                    logger.l("Error in loading types from the bin folder.", ex);
                }
            }
        }
    }
  }

  private void LoadFromRootDirectory(AssemblyLoader loader)
  {
  }

#endregion
  
  /// <summary>
  /// Callback signature shared by the loaders; it receives one loaded assembly and returns the type
  /// map built from it.
  /// </summary>
  private delegate NIK AssemblyLoader(Assembly assembly);

  /// <summary>
  /// Builds or fetches the assembly's type map through hKh.q. Failures are logged with the assembly
  /// name and thrown again, and DiscoverAssemblies catches them per file.
  /// </summary>
  private NIK LoadFromAssembly(Assembly assembly) 
  {
    try 
    {
        return localTypeFinder.q(assembly);
    } 
    catch (Exception x) 
    {
        if (logger != null && assembly != null ) 
        {
            logger.l("Types from the assembly " + assembly.FullName + " could not be discovered.", x);
        }
        throw x;
    }
  }

  /// <summary>
  /// Shared registry of assembly type maps and kind indexes; it is created once per instance and
  /// used by every loader and lookup.
  /// </summary>
  hKh localTypeFinder;
  NIh logger;
}
/// <summary>
/// Holds the discovered types of one assembly, answers name lookups against that assembly, and
/// reports the assembly's descriptive attributes.
/// </summary>
internal sealed class hKN : NIp, NIK
{
    public hKN(Assembly assembly)
    {
        this.assembly = assembly;
    }

    /// <summary>
    /// The assembly passed to the constructor must be non-null, or the lookup fails with an
    /// internal error.
    /// </summary>
    public NMx xd()
    {
        if (assembly != null)
        {
            NMx assemblyInfo = LoadAssemblyInformation(assembly);
            return assemblyInfo;
        }
        else
        {
            throw new re("rsb:internal_error", "The MelmeTro type finder failed to locate the connector.");
        }
    }

    /// <summary>
    /// Records one discovered type under its kind code. It stores a key built by NSc.V from the
    /// full name and code, plus the full name, assembly-qualified name, code and Type. Repeated
    /// calls append duplicates.
    /// </summary>
    public void w(Type type, int location)
    {
        hKb temp = new hKb();
        temp.x = NSc.V(type.FullName, location);
        temp.e = type.FullName;

        temp.t = type.AssemblyQualifiedName;
        temp.F = location;
        temp.i = type;

        this.types.Add(temp);
    }

    /// <summary>
    /// A single assembly map does not resolve other assemblies, so this lookup returns null for
    /// every input.
    /// </summary>
    public NIK fc(string assembly)
    {
        NIK result = null;
        return result;
    }

    /// <summary>
    /// Finds a type by exact name in this assembly, but only if it implements the interface for
    /// kind codes 1 to 4. Code 5 and any other code always give null.
    /// </summary>
    public NIL BB(string name, int type)
    {

        // The cache key is the code's digits followed by the name, so code 2 with "A.B" gives
        // "2A.B".
        string key = type.ToString() + name;
        if (loadTypes.ContainsKey(key))
        {
            // Null results are stored too, so a name that was not found is answered from the cache
            // without reflecting again.
            return (NIL)loadTypes[key];
        }

        NIL result = null;
        if (this.assembly != null)
        {
            // Assembly.GetType is case-sensitive and returns null for unknown names, which then
            // falls through to a cached null.
            Type resultType = this.assembly.GetType(name);
            if (resultType != null
                && ((type == 1 && resultType.GetInterface(typeof(UI).FullName) != null)
                    || (type == 2 && resultType.GetInterface(typeof(NON).FullName) != null)
                    || (type == 3 && resultType.GetInterface(typeof(Nep).FullName) != null)
                    || (type == 4 && resultType.GetInterface(typeof(Ner).FullName) != null)
                    )
                )
            {
                result = new NIL();
                result.i = resultType;
            }
        }

        loadTypes[key] = result;

        return result;
    }

    /// <summary>
    /// Load the information about an assembly
    /// </summary>
    /// <param name="assembly">Assembly to return information on</param>
    /// <returns>NMx with information on the passed assembly</returns>
    private NMx LoadAssemblyInformation(Assembly assembly)
    {
        // Attributes are matched by comparing ToString() with type names; an attribute that does
        // not override ToString returns its full type name.
        object[] attributes = assembly.GetCustomAttributes(true);
        NMx assemblyInfo = new NMx();
        assemblyInfo.p = assembly.GetName().Version.ToString();

        foreach (object attribute in attributes)
        {
            if (attribute.ToString().Equals("System.Reflection.AssemblyCompanyAttribute"))
            {
                assemblyInfo.l = ((System.Reflection.AssemblyCompanyAttribute)attribute).Company;
            }
            else if (attribute.ToString().Equals("System.Reflection.AssemblyConfigurationAttribute"))
            {
                assemblyInfo.I = ((System.Reflection.AssemblyConfigurationAttribute)attribute).Configuration;
            }
            else if (attribute.ToString().Equals("System.Reflection.AssemblyTitleAttribute"))
            {
                assemblyInfo.R = ((System.Reflection.AssemblyTitleAttribute)attribute).Title;
            }
            else if (attribute.ToString().Equals("System.Reflection.AssemblyDescriptionAttribute"))
            {
                assemblyInfo.x = ((System.Reflection.AssemblyDescriptionAttribute)attribute).Description;
            }
            else if (attribute.ToString().Equals("System.Reflection.AssemblyProductAttribute"))
            {
                assemblyInfo.G = ((System.Reflection.AssemblyProductAttribute)attribute).Product;
            }
            else if (attribute.ToString().Equals("System.Reflection.AssemblyCopyrightAttribute"))
            {
                assemblyInfo.n = ((System.Reflection.AssemblyCopyrightAttribute)attribute).Copyright;
            }
            else if (attribute.ToString().Equals("MelmeTro.ConnectorAttribute"))
            {
                // The connector attribute's properties are read by reflection. A property that is
                // missing keeps an empty string, and a null value leaves the matching field unset.
                System.Reflection.PropertyInfo pi;
                pi = attribute.GetType().GetProperty("Keywords");
                string keywords = "";
                if (pi != null)
                {
                    keywords = (string)pi.GetValue(attribute, null);
                }
                if (keywords != null)
                {
                    assemblyInfo.H = keywords;
                }

                pi = attribute.GetType().GetProperty("URL");
                string url = "";
                if (pi != null)
                {
                    url = (string)pi.GetValue(attribute, null);
                }
                if (url != null)
                {
                    assemblyInfo.A = url;
                }

                pi = attribute.GetType().GetProperty("Platforms");
                string platforms = "";
                if (pi != null)
                {
                    platforms = (string)pi.GetValue(attribute, null);
                }
                if (platforms != null)
                {
                    assemblyInfo.V = platforms;
                }

            }
        }

        try
        {
            // File name is lowercased, so "My.dll" is stored as "my.dll". If reading Location
            // throws, both fields fall back to the simple assembly name.
            assemblyInfo.C = assembly.Location;
            assemblyInfo.e = System.IO.Path.GetFileName(assembly.Location).ToLower();
        }
        catch (Exception)
        {
            assemblyInfo.C = assembly.GetName().Name;
            assemblyInfo.e = assembly.GetName().Name;
        }

        return assemblyInfo;
    }

    /// <summary>
    /// Returns the live list of recorded types, in the order w added them.
    /// </summary>
    public IList<hKb> l() { return types; }
    private IList<hKb> types = new List<hKb>();
    private Assembly assembly;
    /// <summary>
    /// Lookup cache for BB, keyed by kind code plus type name; it can hold null values.
    /// </summary>
    Hashtable loadTypes = new Hashtable();

}
/// <summary>
/// Summary description for TypeFinder.
/// </summary>
internal sealed class hKh
{
    /// <summary>
    /// Maps lowercased assembly full names to their hKN maps. Access to it goes through mutex.
    /// </summary>
    Hashtable assemblies = new Hashtable();
    object mutex = new object();
    
    /// <summary>
    /// One index per kind code, 1 to 5. Each index has its own lock, separate from mutex.
    /// </summary>
    private hKh.TypeIndex tconnector = new hKh.TypeIndex(1);
    private hKh.TypeIndex tbinding = new hKh.TypeIndex(2);
    private hKh.TypeIndex tpublisher = new hKh.TypeIndex(3);
    private hKh.TypeIndex tsub = new hKh.TypeIndex(4);
    private hKh.TypeIndex tservice = new hKh.TypeIndex(5);

    NIh logger = null;

    public hKh(NIh logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Gets the name/type hashtable information about the specified assembly.
    /// </summary>
    /// <param name="assembly"></param>
    /// <returns></returns>
    public hKN q(Assembly assembly)
    {
        hKN typeMap;
        // The check and the registration happen under one lock, so each assembly name gets one
        // map. A second caller receives that map right away, even while the scan below is still
        // filling it.
        lock (mutex)
        {
            typeMap = (hKN)assemblies[assembly.FullName.ToLowerInvariant()];
            if (typeMap != null)
            {
                return typeMap;
            }

            //let's find it!
            typeMap = new hKN(assembly);
            assemblies[assembly.FullName.ToLowerInvariant()] = typeMap;
        }

        Type connector = typeof(UI);
        Type binding = typeof(NON);
        Type publisher = typeof(Nep);
        Type sub = typeof(Ner);
        Type service = typeof(NUQ);

        Type[] types = new Type[0];
        try
        {
            // Only public types are scanned. If some types fail to load, the ones that did load
            // are taken from the exception instead.
            types = assembly.GetExportedTypes();
        }
        catch (System.Reflection.ReflectionTypeLoadException x)
        {
            types = x.Types;
        }

        foreach (Type t in types)
        {
            // The Types array from a ReflectionTypeLoadException has null entries for types that
            // failed to load.
            if (t == null)
            {
                continue;
            }

            Type type = t;
            
            // Only concrete classes and structs are indexed.
            if (type.IsAbstract || type.IsInterface)
            {
                continue;
            }

            // These checks are independent, so a type implementing several of the interfaces goes
            // into each matching index and is recorded once per code.
            if (connector.IsAssignableFrom(t))
            {
                AddAssemblyType(t, tconnector);
                typeMap.w(t, 1);
            }
            if (binding.IsAssignableFrom(t))
            {
                AddAssemblyType(t, tbinding);
                typeMap.w(t, 2);
            }
            if (publisher.IsAssignableFrom(t))
            {
                AddAssemblyType(t, tpublisher);
                typeMap.w(t, 3);
            }
            if (sub.IsAssignableFrom(t))
            {
                AddAssemblyType(t, tsub);
                typeMap.w(t, 4);
            }
            if (service.IsAssignableFrom(t))
            {
                AddAssemblyType(t, tservice);
                typeMap.w(t, 5);
            }
        }

        return typeMap;

    }

    /// <summary>
    /// Returns the map registered for an assembly name, compared by lowercased full name, or null
    /// if none is registered. It never loads or scans anything.
    /// </summary>
    public hKN I(AssemblyName assemblyName)
    {
        if (assemblyName == null)
            return null;

        // Monitor.Enter with lockTaken makes sure the finally block releases the lock only if it
        // was actually taken.
        bool lockTaken = false;
        try
        {
            System.Threading.Monitor.Enter(mutex, ref lockTaken);
            return (hKN)assemblies[assemblyName.FullName.ToLowerInvariant()];
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(mutex);
            }
        }
    }

    /// <summary>
    /// Dispatches to the index for the kind code; codes outside 1 to 5 give null.
    /// </summary>
    public NIL X(string typeName, int objectType)
    {
        switch (objectType)
        {
            case 1:
                return FindType(typeName, tconnector);
            case 2:
                return FindType(typeName, tbinding);
            case 3:
                return FindType(typeName, tpublisher);
            case 4:
                return FindType(typeName, tsub);
            case 5:
                return FindType(typeName, tservice);
            default:
                break;
        }

        return null;
    }

    /// <summary>
    /// When several types share a key, the first one registered wins. Unknown keys and empty lists
    /// give null.
    /// </summary>
    private NIL FindType(String typeName, hKh.TypeIndex anAssemblyType) 
    {
        bool lockTaken = false;
        try
        {
            System.Threading.Monitor.Enter(anAssemblyType.Mutex, ref lockTaken);
            IList<NIL> types = anAssemblyType.Find(typeName);

            if (types == null || types.Count == 0)
            {
                return null;
            }

            return types[0];
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(anAssemblyType.Mutex);
            }
        }
    }

    /// <summary>
    /// Wraps the Type in a new NIL and adds it under the index's own lock, so adds and finds on the
    /// same index do not overlap.
    /// </summary>
    private void AddAssemblyType(Type type, hKh.TypeIndex typeMap)
    {
        bool lockTaken = false;
        try
        {
            System.Threading.Monitor.Enter(typeMap.Mutex, ref lockTaken);

            try
            {
                NIL nti = new NIL();
                nti.i = type;

                typeMap.Add(nti);

            }
            catch (Exception)
            {
                // Ignore if duplicate name / type.
            }
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(typeMap.Mutex);
            }
        }
    }

    /// <summary>
    /// Maps lookup keys to lists of types for one kind code. The caller must hold Mutex around Add
    /// and Find, because the Hashtable is not locked here.
    /// </summary>
    private sealed class TypeIndex
    {
        private Hashtable queries = new Hashtable();
        private object mutex = new object();
        private int typeMap;

        public object Mutex { get { return mutex; } }

        public TypeIndex(int typeMap)
        {
            this.typeMap = typeMap;
        }

        /// <summary>
        /// A type with a Type set is registered under its full name and under NSc.V of namespace
        /// plus name. For a nested type these differ: "N.Outer+Inner" against "N.Inner". A global
        /// type gives ".Name".
        /// </summary>
        public void Add(NIL type)
        {
            if (type.i != null)
            {
                string lqdname = type.i.FullName;
                string ns = type.i.Namespace;

                Add(lqdname, type);

                string lqdnamec = NSc.V(ns + "." + type.i.Name, typeMap);
                Add(lqdnamec, type);
            }

            // When both g and w are set, the entry is also registered under the key NSc.U builds
            // from them, and under that key combined with the code.
            if (type.w != null && type.g != null)
            {
                string schckey = NSc.U(type.g, type.w);

                Add(schckey, type);

                string schckeyc = NSc.V(schckey, typeMap);
                Add(schckeyc, type);
            }

        }

        public IList<NIL> Find(string key)
        {
            return Lookup(key);
        }

        /// <summary>
        /// Add the type to the mapping
        /// </summary>
        /// <param name="key"></param>
        /// <param name="node"></param>
        private void Add(string key, NIL node)
        {
            // Keys accumulate: a second type with the same key is appended to the same list, not
            // replacing the first.
            IList<NIL> types = Lookup(key);

            if (types == null)
            {
                types = new List<NIL>();
                queries[key] = types;
            }

            types.Add(node);
        }

        /// <summary>
        /// find the key with the given name
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private IList<NIL> Lookup(string key)
        {
            // Returns null for a key that was never added, because the Hashtable indexer yields
            // null for missing keys.
            IList<NIL> types = (IList<NIL>)queries[key];

            return types;
        }
    }
}
/// <summary>
/// Message table that maps English error texts to Japanese translations. A single shared instance
/// is used for building errors.
/// </summary>
internal sealed class hKO : b
{
    private NxQ<string, string> messages = null;

    protected internal hKO()
    {
        messages = new NxQ<string, string>();
        // Each English format string is the lookup key for its translation, and the placeholder
        // numbers are kept so the same arguments fit both.
        messages.E("The inputs could not be processed. An invalid attribute name '{0}' was used.", "入力値は処理できませんでした。無効な属性名'{0}'が使用されました。");
        messages.E("The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
        messages.E("The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");
        messages.E("The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。");
        messages.E("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
        messages.E("At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
        messages.E("Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.", "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。");
        messages.E("Trying to access the value of an attribute that does not exist.", "存在していない属性の値にアクセスしようとしています。");
    }

    /// <summary>
    /// Translates only when language equals yJ.X and the text has an entry; otherwise the message
    /// is returned unchanged.
    /// </summary>
    public string G(string language, string msg)
    {
        string result = msg;

        if (language.Equals(yJ.X))
        {
            string tmp = messages.b(msg);
            if (tmp != null)
            {
                result = tmp;
            }
        }

        return result;
    }

    /// <summary>
    /// Builds an error through yJ.I with the shared table h, so messages can be translated.
    /// </summary>
    public static re q(string expectedType, string primaryAttributeName, params object[] @params)
    {
        re r = yJ.I(h, expectedType, primaryAttributeName, @params);
        return r;
    }

    public static hKO h = new hKO();
}
/// <summary>
/// Stream provider for HTTP paths that supports opening for read or for write and deriving a file
/// name. Moving, deleting, creating directories and modification times are not supported and throw.
/// </summary>
internal sealed class hKr : NSz
{
    /// <summary>
    /// Opens an HTTP resource for reading or writing.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public System.IO.Stream Lo(string path, string mode, bool throwOnFail)
    {
        // The mode checks run before any request is created, so a rejected mode never touches the
        // network.
        if (mode.IndexOf('w') >= 0 && mode.IndexOf('r') >= 0)
            throw new System.NotSupportedException("Can't read and write to HTTP files at the same time");

        // checking mode validity...
        if (mode.IndexOf('+') >= 0)
            throw new System.NotSupportedException("Appending to HTTP files not supported at this time");

        // Requests are sent with the credentials of the current process.
        System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(path);
        req.UseDefaultCredentials = true;
        // Write mode returns a stream that posts its data; the request is completed only when that
        // stream is disposed.
        if (mode.IndexOf('w') >= 0)
            return new WriteStream(req);

        // Must be read....
        System.Net.HttpWebResponse res = (System.Net.HttpWebResponse)req.GetResponse();
        // GetResponse sends a GET request here and throws a WebException for error statuses,
        // before any stream is returned.
        return res.GetResponseStream();
    }

    /// <summary>
    /// Cannot move over http... just throw exception.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    public void Pd(string source, string target)
    {
        throw new System.NotSupportedException("Move() not supported for HTTP access");
    }

    public void tr(string path)
    {
        throw new System.NotSupportedException("Delete() not supported for HTTP access");
    }

    public void tc(string path)
    {
        throw new System.NotSupportedException("CreateDir() not supported for HTTP access");
    }

    /// <summary>
    /// Returns the last segment of the URI path, ignoring any query string; for example, path
    /// "/a/b.xml" gives "b.xml".
    /// </summary>
    public string tN(string dir)
    {
        System.Uri uri = new System.Uri(dir);
        string name = System.IO.Path.GetFileName(uri.AbsolutePath);
        return name;
    }

    public long ti(string path)
    {
        throw new System.NotSupportedException("GetLastModified() not supported for HTTP access");
    }

    public System.IO.Stream LK(string path, string mode, bool throwOnFail)
    {
        // A "w" is always appended to the mode, so this always opens for writing. A mode that
        // already contains "r", such as "r", becomes "rw" and is rejected.
        System.IO.Stream s = Lo(path, mode + "w", throwOnFail);
        return s;
    }

    /// <summary>
    /// Summary description for WriteStream.
    /// </summary>
    private sealed class WriteStream : System.IO.Stream
    {
        /// <summary>
        /// Streams the body of a POST request. Data written here goes into the request stream, and
        /// disposing it finishes the exchange.
        /// </summary>
        public WriteStream(System.Net.HttpWebRequest r)
        {
            this.req = r;
            // The method is set before GetRequestStream, because HttpWebRequest does not allow
            // changing it once the request stream is open.
            this.req.Method = "POST";
            str = r.GetRequestStream();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && str != null)
            {
                // Only close the stream if we're really disposing.
                str.Dispose();
                // The request is sent and the response is read only after the body is closed; the
                // response is closed right away. Setting str to null makes a second Dispose do
                // nothing.
                this.req.GetResponse().Close();
                str = null;
            }
        }

        /// <summary>
        /// This member and the remaining overrides pass straight through to the request stream, so
        /// what they support is whatever that stream supports.
        /// </summary>
        public override int EndRead(System.IAsyncResult r)
        {
            int i = str.EndRead(r);
            return i;
        }

        public override void EndWrite(System.IAsyncResult r)
        {
            str.EndWrite(r);
        }

        public override void Flush()
        {
            str.Flush();
        }

        public override int Read(byte[] b, int i, int m)
        {
            int l = str.Read(b, i, m);
            return l;
        }

        public override int ReadByte()
        {
            int b = str.ReadByte();
            return b;
        }

        public override long Seek(long i, System.IO.SeekOrigin o)
        {
            long l = str.Seek(i, o);
            return l;
        }

        public override void SetLength(long x)
        {
            str.SetLength(x);
        }

        public override void Write(byte[] b, int i, int m)
        {
            str.Write(b, i, m);
        }

        public override void WriteByte(byte b)
        {
            str.WriteByte(b);
        }

        public override bool CanRead
        {
            get
            {
                bool b = str.CanRead;
                return b;
            }
        }

        public override bool CanSeek
        {
            get
            {
                bool b = str.CanSeek;
                return b;
            }
        }

        public override bool CanWrite
        {
            get
            {
                bool b = str.CanWrite;
                return b;
            }
        }

        public override long Length
        {
            get
            {
                long l = str.Length;
                return l;
            }
        }

        public override long Position
        {
            get
            {
                long l = str.Position;
                return l;
            }
            set
            {
                str.Position = value;
            }
        }

        private System.Net.HttpWebRequest req;
        private System.IO.Stream str;
    }
}
}
