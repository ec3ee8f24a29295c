using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// One grid position of the stitching: its nominal position, the offset found by the position
    /// optimization and one edge per neighbour, each holding the strip of this tile's image that
    /// overlaps the neighbour at its nominal position.
    /// </summary>
    public class Tile : IDisposable
    {
        public enum eTileNeighbor
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public Tile(int id, Point nominalPos)
        {
            ImageId = id;
            Position = nominalPos;
            Edges = new Dictionary<eTileNeighbor, Edge>();
        }

        public int ImageId { get; private set; }

        /// <summary>
        /// Nominal position of the tile in the stitched image.
        /// </summary>
        public Point Position { get; private set; }

        /// <summary>
        /// Size of the tile image.
        /// </summary>
        public Size Size { get; private set; }

        /// <summary>
        /// Shift of the tile against its nominal position, set by the position optimization.
        /// </summary>
        public Size Offset { get; set; }

        /// <summary>
        /// Class of the tile while the minimum spanning tree is built; null before.
        /// </summary>
        public int? ClassNumber { get; set; }

        public Dictionary<eTileNeighbor, Edge> Edges { get; private set; }

        public void AddEgde(eTileNeighbor neighbor, Edge edge)
        {
            Edges[neighbor] = edge;
        }

        /// <summary>
        /// The edge of this tile that leads to the other tile, or null if they are no neighbours.
        /// </summary>
        public Edge GetEdge(Tile other)
        {
            return Edges.Values.FirstOrDefault(e => e.ImageId == other.ImageId);
        }

        /// <summary>
        /// Takes the tile image of channel ch; with prepareEdges each edge gets a copy of the strip
        /// that overlaps the neighbour's nominal area (same tile size assumed).
        /// </summary>
        public void SetChannelImages(IEnumerable<CSVImage> imgs, int ch, bool prepareEdges = true)
        {
            CSVImage img = imgs.ElementAt(ch);
            Size = new Size((int)img.GetWidth(), (int)img.GetHeight());
            if (!prepareEdges)
                return;
            foreach (Edge edge in Edges.Values)
            {
                var overlap = Rectangle.Intersect(new Rectangle(Position, Size), new Rectangle(edge.Position, Size));
                if (overlap.Width <= 0 || overlap.Height <= 0)
                    continue;
                overlap.Offset(-Position.X, -Position.Y);
                using (CSVImageROI roi = img.GetROI((uint)overlap.X, (uint)overlap.Y, (uint)overlap.Width, (uint)overlap.Height))
                {
                    if (edge.Image != null)
                        edge.Image.Dispose();
                    edge.Image = new CSVImage();
                    edge.Image.Create(roi);
                }
            }
        }

        public void Dispose()
        {
            foreach (Edge edge in Edges.Values)
                edge.Dispose();
        }

        public static int IdFromXY(int x, int y, int width)
        {
            return y * width + x;
        }

        public static void TileXYFromId(int id, int width, out int x, out int y)
        {
            x = id % width;
            y = id / width;
        }

        public static eTileNeighbor InverseNeighborTile(eTileNeighbor neighbor)
        {
            switch (neighbor)
            {
                case eTileNeighbor.Left:
                    return eTileNeighbor.Right;
                case eTileNeighbor.Right:
                    return eTileNeighbor.Left;
                case eTileNeighbor.Top:
                    return eTileNeighbor.Bottom;
                default:
                    return eTileNeighbor.Top;
            }
        }
    }
}
