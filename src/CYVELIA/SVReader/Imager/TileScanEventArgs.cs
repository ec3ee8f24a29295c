/*
 * Event data for one scanned tile: its number and the scan's total tile count.
 */
using System;

namespace CYVELIA.SVReader.Imager
{
	public class TileScanEventArgs : EventArgs
	{
		public TileScanEventArgs(int currentTileNumber, int tileCount)
		{
			CurrentTileNumber = currentTileNumber;
			TileCount = tileCount;
		}

		public int CurrentTileNumber { get; private set; }
		public int TileCount { get; private set; }
	}
}
