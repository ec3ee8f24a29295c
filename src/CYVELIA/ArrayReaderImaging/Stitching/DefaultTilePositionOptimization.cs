namespace CYVELIA.ArrayReaderImaging.Stitching
{    
    /// <summary>
    /// Leaves every tile offset exactly as registration set it.
    /// </summary>
    public class DefaultTilePositionOptimization : ITilePositionOptimization
    {
        #region ITilePositionOptimization Members

        public void Init(System.Drawing.Size maxOffset)
        {
            // nothing to do
        }

        public void Optimize(Tile[,] tileMatrix)
        {            
            //if we leave it without changing, the Offsets will just stay the same and it'll keep using the ones we've set in RegisterTiles
        }

        #endregion
    }
}
