// Stand-in for HALCON's .NET interface (HalconDotNet), which needs a licensed native runtime.
// Only the members that the program calls: an image read from a file, and regions held as
// sets of pixels (row, column) with the real shape and set operations.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace HalconDotNet
{
    public class HObject
    {
        public virtual bool IsInitialized() => false;
    }

    public class HImage : HObject
    {
        internal Bitmap bitmap;

        // An image object that holds no image yet.
        public HImage() { }

        public HImage(string fileName) => bitmap = new Bitmap(fileName);

        public HImage(HImage image) => bitmap = image.bitmap;

        public override bool IsInitialized() => bitmap != null;
    }

    public class HRegion : HObject
    {
        internal HashSet<long> pixels;

        public int Area => pixels.Count;

        public override bool IsInitialized() => pixels != null;

        internal static long Key(int row, int column) => ((long)row << 32) | (uint)column;

        internal bool Contains(int row, int column) => pixels.Contains(Key(row, column));

        // Takes every pixel of the box from (row1, column1) to (row2, column2) that lies inside.
        void Gen(double row1, double column1, double row2, double column2, Func<double, double, bool> inside)
        {
            pixels = new HashSet<long>();
            for (int r = (int)Math.Ceiling(row1); r <= row2; r++)
                for (int c = (int)Math.Ceiling(column1); c <= column2; c++)
                    if (inside(r, c)) pixels.Add(Key(r, c));
        }

        // Takes every pixel within extent of (row, column) whose coordinates (u, v) along and across
        // the axis at phi (radians, counter-clockwise) lie inside.
        void GenAround(double row, double column, double phi, double extent, Func<double, double, bool> inside) =>
            Gen(row - extent, column - extent, row + extent, column + extent, (r, c) =>
                inside((c - column) * Math.Cos(phi) - (r - row) * Math.Sin(phi), (c - column) * Math.Sin(phi) + (r - row) * Math.Cos(phi)));

        public void GenRectangle1(double row1, double column1, double row2, double column2) =>
            Gen(row1, column1, row2, column2, (r, c) => true);

        public void GenRectangle2(double row, double column, double phi, double length1, double length2) =>
            GenAround(row, column, phi, length1 + length2, (u, v) => Math.Abs(u) <= length1 && Math.Abs(v) <= length2);

        public void GenEllipse(double row, double column, double phi, double radius1, double radius2) =>
            GenAround(row, column, phi, radius1 + radius2, (u, v) => u * u / (radius1 * radius1) + v * v / (radius2 * radius2) <= 1);

        public void GenCircle(double row, double column, double radius) =>
            GenEllipse(row, column, 0, radius, radius);

        HRegion Op(HRegion region2, Action<HashSet<long>, HashSet<long>> op)
        {
            HRegion result = new HRegion { pixels = new HashSet<long>(pixels) };
            op(result.pixels, region2.pixels);
            return result;
        }

        public HRegion Union2(HRegion region2) => Op(region2, (a, b) => a.UnionWith(b));

        public HRegion Difference(HRegion sub) => Op(sub, (a, b) => a.ExceptWith(b));

        public HRegion Intersection(HRegion region2) => Op(region2, (a, b) => a.IntersectWith(b));

        public HRegion SymmDifference(HRegion region2) => Op(region2, (a, b) => a.SymmetricExceptWith(b));

        public HRegion Clone() => Op(this, (a, b) => { });
    }
}
