/*
 * Each test builds a fresh main window with Start, clicks its buttons and the ROI panel's buttons,
 * then checks the tool's rows and regions and the outputs it publishes to the job. The expected
 * areas are pixel counts worked out to match the inclusive pixel grids of the region code. The
 * panel, job and tool properties are read again on each use, so they follow the newest window and
 * its selected job.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HalconDotNet;
using Xunit;
using ZenviNo;
using ZenviNo.Pojo;

// Each test starts the main window as Program.Main does and clicks through it.
public class JobTests
{
    UI_Tool window;
    UI_RoiList panel => UI_RoiList.Instance;
    Cthread job => Cthread.FindJobByName(window.jobView.SelectedNode.Text);
    ROIlist tool => (ROIlist)job.tools.Last();

    void Start(bool withImage = true)
    {
        string file = Path.Combine(Path.GetTempPath(), "roilist-test.png");
        new Bitmap(1000, 700).Save(file);
        // Each Start adds a job named after the count of jobs already in the static list, so the
        // selected node's text still finds the new job.
        window = new UI_Tool(withImage ? new HImage(file) : null);
    }

    static void Click(ToolStrip strip, string text) => strip.Items.Cast<ToolStripItem>().First(item => item.Text == text).PerformClick();

    /// <summary>
    /// Counts the points (r, c) with 0 &lt;= r &lt; rows and 0 &lt;= c &lt; columns for which
    /// inside holds.
    /// </summary>
    static int Count(int rows, int columns, Func<int, int, bool> inside) =>
        Enumerable.Range(0, rows).Sum(r => Enumerable.Range(0, columns).Count(c => inside(r, c)));

    // Rectangle1's default is rows 200..600 and columns 200..800; Circle's is r = 100 at (200, 200).
    static readonly int Rect = 401 * 601;
    /// <summary>
    /// The circle at (200, 200) with radius 100 reaches no further than row and column 300, so a
    /// 301 by 301 grid holds all of it.
    /// </summary>
    static readonly int Circle = Count(301, 301, (r, c) => (r - 200) * (r - 200) + (c - 200) * (c - 200) <= 10000);
    /// <summary>
    /// Only the quarter of the circle with row and column at least 200 lies inside the rectangle.
    /// </summary>
    static readonly int Overlap = Count(301, 301, (r, c) => r >= 200 && c >= 200 && (r - 200) * (r - 200) + (c - 200) * (c - 200) <= 10000);

    // A rectangle, then a circle taken away from it.
    void AddRectMinusCircle()
    {
        Click(window.toolStrip, "添加ROI集合");
        Click(panel.toolStrip, "Rectangle1");
        // Rows added after this take concern index 1, which makes the circle row subtract, as Rect
        // - Overlap in the run tests shows.
        panel.concernBox.SelectedIndex = 1;
        Click(panel.toolStrip, "Circle");
    }

    /// <summary>
    /// Throws when the tool has not published its region.
    /// </summary>
    int Published() => ((HRegion)job.outputs[tool.ModuleParam.ModuleName + ".矩阵区域"].value).Area;

    [Fact]
    public void StartSelectsTheJobWithItsImage()
    {
        Start();
        Assert.IsType<HImage>(job.GetOutPutParamByName(job.GetoneImage(), DataType.HImage));
        Assert.Equal(new Size(1000, 700), window.hwc_imageWindow.Image.Size);
    }

    [Fact]
    public void AddingAToolLinksTheImageAndOpensThePanel()
    {
        Start();
        Click(window.toolStrip, "添加ROI集合");
        // The module name is the display name followed by 0, the number of tools the job held
        // before this one.
        Assert.Equal("ROI集合0", window.jobView.SelectedNode.Nodes[0].Text);
        Assert.Equal(job.GetoneImage(), panel.linkControls1.Text);
        Assert.NotNull(tool.inputImage);
        Assert.True(panel.Visible);
    }

    [Fact]
    public void ShapeButtonsAddAlignedShapesAndRows()
    {
        Start();
        Click(window.toolStrip, "添加ROI集合");
        foreach (string shape in new[] { "Rectangle1", "Rectangle2", "Ellipse", "Circle" }) Click(panel.toolStrip, shape);
        Assert.Equal(new[] { "Rec1", "Rec2", "Ell", "Cle" }, tool.setROIdata.Select(row => row.Datatype));
        Assert.Equal(new[] { 1, 2, 3, 4 }, tool.setROIdata.Select(row => row.Index));
        int[] drawn = tool.L_regions.Select(roi => roi.getRegion().Area).ToArray();
        tool.LoadFrom();
        Assert.Equal(drawn, tool.L_regions.Select(roi => roi.getRegion().Area));
        Assert.Equal(4, panel.dataGridView1.Rows.Count);
    }

    [Fact]
    public void PaintingAddsOneDaubRowAndKeepsTheRegion()
    {
        Start();
        Click(window.toolStrip, "添加ROI集合");
        MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
        // The brush is a circle of radius 10 at row 300, column 300; the second one at column 500
        // has the same shape and does not overlap, so the area doubles.
        mouseDown.Invoke(panel.hWindow_Final1, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 300, 300, 0) });
        Click(panel.toolStrip, "涂抹");
        int first = tool.final_region.Area;
        mouseDown.Invoke(panel.hWindow_Final1, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 500, 300, 0) });
        Click(panel.toolStrip, "涂抹");
        Assert.Equal(new[] { "Daub" }, tool.setROIdata.Select(row => row.Datatype));
        Assert.True(first > 0);
        Assert.Equal(2 * first, tool.final_region.Area);
    }

    [Fact]
    public void AGridEditRebuildsTheShape()
    {
        Start();
        Click(window.toolStrip, "添加ROI集合");
        Click(panel.toolStrip, "Rectangle1");
        panel.dataGridView1.Rows[0].Cells["X_code"].Value = 300.0;
        // The edit handler reloads the panel through BeginInvoke, so the queued reload has to run
        // first. Setting X_code to 300 moves the first row to 300, giving 301 rows by 601 columns.
        Application.DoEvents();
        Assert.Equal(301 * 601, tool.L_regions[0].getRegion().Area);
        Assert.Single(tool.L_regions);
    }

    [Fact]
    public void APanelRunPublishesTheMergedRegion()
    {
        Start();
        AddRectMinusCircle();
        Click(panel.toolStrip, "运行");
        Assert.Equal(Rect - Overlap, Published());
        Assert.Equal(true, job.outputs[tool.ModuleParam.ModuleName + ".模块运行状态"].value);
        Assert.Equal(2, job.ResultsDic[tool.ModuleParam.ModuleName].Count);
    }

    [Fact]
    public void AJobRunWithThePanelClosedDrawsOnTheMainWindow()
    {
        Start();
        AddRectMinusCircle();
        // Closing only hides the panel.
        panel.Close();
        Click(window.toolStrip, "运行流程");
        Assert.Equal(Rect - Overlap, Published());
        // GetPixel takes (x, y), so this is row 600, column 500, which lies on the rectangle's
        // bottom outline and outside the circle.
        Assert.Equal(Color.Yellow.ToArgb(), ((Bitmap)window.hwc_imageWindow.Image).GetPixel(500, 600).ToArgb());
    }

    [Fact]
    public void EachConcernGivesItsSetOperationAndAnUnknownOneIsLeftOut()
    {
        Start();
        AddRectMinusCircle();
        // Union adds the part of the circle outside the rectangle. Symmetric difference removes
        // the overlap from both shapes. The unknown concern leaves only the rectangle.
        foreach (var (concern, area) in new[] { ("合并", Rect + Circle - Overlap), ("交差", Rect - Overlap), ("交集", Overlap), ("对称差", Rect + Circle - 2 * Overlap), ("其他", Rect) })
        {
            tool.setROIdata[1].Concern = concern;
            Assert.True(tool.ExeModule());
            Assert.Equal(area, Published());
        }
    }

    [Fact]
    public void AJobWithNoImageFailsTheRun()
    {
        Start(withImage: false);
        Click(window.toolStrip, "添加ROI集合");
        Assert.False(tool.ExeModule());
        Assert.Contains("输入图像有误", UI_Out.M_instance.Text);
        // A linked image object that holds no image fails the run too, and publishes nothing.
        job.outputs[job.GetoneImage()] = (DataType.HImage.ToString(), new HImage());
        Assert.False(tool.ExeModule());
        Assert.False(job.outputs.ContainsKey(tool.ModuleParam.ModuleName + ".模块运行状态"));
    }
}
