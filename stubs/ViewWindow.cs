// Stand-in for the ViewWindow display control for HALCON (a renderer): a plain window that
// shows an image 1:1 from the top-left and draws regions over it as their outlines. The left
// mouse button paints a round brush, which SetROI hands back as a region.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using HalconDotNet;
using ViewWindow.Model;

namespace ViewWindow
{
    public class HWindow_Final : PictureBox
    {
        Bitmap canvas = new Bitmap(1600, 1200);
        HRegion painted = new HRegion();

        public bool DrawModel;

        // The window's ROI model; here the window itself.
        public HWindow_Final viewWindow => this;

        public HWindow_Final()
        {
            Image = canvas;
            MouseDown += PaintBrush;
            MouseMove += PaintBrush;
        }

        void PaintBrush(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            HRegion brush = new HRegion();
            brush.GenCircle(e.Y, e.X, 10);
            if (!painted.IsInitialized()) painted.pixels = new HashSet<long>();
            painted.pixels.UnionWith(brush.pixels);
            DispObj(brush, "red");
        }

        public void HobjectToHimage(HObject image)
        {
            Image = canvas = new Bitmap(((HImage)image).bitmap);
        }

        // Draws the outline of the region: its pixels that have a neighbour outside it.
        public void DispObj(HObject obj, string color)
        {
            HRegion region = (HRegion)obj;
            Color drawColor = Color.FromName(color);
            foreach (long key in region.pixels)
            {
                int r = (int)(key >> 32), c = (int)key;
                if (r >= 0 && c >= 0 && r < canvas.Height && c < canvas.Width &&
                    !(region.Contains(r - 1, c) && region.Contains(r + 1, c) && region.Contains(r, c - 1) && region.Contains(r, c + 1)))
                    canvas.SetPixel(c, r, drawColor);
            }
            Invalidate();
        }

        public HRegion SetROI(HRegion region)
        {
            HRegion result = region.IsInitialized() ? region : new HRegion { pixels = new HashSet<long>() };
            if (painted.IsInitialized()) result = result.Union2(painted);
            painted = new HRegion();
            DispObj(result, "red");
            return result;
        }

        public void genRect1(double row1, double column1, double row2, double column2, ref List<ROI> rois) =>
            Add(rois, region => region.GenRectangle1(row1, column1, row2, column2));

        public void genRect2(double row, double column, double phi, double length1, double length2, ref List<ROI> rois) =>
            Add(rois, region => region.GenRectangle2(row, column, phi, length1, length2));

        public void genEllipse(double row, double column, double phi, double radius1, double radius2, ref List<ROI> rois) =>
            Add(rois, region => region.GenEllipse(row, column, phi, radius1, radius2));

        public void genCircle(double row, double column, double radius, ref List<ROI> rois) =>
            Add(rois, region => region.GenCircle(row, column, radius));

        // Generates the shape, shows it and appends it to the list as an ROI.
        void Add(List<ROI> rois, System.Action<HRegion> gen)
        {
            HRegion region = new HRegion();
            gen(region);
            DispObj(region, "blue");
            rois.Add(new ROI { region = region });
        }
    }
}

namespace ViewWindow.Model
{
    public class ROI
    {
        internal HRegion region;

        public HRegion getRegion() => region;
    }
}
