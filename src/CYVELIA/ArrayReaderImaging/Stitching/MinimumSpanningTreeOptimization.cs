/*
 * Works out a global Offset for every tile from the pairwise registration results, using a maximum
 * spanning tree so that each tile is placed through its strongest chain of matches. Neighbor pairs
 * are collected from each tile's edges and sorted by quality. They are then taken from highest to
 * lowest quality, and the nullable ClassNumber on the tiles serves as the group label that
 * prevents cycles. A walk from tile [0, 0] over the chosen pairs then passes offsets outward, and
 * each Offset is finally clamped to the limit set by Init. Init must run first, and Optimize
 * overwrites both ClassNumber and Offset on the tiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.Lib.Logging;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Optimization algo based on minimum spanning tree algorithm
    /// </summary>
    public class MinimumSpanningTreeOptimization : ITilePositionOptimization
    {
        /// <summary>
        /// Keeps the default (0, 0) until Init is called, and in that state every tile offset is
        /// clamped to zero.
        /// </summary>
        private Size _maxOffset;

        /// <summary>
        /// Init the optimization algorithm. Set the maximum allowed offset.
        /// </summary>
        public void Init(Size maxOffset)
        {
            _maxOffset = maxOffset;
        }


        /// <summary>
        /// Clamps each component to the range from minus to plus _maxOffset on its own. Example:
        /// with a limit of (10, 8), the offset (15, -9) becomes (10, -8).
        /// </summary>
        private Size LimitOffsetIfNeeded(int offsetX, int offsetY)
        {
            Size output = new Size(offsetX, offsetY);

            if (offsetX > _maxOffset.Width)
            {
                // The message prints output.Width before it is overwritten, so it shows the value
                // before clipping.
                SVLogger.Info($"Stitching > optimizer: Offset width is to big {output.Width}. Clipped to {_maxOffset.Width}");
                output.Width = _maxOffset.Width;
            }

            if (offsetX < -_maxOffset.Width)
            {
                SVLogger.Info($"Stitching > optimizer: Offset width is to big {output.Width}. Clipped to {-_maxOffset.Width}");
                output.Width = -_maxOffset.Width;
            }

            if (offsetY > _maxOffset.Height)
            {
                SVLogger.Info($"Stitching > optimizer: Offset height is to big {output.Height}. Clipped to {_maxOffset.Height}");
                output.Height = _maxOffset.Height;
            }

            if (offsetY < -_maxOffset.Height)
            {
                SVLogger.Info($"Stitching > optimizer: Offset height is to big {output.Height}. Clipped to {-_maxOffset.Height}");
                output.Height = -_maxOffset.Height;
            }


            return output;
        }

        /// <summary>
        /// Optimize
        /// </summary>
        public void Optimize(Tile[,] tileMatrix)
        { 
            List<KeyValuePair<Tile, Tile>> allEdgesList = new List<KeyValuePair<Tile, Tile>>();
            List<KeyValuePair<Tile, Tile>> spanningTreeList = new List<KeyValuePair<Tile, Tile>>();

            int matrixWidth = tileMatrix.GetLength(0);
            int matrixHeight = tileMatrix.GetLength(1);

            // A matrix with zero tiles or one tile has no pairs to optimize, so all offsets are
            // left unchanged.
            if (matrixWidth * matrixHeight <= 1)
            {
                return;
            }


            for (int y = 0; y < matrixHeight; y++)
            {
                for (int x = 0; x < matrixWidth; x++)
                {
                    Tile tile = tileMatrix[x, y];

                    // A Top, Left, Bottom or Right key is trusted to point inside the matrix. An
                    // edge on a border side would index outside the array.
                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                    {
                        // When both tiles hold the shared edge, the same adjacency is added twice,
                        // once from each side.
                        allEdgesList.Add(new KeyValuePair<Tile, Tile>(tile, tileMatrix[x, y - 1]));
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        allEdgesList.Add(new KeyValuePair<Tile, Tile>(tile, tileMatrix[x - 1, y]));
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Bottom))
                    {
                        allEdgesList.Add(new KeyValuePair<Tile, Tile>(tile, tileMatrix[x, y + 1]));
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Right))
                    {
                        allEdgesList.Add(new KeyValuePair<Tile, Tile>(tile, tileMatrix[x + 1, y]));
                    }
                }
            }

            // Sorted by ascending quality so that the loop below, which runs from the end of the
            // list, considers the best matches first.
            allEdgesList = allEdgesList.OrderBy(x => x.Key.GetEdge(x.Value).RegistrationResult.Quality).ToList();


            //---------------------------------------
            int classCnt = 0;

            for (int i = allEdgesList.Count() - 1; i > 0; i--)
            {
                // All tiles are connected
                if (allEdgesList.All(x => x.Key.ClassNumber == 0 && x.Value.ClassNumber == 0))
                {
                    break;
                }

                // Klasse ist bereits ausgelesen
                if (allEdgesList[i].Value.ClassNumber != null && allEdgesList[i].Key.ClassNumber != null && allEdgesList[i].Value.ClassNumber == allEdgesList[i].Key.ClassNumber)
                {
                    continue;
                }


                // Klasse hat noch einen nachbarn den wir nicht kennen
                int? minCommonClass = 0;
                int? maxCommonClass = 0;
                // Two different groups are joined. Example: classes 2 and 5 both become 2, the
                // pair joins the tree, and every tile in the list that still has 5 is relabeled to
                // 2.
                if (allEdgesList[i].Value.ClassNumber != null && allEdgesList[i].Key.ClassNumber != null)
                {
                    minCommonClass = (allEdgesList[i].Value.ClassNumber >= allEdgesList[i].Key.ClassNumber) ? allEdgesList[i].Key.ClassNumber.Value : allEdgesList[i].Value.ClassNumber.Value;
                    maxCommonClass = (allEdgesList[i].Value.ClassNumber <= allEdgesList[i].Key.ClassNumber) ? allEdgesList[i].Key.ClassNumber.Value : allEdgesList[i].Value.ClassNumber.Value;

                    allEdgesList[i].Value.ClassNumber = minCommonClass;
                    allEdgesList[i].Key.ClassNumber = minCommonClass;
                    spanningTreeList.Add(allEdgesList[i]);

                    foreach (var elem in allEdgesList)
                    {
                        if (elem.Key.ClassNumber == maxCommonClass)
                        {
                            elem.Key.ClassNumber = minCommonClass;
                        }

                        if (elem.Value.ClassNumber == maxCommonClass)
                        {
                            elem.Value.ClassNumber = minCommonClass;
                        }
                    }

                    continue;
                }

                // Wir haben 2 lose kanten
                if (allEdgesList[i].Value.ClassNumber == null && allEdgesList[i].Key.ClassNumber == null)
                {
                    allEdgesList[i].Value.ClassNumber = classCnt;
                    allEdgesList[i].Key.ClassNumber = classCnt;
                    spanningTreeList.Add(allEdgesList[i]);
                    classCnt++;
                    continue;
                }


                //Wir haben eine Klasse und eine lose Kante
                if (allEdgesList[i].Value.ClassNumber != null)
                {
                    allEdgesList[i].Key.ClassNumber = allEdgesList[i].Value.ClassNumber;
                    spanningTreeList.Add(allEdgesList[i]);
                }
                else
                {
                    allEdgesList[i].Value.ClassNumber = allEdgesList[i].Key.ClassNumber;
                    spanningTreeList.Add(allEdgesList[i]);
                }

            }


            // Optimize positions
            List<Tile> toVisitList = new List<Tile>();
            // Offsets spread out from tile [0, 0]. Tiles that no tree pair connects to it are
            // never visited and keep their previous Offset.
            toVisitList.Add(tileMatrix[0, 0]);

            while (toVisitList.Count() > 0)
            {
                Tile currentTile = toVisitList.ElementAt(0);

                var currentEdgeConnections = new List<KeyValuePair<Tile, Tile>>();
                // Collects the tree pairs that touch the current tile, whether the tile is their
                // Key or their Value.
                foreach (var elem in spanningTreeList)
                {
                    if (elem.Key == currentTile)
                    {
                        currentEdgeConnections.Add(elem);
                    }

                    if (elem.Value == currentTile)
                    {
                        currentEdgeConnections.Add(elem);
                    }
                }

                foreach (var elem in currentEdgeConnections)
                {
                    Edge currentEdge = null;

                    int displacementX = 0;
                    int displacementY = 0;

                    //Nachbar links
                    if (elem.Key == currentTile)
                    {
                        currentEdge = currentTile.GetEdge(elem.Value);
                        int neighborTileX, neighborTileY;
                        Tile.TileXYFromId(currentEdge.ImageId, tileMatrix.GetLength(0), out neighborTileX, out neighborTileY);

                        // The neighbor's offset is the current offset minus the registration
                        // offset. Example: a current Offset of (3, 1) and a registration offset of
                        // (5, -2) give (-2, 3).
                        displacementX = -currentEdge.RegistrationResult.Offset.Width + currentTile.Offset.Width;
                        displacementY = -currentEdge.RegistrationResult.Offset.Height + currentTile.Offset.Height;

                        elem.Value.Offset = new Size(displacementX, displacementY);
                        // Removing the pair from the tree means that, when the neighbor is
                        // visited, the pair is not used again to overwrite the current tile.
                        spanningTreeList.Remove(elem);
                    }
                    else
                    {
                        // This branch queues Key when the current tile is Value. When the current
                        // tile is Key, its neighbor is queued by the else of the Value test below.
                        toVisitList.Add(elem.Key);
                    }

                    //Nachbar rechts
                    if (elem.Value == currentTile)
                    {
                        currentEdge = currentTile.GetEdge(elem.Key);
                        int neighborTileX, neighborTileY;
                        Tile.TileXYFromId(currentEdge.ImageId, tileMatrix.GetLength(0), out neighborTileX, out neighborTileY);

                        // Here the edge is taken from the current tile toward Key, so the
                        // registration offset is added instead of subtracted.
                        displacementX = currentEdge.RegistrationResult.Offset.Width + currentTile.Offset.Width;
                        displacementY = currentEdge.RegistrationResult.Offset.Height + currentTile.Offset.Height;

                        elem.Key.Offset = new Size(displacementX, displacementY);
                        spanningTreeList.Remove(elem);
                    }
                    else
                    {
                        toVisitList.Add(elem.Value);
                    }
                }

                // Removing the current tile from the front gives breadth-first order.
                toVisitList.Remove(currentTile);
            }

            //limit offsets if needed
            for (int y = 0; y < matrixHeight; y++)
            {
                for (int x = 0; x < matrixWidth; x++)
                {
                    Tile tile = tileMatrix[x, y];
                    // Clamping happens after the whole walk, so neighbors are positioned from
                    // unclamped offsets and only the final values are limited.
                    tile.Offset = LimitOffsetIfNeeded(tile.Offset.Width, tile.Offset.Height);
                    SVLogger.Debug(String.Format("Stitching > optimizer: Tile ({0},{1}), GlobalPos ({2},{3}), GlobalOffset ({4},{5})", x, y, tile.Position.X, tile.Position.Y, tile.Offset.Width, tile.Offset.Height));
                }
            }

        }
    }
}
