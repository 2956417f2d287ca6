using EvdeFen.Cloud.Core;
using EvdeFen.Cloud.Core.Data;
using EvdeFen.Cloud.Framework;
using EvdeFen.Cloud.Framework.Net;
using EvdeFen.Cloud.Framework.Matching;
using EvdeFen.Cloud.Framework.Operations;
using EvdeFen.Cloud.Framework.Caching;
using EvdeFen.Cloud.Framework.Data;
using EvdeFen.Cloud.Framework.Security;

namespace EvdeFen.Cloud.NetSuiteOps {
}
