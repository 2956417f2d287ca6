/*
 * Describes an extra metadata column whose ColumnInfo is built by EM. The type code given at
 * construction is used both directly and through the dK provider's u, k and w methods.
 */
using System;

namespace App.ConnectionMetadata
{
    class SapColumnDescriptor : SchemaColumnInfo
    {
        
        /// <summary>
        /// Fixed at construction; both the column type and the provider lookups in EM use it.
        /// </summary>
        readonly int columnType;

        dK metadataProvider;

        public SapColumnDescriptor(String name, String alias, int type, dK odataMetadataProvider)
            : base(name, alias)
        {
            this.columnType = type;

            this.metadataProvider = odataMetadataProvider;
        }

		#region Public Methods
		
        /// <summary>
        /// Builds the column at index i with fixed names "EvdeFen" and "SAPGateway", passing s
        /// twice and x twice. The flag arguments are constants, so every column built here has the
        /// same settings.
        /// </summary>
        public override ColumnInfo EM(int i, String s)
        {

			
            // When belvilor.Q is set, every name is passed through TextUtil.Wt first.
            ColumnInfo column = new ColumnDescriptor2(i, belvilor.Q?TextUtil.Wt("EvdeFen"):"EvdeFen", belvilor.Q?TextUtil.Wt("SAPGateway"):"SAPGateway", belvilor.Q?TextUtil.Wt(s):s, belvilor.Q?TextUtil.Wt(s):s, belvilor.Q?TextUtil.Wt(x):x, belvilor.Q?TextUtil.Wt(x):x, columnType, 0,
                                    this.metadataProvider.u(columnType),
                                    this.metadataProvider.k(columnType),
                                    this.metadataProvider.w(columnType),
                                    false, false, false,
                                    true, false, false, false,
                                    null,null,null);

            return column;
        }

   
		#endregion Public Methods

	}
}
