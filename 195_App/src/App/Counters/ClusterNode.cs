/*
 * Holds one cluster node's hostname and service endpoints; KvSession.FetchClusterNodes fills it
 * and FailoverConnection.SelectQueryNode reads it.
 */
using System;

namespace App.Counters
{
    sealed class ClusterNode
    {
        internal String Hostname;
        internal String KvEndpoint;
        internal String MgmtEndpoint;
        internal String ViewEndpoint;
        internal String N1qlSslEndpoint;
        internal String AnalyticsEndpoint;
        internal String AnalyticsSslEndpoint;
    }
}
