// Replacement for the Gamelogic grid library, which can't be had here: only the members that
// src/ and the start call, written from those callers. Points are axial: East (1, 0) and
// NorthEast (0, 1).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic.Grids
{
    public readonly record struct PointyHexPoint(int X, int Y)
    {
        public static readonly PointyHexPoint East = new PointyHexPoint(1, 0);
        public static readonly PointyHexPoint NorthEast = new PointyHexPoint(0, 1);
        public static readonly PointyHexPoint NorthWest = new PointyHexPoint(-1, 1);
        public static readonly PointyHexPoint West = new PointyHexPoint(-1, 0);
        public static readonly PointyHexPoint SouthWest = new PointyHexPoint(0, -1);
        public static readonly PointyHexPoint SouthEast = new PointyHexPoint(1, -1);

        public static PointyHexPoint operator +(PointyHexPoint p, PointyHexPoint q)
        {
            return new PointyHexPoint(p.X + q.X, p.Y + q.Y);
        }

        public static PointyHexPoint operator -(PointyHexPoint p)
        {
            return new PointyHexPoint(-p.X, -p.Y);
        }

        public static PointyHexPoint operator *(PointyHexPoint p, int n)
        {
            return new PointyHexPoint(p.X * n, p.Y * n);
        }

        /// <summary>
        /// One step anticlockwise: East becomes NorthEast.
        /// </summary>
        public PointyHexPoint Rotate60()
        {
            return new PointyHexPoint(-Y, X + Y);
        }

        /// <summary>
        /// One step clockwise: East becomes SouthEast.
        /// </summary>
        public PointyHexPoint Rotate300()
        {
            return new PointyHexPoint(X + Y, -X);
        }
    }

    /// <summary>
    /// The cells of one shape, enumerated top row (highest Y) first, X rising in a row.
    /// </summary>
    public class PointyHexGrid<TCell> : IEnumerable<PointyHexPoint>
    {
        private readonly List<PointyHexPoint> points;
        private readonly Dictionary<PointyHexPoint, TCell> cells = new Dictionary<PointyHexPoint, TCell>();

        public PointyHexGrid(IEnumerable<PointyHexPoint> shape)
        {
            points = shape.OrderByDescending(point => point.Y).ThenBy(point => point.X).ToList();
            foreach (var point in points)
                cells[point] = default(TCell);
        }

        public static PointyHexGrid<TCell> Hexagon(int radius)
        {
            var range = Enumerable.Range(-radius, 2 * radius + 1);
            return new PointyHexGrid<TCell>(
                from x in range from y in range where System.Math.Abs(x + y) <= radius select new PointyHexPoint(x, y));
        }

        public static PointyHexGrid<TCell> Row(int length)
        {
            return new PointyHexGrid<TCell>(Enumerable.Range(0, length).Select(x => new PointyHexPoint(x, 0)));
        }

        public TCell this[PointyHexPoint point]
        {
            get { return cells[point]; }
            set { cells[point] = value; }
        }

        public bool Contains(PointyHexPoint point)
        {
            return cells.ContainsKey(point);
        }

        public IEnumerable<TCell> Values
        {
            get { return points.Select(point => cells[point]); }
        }

        /// <summary>
        /// The same points and cells, typed as TNewCell.
        /// </summary>
        public PointyHexGrid<TNewCell> CastValues<TNewCell, TPoint>()
        {
            var grid = new PointyHexGrid<TNewCell>(points);
            foreach (var point in points)
                grid[point] = (TNewCell) (object) cells[point];
            return grid;
        }

        public IEnumerator<PointyHexPoint> GetEnumerator()
        {
            return points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IMap3D<TPoint>
    {
        Vector3 this[TPoint point] { get; }
    }

    /// <summary>
    /// The centre of each cell, one unit apart: East to the right, NorthEast at 60 degrees.
    /// </summary>
    public class PointyHexMap : IMap3D<PointyHexPoint>
    {
        public Vector3 this[PointyHexPoint point]
        {
            get { return new Vector3(point.X + point.Y * 0.5f, point.Y * 0.8660254f, 0); }
        }
    }

    /// <summary>
    /// A grid of cells in the scene; the start builds it and then calls InitGrid.
    /// </summary>
    public class GridBehaviour<TPoint> : GLMonoBehaviour
    {
        public PointyHexGrid<SpriteCell> Grid { get; set; }

        public IMap3D<TPoint> Map { get; set; }

        public virtual void InitGrid() { }
    }

    public class SpriteCell : GLMonoBehaviour
    {
        protected int frameIndex;

        /// <summary>
        /// The frame the cell's sprite shows.
        /// </summary>
        public int Frame { get; private set; }

        public int FrameIndex
        {
            get { return frameIndex; }
            set
            {
                frameIndex = value;
                __UpdatePresentation(true);
            }
        }

        public virtual void __UpdatePresentation(bool forceUpdate)
        {
            Frame = frameIndex;
        }
    }
}
