/*
 * Adds nothing to RQx; its constructor forwards text and context unchanged.
 */
using System.Web;
using EvdeFen.CRC64;
using EvdeFen.Integrations;
using EvdeFen.Integrations.Util;

#nullable disable

namespace galveRel {
  sealed class RQw : RQx {

    public RQw(string text, Rhy context) : base(text, context) {

    }

  }
}
