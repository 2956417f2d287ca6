/*
 * Extends the indexed flattener so that an object or array reached at a PathValues key, or at
 * LastPath before paging starts, is handed to a PathCacheWriter as a whole instead of being
 * flattened field by field. OnStartElement picks the path for CacheWriter.l(path) and, while
 * CacheWriter.l() is false, passes each opening bracket on. OnEndElement passes closing brackets,
 * names and their values on, and once CacheWriter.O() holds it stores CacheWriter.t() in Charset
 * or through PathState.s. PendingPaths holds the PathValues keys not yet written, and WriteValue
 * turns IsTracking off once that set runs out.
 */
using System;

namespace QuickBooksAdapter
{
	internal class JsonCachingFlattener : JsonIndexedFlattener
        {
                /// <summary>
                /// Read only in OnStartElement, next to PathState.yS(); while it is true the early
                /// return there is skipped.
                /// </summary>
                private bool IsCollecting = false;
                /// <summary>
                /// While true, OnStartElement looks for PathValues keys at which to start a
                /// capture, and WriteValue removes written paths from PendingPaths.
                /// </summary>
                private bool IsTracking = false;
                /// <summary>
                /// Set when a capture starts at LastPath; the matching close then writes the
                /// captured text to Charset instead of PathState and clears this flag.
                /// </summary>
                private bool IsCapturingPage = false;
                /// <summary>
                /// Holds every PathValues key, each mapped to "", and is built by SetPathValues.
                /// WriteValue removes keys as their paths are written, and starting any capture
                /// sets it to null, which ends those removals.
                /// </summary>
                private NameValueMap PendingPaths = null;
                private PathCacheWriter CacheWriter = null;
                /// <summary>
                /// Raw value from the last SetValue made while CacheWriter.l() was false;
                /// OnEndElement passes it with the element name to CacheWriter, and its finally
                /// block clears it.
                /// </summary>
                private string PendingValue = null;
                /// <summary>
                /// OnEndElement sets this before base.OnEndElement runs, so WriteValue (reached
                /// through the base classes) can tell that the name was already passed to
                /// CacheWriter.
                /// </summary>
                internal bool IsNamePending = false;

                /// <summary>
                /// After the base classes store the map and set HasValueMap, HasArrayPaths and
                /// HasIndexedNames, a set HasValueMap starts tracking with all keys pending;
                /// otherwise tracking is off.
                /// </summary>
                public override void SetPathValues(NameValueMap values)
                {
                        base.SetPathValues(values);

                        if (this.HasValueMap)
                        {
                                // PendingPaths is sized from PathValues.g() and filled by walking
                                // PathValues.d() with Vj and VX, with an empty string entered for
                                // each key.
                                PendingPaths = new NameValueMap(PathValues.g());
                                IBoxedValue keys = PathValues.d();

                                while (keys.Vj())
                                {
                                        PendingPaths.l((string)keys.VX(), "");
                                }

                                IsTracking = true;
                        }
                        else
                        {
                                IsTracking = false;
                        }
                }

                /// <summary>
                /// The base call sets CurrentValue first. The raw argument is also kept in
                /// PendingValue when CacheWriter.l() is false, for OnEndElement to pass on with the
                /// name. Any exception goes into base.f, after which the start, value and end
                /// handlers return at once.
                /// </summary>
                public override void SetValue(string value)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        base.SetValue(value);

                        try
                        {
                                if (!CacheWriter.l())
                                {
                                        PendingValue = value;
                                }
                        }
                        catch (Exception e)
                        {
                                base.f = e;
                        }
                }

                public override void OnStartElement(string name)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        base.OnStartElement(name);

                        // Before paging starts, an object or array opened where
                        // CurrentPath.ToString() equals LastPath always begins a capture at
                        // CurrentPath, whatever PathValues holds, and turns on tracking and page
                        // capture.
                        if (!this.PagingStarted && !StringHelper2.No(LastPath) && (IsArrayOpen || IsObjectOpen) && LastPath.Equals(CurrentPath.ToString()))
                        {
                                CacheWriter.l(CurrentPath.ToString());

                                IsTracking = true;
                                IsCapturingPage = true;
                        }
                        else
                        {
                                // Outside that case nothing happens unless PathState.yS() holds or
                                // IsCollecting is set.
                                if (!PathState.yS() && !IsCollecting)
                                {
                                        return;
                                }

                                // An array opened where CurrentPath.B() equals the length of
                                // PathState.yp(), with JsonHandlerBase.i false one level below
                                // Reader.v(), is also skipped.
                                if (IsArrayOpen && CurrentPath.B() == PathState.yp().Length && !JsonHandlerBase.i(this.Reader, this.Reader.v() - 1))
                                {
                                        return;
                                }
                        }

                        try
                        {
                                if (IsTracking)
                                {
                                        if (IsArrayOpen || IsObjectOpen)
                                        {
                                                // A PathValues key equal to the resolved CurrentPath
                                                // starts a capture there. The exception is when
                                                // CacheWriter.l() is false and CacheWriter.f()
                                                // already starts with that path, in which case the
                                                // enclosing capture continues.
                                                string path = PathResolver.O(CurrentPath);

                                                if (PathValues.ContainsKey(path))
                                                {
                                                        if (CacheWriter.l() || !CacheWriter.f().StartsWith(path))
                                                        {
                                                                CacheWriter.l(path);

                                                                PendingPaths = null;
                                                        }
                                                }
                                                else if (CacheWriter.l() && (IsObjectOpen || JsonHandlerBase.i(this.Reader, this.Reader.v() - 1)) && PathValues.ContainsKey(path + "/" + JsonHandlerBase.k))
                                                {
                                                        // Failing an exact key, path + "/" +
                                                        // JsonHandlerBase.k is tried, but only when
                                                        // CacheWriter.l() is true and the element is an
                                                        // object or an array for which JsonHandlerBase.i
                                                        // holds.
                                                        path = path + "/" + JsonHandlerBase.k;

                                                        CacheWriter.l(path);

                                                        PendingPaths = null;
                                                }

                                                // With indexed names, the resolved ArrayPath and
                                                // AltPath are checked the same way, except that the
                                                // comparison with CacheWriter.f() must be exact
                                                // (Equals) rather than a prefix. Each capture start
                                                // also sets PendingPaths to null.
                                                if (HasIndexedNames)
                                                {
                                                        string arrayPath = PathResolver.O(ArrayPath);

                                                        if (PathValues.ContainsKey(arrayPath))
                                                        {
                                                                if (CacheWriter.l() || !CacheWriter.f().Equals(arrayPath))
                                                                {
                                                                        CacheWriter.l(arrayPath);

                                                                        PendingPaths = null;
                                                                }
                                                        }

                                                        string altPath = PathResolver.O(AltPath);

                                                        if (PathValues.ContainsKey(altPath))
                                                        {
                                                                if (CacheWriter.l() || !CacheWriter.f().Equals(altPath))
                                                                {
                                                                        CacheWriter.l(altPath);

                                                                        PendingPaths = null;
                                                                }
                                                        }
                                                }
                                        }

                                        // Whenever CacheWriter.l() is false after those checks,
                                        // the opening bracket is passed on: to CacheWriter.A for
                                        // an array or to CacheWriter.g for an object. Each
                                        // receives Reader.d for the level two below Reader.v().
                                        if (!CacheWriter.l())
                                        {
                                                if (IsArrayOpen)
                                                {
                                                        CacheWriter.A(this.Reader.d(this.Reader.v() - 2));
                                                }
                                                else if (IsObjectOpen)
                                                {
                                                        CacheWriter.g(this.Reader.d(this.Reader.v() - 2));
                                                }
                                        }
                                }
                        }
                        catch (Exception e)
                        {
                                base.f = e;
                        }
                }

                /// <summary>
                /// Closing brackets and names go to CacheWriter before base.OnEndElement runs, so
                /// the name and PendingValue reach the writer ahead of the base write for the same
                /// event.
                /// </summary>
                public override void OnEndElement(string name)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        try
                        {
                                if (!CacheWriter.l())
                                {
                                        // "]" calls CacheWriter.u() and "}" calls CacheWriter.d().
                                        // If CacheWriter.O() then holds, CacheWriter.t() goes to
                                        // Charset when page capture is on and LastPath equals
                                        // CacheWriter.f(); otherwise it goes to PathState.s under
                                        // the column that PathValues maps for CacheWriter.f().
                                        // CacheWriter.g() follows in both cases.
                                        if (name.Equals("]"))
                                        {
                                                CacheWriter.u();

                                                if (CacheWriter.O())
                                                {
                                                        if (IsCapturingPage && LastPath.Equals(CacheWriter.f()))
                                                        {
                                                                this.Charset = CacheWriter.t();

                                                                IsCapturingPage = false;
                                                        }
                                                        else
                                                        {
                                                                PathState.s(CacheWriter.f(), (string)PathValues.J(CacheWriter.f()), CacheWriter.t());
                                                        }

                                                        CacheWriter.g();

                                                        // Clearing PendingElement on the array close stops
                                                        // base.OnEndElement from also writing an empty value
                                                        // for an array that CacheWriter has taken.
                                                        PendingElement = false;
                                                }
                                        }
                                        else if (name.Equals("}"))
                                        {
                                                CacheWriter.d();

                                                if (CacheWriter.O())
                                                {
                                                        if (IsCapturingPage && LastPath.Equals(CacheWriter.f()))
                                                        {
                                                                this.Charset = CacheWriter.t();

                                                                IsCapturingPage = false;
                                                        }
                                                        else
                                                        {
                                                                PathState.s(CacheWriter.f(), (string)PathValues.J(CacheWriter.f()), CacheWriter.t());
                                                        }

                                                        CacheWriter.g();
                                                }
                                        }
                                        else if ((StringHelper2.No(name) || this.Reader.l() != 0 && this.Reader.l() != 1) && !CacheWriter.O())
                                        {
                                                // Any other name is passed with PendingValue when
                                                // StringHelper2.No(name) holds or Reader.l() is
                                                // neither 0 nor 1, provided CacheWriter.O() is
                                                // false.
                                                CacheWriter.l(name, PendingValue);

                                                this.IsNamePending = true;
                                        }
                                }

                                // The base handlers run for every end event, including brackets
                                // passed to CacheWriter, so CurrentPath, ArrayPath and PathState
                                // keep following the input.
                                base.OnEndElement(name);
                        }
                        catch (Exception e)
                        {
                                base.f = e;
                        }
                        finally
                        {
                                // Clearing these in finally limits PendingValue and IsNamePending
                                // to a single end event, even when an exception was stored.
                                PendingValue = null;
                                this.IsNamePending = false;
                        }
                }

                /// <summary>
                /// When the name was already passed to CacheWriter and StringHelper2.No(name)
                /// holds, only the keys ArrayPath[n] and AltPath[n] are written, with n from
                /// Reader.E(depth), and the base write chain is skipped. Any other name first
                /// updates PendingPaths and then goes through the base WriteValue.
                /// </summary>
                protected internal override void WriteValue(string name)
                {
                        if (this.IsNamePending && StringHelper2.No(name))
                        {
                                if (HasArrayPaths)
                                {
                                        int depth = this.Reader.v() - 1;
                                        string indexedPath = PathResolver.O(ArrayPath) + "[" + this.Reader.E(depth) + "]";

                                        if (PathValues.ContainsKey(indexedPath))
                                        {
                                                PathState.s(indexedPath, (string)PathValues.J(indexedPath), this.CurrentValue);
                                        }

                                        depth = this.Reader.v() - 1;

                                        string altIndexedPath = PathResolver.O(AltPath) + "[" + this.Reader.E(depth) + "]";

                                        if (PathValues.ContainsKey(altIndexedPath))
                                        {
                                                PathState.s(altIndexedPath, (string)PathValues.J(altIndexedPath), this.CurrentValue);
                                        }
                                }
                        }
                        else
                        {
                                // Removal runs only while tracking with a PendingPaths that is not
                                // null and has a positive g(). The resolved CurrentPath is
                                // removed, and with indexed names the resolved ArrayPath and
                                // AltPath are removed too, each only if listed.
                                if (IsTracking && PendingPaths != null && PendingPaths.g() > 0)
                                {
                                        string path = PathResolver.O(CurrentPath);

                                        if (PendingPaths.ContainsKey(path))
                                        {
                                                PendingPaths.Remove(path);
                                        }

                                        if (HasIndexedNames)
                                        {
                                                string arrayPath = PathResolver.O(ArrayPath);

                                                if (PendingPaths.ContainsKey(arrayPath))
                                                {
                                                        PendingPaths.Remove(arrayPath);
                                                }

                                                string altPath = PathResolver.O(AltPath);

                                                if (PendingPaths.ContainsKey(altPath))
                                                {
                                                        PendingPaths.Remove(altPath);
                                                }
                                        }

                                        // Once PendingPaths.g() reaches 0, the map is dropped and
                                        // IsTracking turns off, so OnStartElement stops looking
                                        // for capture paths.
                                        if (PendingPaths.g() == 0)
                                        {
                                                PendingPaths = null;
                                                IsTracking = false;
                                        }
                                }

                                base.WriteValue(name);
                        }
                }
        }
}
