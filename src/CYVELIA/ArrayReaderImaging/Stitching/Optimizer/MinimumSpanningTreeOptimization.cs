/*
 * Places the tiles of a grid relative to one another from their pairwise registrations. Optimize
 * collects every neighbour link recorded in the tiles' Edges and ranks the links by registration
 * quality. It greedily keeps the best links that join two different groups, tracking the groups in
 * each tile's ClassNumber, which stays set afterwards. It then walks the kept links outward from
 * tile [0,0], giving each tile it reaches its parent's Offset plus or minus the link's registered
 * offset, clamped by the limit stored in Init. Init must run first: with the default zero limit,
 * every computed offset is clamped to (0,0).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using CYVELIA.ArrayReaderImaging.Stitching.Registration;

namespace CYVELIA.ArrayReaderImaging.Stitching.Optimizer
{
    public class MinimumSpanningTreeOptimization : ITilePositionOptimization
    {
        /// <summary>
        /// Per-axis limit on the absolute value of a tile's Offset, applied in LimitOffsetIfNeeded.
        /// </summary>
        private Size _maxOffset;

        public void Init(Size maxOffset)
        {
            _maxOffset = maxOffset;
        }

        public void Optimize(Tile[,] tileMatrix)
        {
            // Dimension 0 is the column (x) and dimension 1 the row (y), matching the [x, y]
            // indexing used throughout.
            int maxX = tileMatrix.GetLength(0);
            int maxY = tileMatrix.GetLength(1);
            // A single tile or an empty grid has nothing to align, so offsets are left as they
            // are.
            if (maxX*maxY <= 1)
                return;

            List
                <Tuple<Tile, Tile>> graph = CreateGraph(tileMatrix, maxX, maxY);
            List
                <Tuple<Tile, Tile>> tree = CreateTree(graph);
            PerformStitching(tileMatrix, tree);
        }

        /// <summary>
        /// Adds one (tile, neighbour) pair per entry in each tile's Edges, so a link known from
        /// both sides appears twice, once in each direction. An Edges key that points outside the
        /// grid would index out of range.
        /// </summary>
        private List<Tuple<Tile, Tile>> CreateGraph(Tile[,] tileMatrix, int maxX, int maxY)
        {
            var graph = new List<Tuple<Tile, Tile>>();
            for (int y = 0; y < maxY; y++)
            {
                for (int x = 0; x < maxX; x++)
                {
                    Tile current = tileMatrix[x, y];
                    if (current.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                        graph.Add(new Tuple<Tile, Tile>(current, tileMatrix[x, y - 1]));
                    if (current.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                        graph.Add(new Tuple<Tile, Tile>(current, tileMatrix[x - 1, y]));
                    if (current.Edges.ContainsKey(Tile.eTileNeighbor.Bottom))
                        graph.Add(new Tuple<Tile, Tile>(current, tileMatrix[x, y + 1]));
                    if (current.Edges.ContainsKey(Tile.eTileNeighbor.Right))
                        graph.Add(new Tuple<Tile, Tile>(current, tileMatrix[x + 1, y]));
                }
            }
            return graph;
        }

        /// <summary>
        /// Kruskal-style selection: links are taken from highest to lowest quality, and a link is
        /// kept only when its two tiles are not already in the same group. A null ClassNumber means
        /// the tile is in no group yet, so tiles must arrive with ClassNumber cleared.
        /// </summary>
        private List<Tuple<Tile, Tile>> CreateTree(List<Tuple<Tile, Tile>> graph)
        {
            int lastClaseNumber = 0;
            //Result list
            var tree = new List<Tuple<Tile, Tile>>();
            //Sort graph by the quality of connection
            graph = graph.OrderBy(x => x.Item1.GetEdge(x.Item2).RegistrationResult.Quality).ToList();
            // The list is sorted ascending, so walking from the end visits the best links first.
            for (int i = graph.Count - 1; i > 0; i--)
            {
                //if all tiles belong to the same class then break, because the tree has been created
                if (graph.All(x => (x.Item1.ClassNumber == 0 && x.Item2.ClassNumber == 0)))
                    break;

                //find edge with maximum quality 
                //check for cycles - the classes for this edge should be different, 
                //in other hand, if it this class in not found add otherwise proceed to the next edge
                if ((!graph[i].Item1.ClassNumber.HasValue || !graph[i].Item2.ClassNumber.HasValue ||
                     graph[i].Item1.ClassNumber.Value != graph[i].Item2.ClassNumber.Value))
                {
                    //if both classes has position numbers, then merge them (referencing)
                    if (graph[i].Item1.ClassNumber.HasValue && graph[i].Item2.ClassNumber.HasValue)
                    {
                        // Merging keeps the smaller class number. Joining groups 2 and 0 gives
                        // from = 0 and to = 2; both tiles become 0, and the loop below relabels
                        // every tile of group 2 to 0. Group 0 is created first and survives every
                        // merge, so connected tiles end up in group 0, which is what the early
                        // exit checks.
                        int? from = graph[i].Item2.ClassNumber.Value < graph[i].Item1.ClassNumber.Value
                                        ? graph[i].Item2.ClassNumber.Value
                                        : graph[i].Item1.ClassNumber.Value;
                        int? to = graph[i].Item2.ClassNumber.Value > graph[i].Item1.ClassNumber.Value
                                      ? graph[i].Item2.ClassNumber.Value
                                      : graph[i].Item1.ClassNumber.Value;

                        graph[i].Item2.ClassNumber = from;
                        graph[i].Item1.ClassNumber = from;
                        tree.Add(graph[i]);


                        // Relabelling goes through the link list, so it reaches every tile that
                        // has at least one link.
                        foreach (var graphPos in graph)
                        {
                            if (graphPos.Item1.ClassNumber == to)
                                graphPos.Item1.ClassNumber = from;
                            if (graphPos.Item2.ClassNumber == to)
                                graphPos.Item2.ClassNumber = from;
                        }
                    }
                    //if both classes doesn't have defined position, then assign new position number
                    else if (!graph[i].Item2.ClassNumber.HasValue && !graph[i].Item1.ClassNumber.HasValue)
                    {
                        // Two ungrouped tiles start a new group, numbered 0, 1, 2 and so on in
                        // creation order.
                        graph[i].Item2.ClassNumber = lastClaseNumber;
                        graph[i].Item1.ClassNumber = lastClaseNumber;
                        tree.Add(graph[i]);
                        lastClaseNumber++;
                    }
                        //if first class is undefined then assign the numebr of second
                    else if (graph[i].Item2.ClassNumber.HasValue)
                    {
                        // The ungrouped tile joins the other tile's group, so no relabelling is
                        // needed.
                        graph[i].Item1.ClassNumber = graph[i].Item2.ClassNumber;
                        tree.Add(graph[i]);
                    }
                    else
                    {
                        graph[i].Item2.ClassNumber = graph[i].Item1.ClassNumber;
                        tree.Add(graph[i]);
                    }
                }
            }
            LogTree(tree);
            return tree;
        }

        /// <summary>
        /// Writes the kept links as ImageId pairs, such as "3&lt;--&gt;4, 4&lt;--&gt;5", to the
        /// debug log.
        /// </summary>
        private void LogTree(List<Tuple<Tile, Tile>> tree)
        {
            var str = new StringBuilder();
            foreach (Tuple<Tile, Tile> tuple in tree)
            {
                if (str.Length > 0)
                    str.Append(", ");
                str.Append(string.Format("{0}<-->{1}", tuple.Item1.ImageId, tuple.Item2.ImageId));
            }
            CYVELIA.Lib.Logging.SVLogger.Debug(string.Format("MinimumTreeSpanning, Tree: {0}", str));
        }

        /// <summary>
        /// Breadth-first walk from tile [0,0], which keeps its current Offset and serves as the
        /// reference. Each link is removed from tree once used, so a child never moves its parent
        /// back, and the caller's list loses every link reachable from [0,0]. Tiles that are not
        /// connected to [0,0] keep their previous Offset.
        /// </summary>
        private void PerformStitching(Tile[,] tileMatrix, List<Tuple<Tile, Tile>> tree)
        {
            List<Tile> workingList = new List<Tile> {tileMatrix[0, 0]};
            Tile current;
            var childsOfCurrent = new List<Tuple<Tile, Tile>>();
            while (workingList.Any())
            {
                current = workingList.ElementAt(0);
                // Links touching the current tile are gathered first because removing from tree
                // inside a foreach over tree would throw.
                childsOfCurrent.Clear();
                foreach (Tuple<Tile, Tile> tuple in tree)
                {
                    if (tuple.Item1 == current || tuple.Item2 == current)
                        childsOfCurrent.Add(tuple);
                }
                foreach (Tuple<Tile, Tile> tuple in childsOfCurrent)
                {
                    // When current is Item1, the partner is moved with the offset negated and is
                    // then queued by the second else. When current is Item2, the first else queues
                    // Item1 and the second block moves it with the offset unchanged.
                    if (tuple.Item1 == current)
                    {
                        MoveTile(current, tuple.Item2, true);
                        tree.Remove(tuple);
                    }
                    else
                        workingList.Add(tuple.Item1);
                    if (tuple.Item2 == current)
                    {
                        MoveTile(current, tuple.Item1, false);
                        tree.Remove(tuple);
                    }
                    else
                        workingList.Add(tuple.Item2);
                }
                workingList.Remove(current);
            }
        }

        /// <summary>
        /// The child's offset is the parent's offset plus or minus the edge's registered offset.
        /// Example: edge offset (10, -4), parent (100, 0), negated, gives a child offset of (90,
        /// 4), which is then clamped.
        /// </summary>
        private void MoveTile(Tile current, Tile child, bool negativeOffset)
        {
            Edge edge = current.GetEdge(child);
            int width = edge.RegistrationResult.Offset.Width;
            int height = edge.RegistrationResult.Offset.Height;
            if (negativeOffset)
            {
                width *= -1;
                height *= -1;
            }
            child.Offset = new Size(width + current.Offset.Width, height + current.Offset.Height);
            child.Offset = LimitOffsetIfNeeded(child.Offset.Width, child.Offset.Height);
        }

        /// <summary>
        /// Clamps each axis on its own to [-max, max]. With _maxOffset (50, 30), (90, 4) becomes
        /// (50, 4) and (-70, -40) becomes (-50, -30).
        /// </summary>
        private Size LimitOffsetIfNeeded(int offsetX, int offsetY)
        {
            var newOffset = new Size(offsetX, offsetY);

            if (offsetX > _maxOffset.Width)
                newOffset.Width = _maxOffset.Width;
            if (offsetX < -_maxOffset.Width)
                newOffset.Width = -_maxOffset.Width;

            if (offsetY > _maxOffset.Height)
                newOffset.Height = _maxOffset.Height;
            if (offsetY < -_maxOffset.Height)
                newOffset.Height = -_maxOffset.Height;

            return newOffset;
        }
    }
}
