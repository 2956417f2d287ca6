/*
 * Registers three option sets and picks one by key. The pick depends on whether service is baqsvc
 * and on ReportsGMTTime. wu builds each set from IZr.q and then adds option 104, option 122, or
 * both. wS returns the key to use.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;
    using System;

    internal class IZM : CFv {
        /// <summary>
        /// Both values are cast to NIH and used as option keys in NIg.U.
        /// </summary>
        private const int ExcludedMetadataOption = 104;
        private const int ReportsGmtTimeOption = 122;

        public override void wu() {
            NIg noBaqSettings = new NIg();
            IZr.q(noBaqSettings);
            noBaqSettings.U((NIH)ExcludedMetadataOption, new string[] { "Tables", "Views", "Columns", "Procedures", "SPParameters" });
            X("nobaqsvc", noBaqSettings);

            NIg gmtFalseSettings = new NIg();
            IZr.q(gmtFalseSettings);
            gmtFalseSettings.U((NIH)ReportsGmtTimeOption, false);
            X("gmtfalse", gmtFalseSettings);

            NIg noBaqGmtFalseSettings = new NIg();
            IZr.q(noBaqGmtFalseSettings);
            noBaqGmtFalseSettings.U((NIH)ReportsGmtTimeOption, false);
            noBaqGmtFalseSettings.U((NIH)ExcludedMetadataOption, new string[] { "Tables", "Views", "Columns", "Procedures", "SPParameters" });
            X("nobaqgmtfalse", noBaqGmtFalseSettings);
        }

        protected internal override string wS() {
            bool reportsGmtTime = true;
             try
                {
                    // A failure while reading ReportsGMTTime is caught and leaves the default
                    // true.
                    reportsGmtTime = jj.ls(this.wd().Sd("ReportsGMTTime"), true);
                }
                catch(Exception) {
                }
            // Not baqsvc with GMT false gives nobaqgmtfalse. Not baqsvc otherwise gives nobaqsvc.
            // baqsvc with GMT false gives gmtfalse. Anything else gives 'dummyKey', which wu does
            // not register.
            return (!jj.lE("baqsvc", this.wd().Sd("service")) && !reportsGmtTime) ? "nobaqgmtfalse" : (!jj.lE("baqsvc", this.wd().Sd("service")) ? "nobaqsvc" : (!reportsGmtTime ? "gmtfalse" : "dummyKey"));
        }
    }
}
