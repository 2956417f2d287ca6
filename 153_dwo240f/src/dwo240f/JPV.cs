using System;
using System.Reflection;
using System.Collections;
using MelmeTro;

namespace dwo240f {
  #region JPV
  /// <summary>
  /// A helper class to load operations, formatters and other managed extensions.
  /// </summary>
  internal sealed class JPV {
    static object syncRoot = new object();

    // Cache
    static Hashtable functionCache = new Hashtable();

    /// <summary>
    /// Loads an operation instance.
    /// </summary>
    public RSBOperation Eu(String name, JWW context) {
      Object o = Load(name, 1, context);
      if (o == null)
        throw new RSBException("rsb:load_operation", "The operation '" + name + "' could not be found.");
      return (RSBOperation)o;
    }

    /// <summary>
    /// Loads a Data formatter instance.
    /// </summary>
    public RSBFormatter EB(String name, JWW context) {
      Object o = Load(name, 2, context);
      if (o == null)
        throw new RSBException("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
      return (RSBFormatter)o;
    }

    /// <summary>
    /// Loads an Item formatter instance.
    /// </summary>
    public RSBItemFormatter EN(String name, JWW context) {
      Object o = Load(name, 3, context);
      if (o == null)
        throw new RSBException("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
      return (RSBItemFormatter)o;
    }

    /// <summary>
    /// Loads a Feed formatter instance.
    /// </summary>
    public RSBFeedFormatter Er(String name, JWW context) {
      Object o = Load(name, 4, context);
      if (o == null)
        throw new RSBException("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
      return (RSBFeedFormatter)o;
    }

    /// <summary>
    /// Loads a compiled script instance.
    /// </summary>
    public JVu Ek(String name, JWW context) {
      // Compiled scripts skip the name search in Load and are resolved by exact name only.
      JOJ i = context.c().EO(name, 5);
      if (i == null || i.X == null)
        throw new RSBException("rsb:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
      return (JVu)this.CreateInstance(i, 5);
    }

    /// <summary>
    /// Locates a cached function. If not found it will
    /// load it and cache it.
    /// </summary>
    public MethodInfo DN(String typeName, String methodName, String[] parameters, JWW context) {
      // The key joins type, method, parameter count and parameter types, so each overload has its
      // own cache entry.
      String key = typeName + "." + methodName + ":"
        + (parameters == null ? "0" : parameters.Length + ":" + String.Join(",", parameters));

      // The lock covers only the lookup, so two threads can both miss and both resolve; the later
      // write simply replaces the earlier one with an equivalent entry.
      lock (syncRoot)
        if (functionCache.ContainsKey(key))
          return (MethodInfo)functionCache[key];

      // Load class
      JOJ tr = context.c().EO(typeName, 1);
      if (tr == null || tr.X == null)
        throw new RSBException("rsb:load_function", "The function type '" + typeName + "' could not be found.");

      // Find function
      MethodInfo mi = tr.a(methodName, parameters);
      if (mi == null)
        throw new RSBException("rsb:load_function", "The function '" + methodName + "' could not be found.");

      // Cache it
      lock (syncRoot)
        functionCache[key] = mi;

      return mi;
    }

    /// <summary>
    /// Locates an unknown resource by name. It first tries to resolve it
    /// as a short name. If unresolved it tried a variety of other types
    /// using casing of the input string. 
    /// </summary>
    /// <param name="n">The name of the resource.</param>
    /// <param name="t">The type of the resource.</param>
    /// <param name="c">The RSBContext for the loader to use.</param>
    /// <returns>A valid object instance or null.</returns>
    private Object Load(String n, int t, JWW c) {
      JOJ tr = null;
      JWh load = c.c();

      // Falls back to the raw name when the short-name mapping returns null.
      String name = Jsu.G(n);
      if (name == null)
        name = n;

      // Attempt full name
      tr = load.EO("MelmeTro." + name, t);
      Object o = this.CreateInstance(tr, t);

      if (o == null) {
        // attempt as passed in
        tr = load.EO(name, t);
        o = this.CreateInstance(tr, t);

        if (o == null) {
          // attempt as passed in
          tr = load.EO(name, t);
          o = this.CreateInstance(tr, t);
          
          // Only formatter kinds 2, 3 and 4 go on to the namespace searches; operations and other
          // kinds stop here with whatever the plain name gave, possibly null.
          if (o != null || (t != 2 && t != 3 && t != 4))
            return o;

          // now try the formatters namespace
          o = this.CreateInstance(load.EO("MelmeTro.Formatters." + name, t), t);

          if (o == null)
            o = this.CreateInstance(load.EO("MelmeTro.Formatters." + name.ToLowerInvariant(), t), t);

          // This retry lowercases the original input rather than the mapped name, which matters
          // when the mapping changed more than the case.
          if (o == null)
            o = this.CreateInstance(load.EO("MelmeTro.Formatters." + n.ToLowerInvariant(), t), t);

          if (o == null && t == 3) {
            // now try for item formatter
            o = this.CreateInstance(load.EO("MelmeTro.ItemFormatters." + name, t), t);

            if (o == null)
              o = this.CreateInstance(load.EO("MelmeTro.ItemFormatters." + name.ToLowerInvariant(), t), t);

            if (o == null)
              o = this.CreateInstance(load.EO("MelmeTro.ItemFormatters." + n.ToLowerInvariant(), t), t);
          }
          else if (o == null && t == 4) {
            // now try for feed formatter
            o = this.CreateInstance(load.EO("MelmeTro.FeedFormatters." + name, t), t);

            if (o == null)
              o = this.CreateInstance(load.EO("MelmeTro.FeedFormatters." + name.ToLowerInvariant(), t), t);

            if (o == null)
              o = this.CreateInstance(load.EO("MelmeTro.FeedFormatters." + n.ToLowerInvariant(), t), t);
          }
        }
      }

      return o;
    }

    /// <summary>
    /// Returns an instance only when the created object's kind matches the requested kind; a type
    /// of the wrong kind yields null, so the caller goes on to the next candidate.
    /// </summary>
    private Object CreateInstance(JOJ h, int i) {
      if (h == null)
        return null;

      Object o = null;

      if (h.X != null)
        o = Activator.CreateInstance(h.X);

      if (o != null && this.GetKind(o) == i)
        return o;

      return null;
    }

    /// <summary>
    /// Kind codes: 1 operation, 2 data formatter, 3 item formatter, 4 feed formatter, 5 compiled
    /// script, -1 none. The order of the tests decides the code when an object implements more than
    /// one interface.
    /// </summary>
    private int GetKind(Object o) {
      if (o is RSBOperation)
        return 1;
      else if (o is RSBFormatter)
        return 2;
      else if (o is RSBFeedFormatter)
        return 4;
      else if (o is RSBItemFormatter)
        return 3;
      else if (o is JVu)
        return 5;
      return -1;
    }
  }
  #endregion
}
