/*
 * Carries options and per-kind CacheState flags shared by reference across every cache level.
 * ResetStates, called on a full catalog reset, returns all four flags to Empty, and Schema
 * supplies the configured table and view type lists.
 */
using System;

namespace App.Counters
{
    internal sealed class CacheSettings
    {
        public void ResetStates()
        {
            this.SchemaState = CacheState.Empty;
            this.ViewState = CacheState.Empty;
            this.ProcedureState = CacheState.Empty;
            this.TableState = CacheState.Empty;
        }

        public CacheState SchemaState = CacheState.Empty;
        public CacheState ViewState = CacheState.Empty;
        public CacheState ProcedureState = CacheState.Empty;
        public CacheState TableState = CacheState.Empty;
        public String[] Names;
        public bool IsEnabled;
        public bool IsPolling;
        public SchemaInfo Schema;
    }
}
