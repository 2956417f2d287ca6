/*
 * Has no fields or members beyond an empty constructor.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
    internal class CdcEmptyState {
        public CdcEmptyState() {
        }
    }
}
