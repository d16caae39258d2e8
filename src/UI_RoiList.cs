using System;
using System.Drawing;
using System.Windows.Forms;
using ViewWindow;
using ZenviNo.Pojo;

namespace ZenviNo
{
    /// <summary>
    /// The panel of an ROI集合 tool: the link, the image with the shapes, the grid of rows, the
    /// concern for new rows and a button for each shape, for painting and for a run.
    /// </summary>
    public class UI_RoiList : Form
    {
        public static UI_RoiList Instance;
        internal LinkControls linkControls1 = new LinkControls { Dock = DockStyle.Top, ReadOnly = true };
        internal DataGridView dataGridView1 = new DataGridView { Dock = DockStyle.Bottom, Height = 200, AllowUserToAddRows = false };
        internal HWindow_Final hWindow_Final1 = new HWindow_Final { Dock = DockStyle.Fill };
        internal ToolStrip toolStrip = new ToolStrip();
        internal ToolStripComboBox concernBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        ROIlist tool;

        public UI_RoiList()
        {
            Instance = this;
            Text = "ROI集合";
            Size = new Size(1000, 800);
            // The panel opens over the main image window, beside the job tree.
            StartPosition = FormStartPosition.Manual;
            Location = new Point(230, 60);
            concernBox.Items.AddRange(Enum.GetNames(typeof(ROIlist.Concern)));
            concernBox.SelectedIndexChanged += (s, e) => tool.concern = (ROIlist.Concern)concernBox.SelectedIndex;
            toolStrip.Items.Add(concernBox);
            AddShape("Rectangle1", "Rec1", 200, 200, 600, 800, 0);
            AddShape("Rectangle2", "Rec2", 100, 100, 160, 120, 0);
            AddShape("Ellipse", "Ell", 200, 200, 200, 100, 0);
            AddShape("Circle", "Cle", 200, 200, 100, 0, 0);
            toolStrip.Items.Add("涂抹", null, (s, e) => tool.Drawregionm());
            toolStrip.Items.Add("运行", null, (s, e) => tool.ExeModule());
            // An edit reaches the row; the panel then reloads, so LoadFrom rebuilds the shapes on the image.
            dataGridView1.CellValueChanged += (s, e) => BeginInvoke((Action)(() => Open(tool)));
            Controls.AddRange(new Control[] { hWindow_Final1, dataGridView1, linkControls1, toolStrip });
        }

        // The button adds the default shape and a row with the same values, so rows and shapes stay aligned.
        void AddShape(string actionType, string datatype, double x, double y, double length1, double length2, double phi) =>
            toolStrip.Items.Add(actionType, null, (s, e) =>
            {
                tool.DrawSearchRegion(actionType);
                tool.setROIdata.Add(new ROIdata(datatype, dataGridView1.Rows.Count + 1, tool.concern.ToString(), x, y, length1, length2, phi));
                LoadVariable(1);
            });

        /// <summary>Shows the panel on the tool's image, shapes and rows.</summary>
        internal void Open(ROIlist roiList)
        {
            tool = roiList;
            linkControls1.Text = tool.Linkstring;
            concernBox.SelectedIndex = (int)tool.concern;
            Show();
            tool.Getimage();
            tool.LoadFrom();
        }

        /// <summary>Reloads the grid from the tool's rows.</summary>
        internal void LoadVariable(int mode)
        {
            dataGridView1.DataSource = null;
            dataGridView1.DataSource = tool.setROIdata;
            // Mono binds a plain list read-only.
            foreach (DataGridViewColumn column in dataGridView1.Columns) column.ReadOnly = false;
        }

        // Closing only hides the panel, so the next job run draws on the main window.
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }

    /// <summary>The link box: the output that the tool takes, and its type.</summary>
    public class LinkControls : TextBox
    {
        public DataType DataType = DataType.HImage;
    }
}
