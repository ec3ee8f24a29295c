/*
 * Exception type for a transport layer that is already closed.
 */
using System;

namespace CYVELIA.Misc
{
	public class TransportLayerClosedException : Exception
	{
		public TransportLayerClosedException() {}
	}
}
