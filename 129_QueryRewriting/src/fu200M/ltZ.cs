using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// Provides metadata about the datasets used by the current data model.
    /// </summary>
    /// <remarks>
    /// Metadata is returned from the datamodels endpoint.
    /// </remarks>
    internal class ltZ : llx
    {
        /// <summary>
        /// Called internally to set the endpoint and the entities of the request.
        /// </summary>
        public override void Sz()
        {
            // Registers the "datasets" entity keyed by "datamodelid", matching the "datasets" URL
            // set in lRh whose paths all use {datamodelid}.
            this.l.f("datasets", new System.String[] {
                        "datamodelid"});
        }
    }
}
