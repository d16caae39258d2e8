using System.Drawing;
using System.Windows.Forms;
using HalconDotNet;
using ViewWindow;
using ZenviNo.Pojo;
using static ZenviNo.Cthread;

namespace ZenviNo
{
    /// <summary>The main window: the job tree, the main image window and the message panel.</summary>
    public class UI_Tool : Form
    {
        public static UI_Tool M_instance;
        internal TreeView jobView = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
        internal HWindow_Final hwc_imageWindow = new HWindow_Final { Dock = DockStyle.Fill };
        internal ToolStrip toolStrip = new ToolStrip();
        readonly HImage image;

        /// <summary>The image stands in for the job's acquisition step; without one the job has no image.</summary>
        public UI_Tool(HImage image)
        {
            M_instance = this;
            this.image = image;
            Text = "ROI集合";
            Size = new Size(1200, 800);
            Cthread job = new Cthread { jobName = "流程" + L_jobs.Count };
            L_jobs.Add(job);
            job.outputs["图像采集.输出图像"] = (DataType.HImage.ToString(), image);
            jobView.SelectedNode = jobView.Nodes.Add(job.jobName);
            // Only jobs are selected; a double-click on a tool reopens its panel.
            jobView.BeforeSelect += (s, e) => e.Cancel = e.Node.Parent != null;
            jobView.NodeMouseDoubleClick += (s, e) => { if (e.Node.Tag is ROIlist tool) UI_RoiList.Instance.Open(tool); };
            toolStrip.Items.Add("添加ROI集合", null, (s, e) => AddTool());
            toolStrip.Items.Add("运行流程", null, (s, e) => RunJob());
            Controls.AddRange(new Control[] { hwc_imageWindow, jobView, new UI_Out(), toolStrip });
            new UI_RoiList();
            RunJob();
        }

        void AddTool()
        {
            ROIlist tool = new ROIlist();
            FindJobByName(jobView.SelectedNode.Text).tools.Add(tool);
            jobView.SelectedNode.Nodes.Add(tool.ModuleParam.ModuleName).Tag = tool;
            jobView.SelectedNode.Expand();
            UI_RoiList.Instance.Open(tool);
        }

        /// <summary>Shows the job's image, then runs each of its tools.</summary>
        void RunJob()
        {
            if (image != null) hwc_imageWindow.HobjectToHimage(image);
            Solution.starfrom = true;
            foreach (ToolBase tool in FindJobByName(jobView.SelectedNode.Text).tools) tool.ExeModule();
            Solution.starfrom = false;
        }
    }

    /// <summary>The message panel.</summary>
    public class UI_Out : RichTextBox
    {
        public static UI_Out M_instance;

        public UI_Out()
        {
            M_instance = this;
            Dock = DockStyle.Bottom;
            ReadOnly = true;
        }

        public void OutputMsg(string msg, Color color)
        {
            SelectionStart = TextLength;
            SelectionColor = color;
            SelectedText = msg + "\n";
        }
    }
}
