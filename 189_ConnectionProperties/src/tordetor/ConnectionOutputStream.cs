/*
 * Forwards bytes written through BGy to an Ldw connection via K with a false flag; jo sends a
 * zero-length write with a true flag, wraps failures in BxG, then optionally calls US.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace tordetor {
	sealed class ConnectionOutputStream: BGy {
		private Ldw connection;
		private bool closeConnection = false;
		public ConnectionOutputStream( Ldw target, bool closeOnFinish ) {
			connection = target;
			closeConnection = closeOnFinish;
		}
		override public void aI( int value ) {
			byte[] single = new byte[1];
			// The cast keeps only the low 8 bits, so 258 is written as 2.
			single[0] = ( byte ) value;
			@do( single, 0, 1 );
		}
		override public void @do( byte[] buffer, int offset, int count ) {
			connection.K( buffer, offset, count, false );
		}
		override public void jo() {
			try {
				connection.K( qwN.dri, 0, 0, true );
			} catch ( System.Exception ex ) {
				throw new BxG( ex );
			} finally {
				// This runs in finally, so US is still called when K throws.
				if ( closeConnection ) {
					connection.US();
				}
			}
		}
	}
}
