/*
 * Keeps a list of region-of-interest shapes drawn over a linked image and combines them into one
 * region, which it publishes as the module output. Each ROIdata row in setROIdata records a
 * shape's type, geometry and combine operation. L_regions holds the drawn window shapes for the
 * non-"Daub" rows, in the same order, and final_region holds the single freehand region that every
 * "Daub" row shares. Getimage fetches the linked image and registers the module's result list with
 * the job, and LoadFrom and DrawSearchRegion fill L_regions through the editor window. ExeModule
 * then pairs each row with its region and folds them left to right, using each row's operation; it
 * returns false when the editor form instance is missing.
 */
using HalconDotNet;
using Kintai;
using ZenviNo;
using ZenviNo.Pojo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Tools;
using System.Tools.IO;
using System.Xml.Serialization;
using ViewWindow.Model;
using static ZenviNo.Cthread;
namespace ZenviNo
{
    /// <summary>
    /// One saved shape row, as shown in the editor grid: Datatype selects how LoadFrom rebuilds the
    /// shape ("Rec1", "Rec2", "Ell", "Cle" or "Daub"), and Concern selects how ExeModule merges it
    /// into the running result.
    /// </summary>
    [Serializable]
    public class ROIdata
    {
        string datatype;//矩阵区域类别
        int index;//索引
        string _concern;//矩阵交互
        /// <summary>
        /// The only constructor assigns every one of these fields, so these initial values are
        /// overwritten whenever a row is built through it.
        /// </summary>
        double x_code = 100;
        double y_code = 100; 
        double length1 = 200; 
        double length2 = 400;
        double phi = 0;
        bool _check = true;

        /// <summary>
        /// "Rec1" uses x, y, length1 and length2 and ignores phi, while "Cle" uses only x, y and
        /// length1 as its radius; "Daub" rows are created with -1 for every geometry value.
        /// </summary>
        public ROIdata(string roitype, int index, string concern, double x, double y, double length1, double length2, double phi, bool check = true)
        {
            Datatype = roitype;
            Index = index;
            X_code = x;
            Y_code = y;
            Phi = phi;
            Length1 = length1;
            Length2 = length2;
            Concern = concern;
            Check = check;
        }

        public int Index
        {
            get => index;
            set => index = value;
        }

        public double X_code
        {
            get => x_code;
            set => x_code = value;
        }

        public double Y_code
        {
            get => y_code;
            set => y_code = value;
        }

        public double Length1
        {
            get => length1;
            set => length1 = value;
        }

        public double Length2
        {
            get => length2;
            set => length2 = value;
        }

        public double Phi 
        {
            get => phi; 
            set => phi = value; 
        }

        public string Datatype
        {
            get => datatype;
            set => datatype = value;
        }

        public string Concern
        {
            get => _concern;
            set => _concern = value;
        }

        public bool Check
        {
            get => _check;
            set => _check = value;
        }
    }

    /// <summary>
    /// Binary serialization stores only the fields not marked NonSerialized, so the rows, the drawn
    /// shapes, final_region and the poses are kept, while the image, job handle and result lists
    /// come back null and are recreated on demand.
    /// </summary>
    [Serializable]
    [Category("模块列表")]//属性在PropertyGrid中的分类
    [DisplayName("ROI集合")]
    public class ROIlist : ToolBase
    {
        [NonSerialized]
       
        internal HImageEX inputImage=null;
        [NonSerialized]
        private Cthread unitCell;
        internal HRegion final_region = new HRegion();
        internal string Linkstring = string.Empty;
        internal string Linkstring0 = string.Empty;
        [NonSerialized]
        private object sender1 = new object();
        [NonSerialized]
        private object sender = new object();
        [NonSerialized]
       private CommonResult commonResult = new CommonResult();
        [NonSerialized]
        private List<CommonResult> ResultsList = new List<CommonResult>();

        /// <summary>
        /// Must stay aligned with setROIdata minus its "Daub" rows, because ExeModule indexes this
        /// list by row position less the number of "Daub" rows before it.
        /// </summary>
        internal List<ROI> L_regions = new List<ROI>();
        internal List<ROIdata> setROIdata = new List<ROIdata>();

        /// <summary>
        /// Defaults to the enum's zero member; its ToString() gives the member name, which is the
        /// same string that ExeModule's switch matches.
        /// </summary>
        internal Concern concern = new Concern();

        /// <summary>
        /// Parallel to setROIdata: entry i is the region for row i, rebuilt at the start of every
        /// ExeModule run.
        /// </summary>
        [NonSerialized]
        private List<HRegion> ModelHregion=new List<HRegion>();
        internal int Selectindex = 0;
        internal List<XYU> templatePose = new List<XYU>();

        internal List<XYU> L_result0 = new List<XYU>();
        internal XYU L_result1 = new XYU();

        internal XYU point1 = new XYU();
        #region 接口
        /// <summary>
        /// Reads the link of the job selected in the tree, shows it in the link control, loads the
        /// image and resets templatePose to a single pose at (0,0); any failure is only logged, so
        /// the object can still be created with empty links.
        /// </summary>
        public ROIlist()
        {
            try
            {
                Linkstring = FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).GetoneImage();
                UI_RoiList.Instance.linkControls1.Text = Linkstring;

                Getimage();
                XYU result = new XYU();

                templatePose.Clear();
                result.Point.X = 0;
                result.Point.Y = 0;

                templatePose.Add(result);

                HRegion hRegion = new HRegion();
                hRegion.GenCircle(50, 50, 30);
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
        }

        /// <summary>
        /// Only the first call, while final_region is missing or uninitialized, adds a "Daub" row,
        /// numbered one past the current grid row count, and refreshes the grid; later calls only
        /// hand the existing region back to the window for editing.
        /// </summary>
        internal void Drawregionm()
        {
            try
            {
                if (final_region == null || !final_region.IsInitialized())
                {
                    final_region = new HRegion();
                    ROIdata roi = new ROIdata("Daub", UI_RoiList.Instance.dataGridView1.Rows.Count + 1, concern.ToString(), -1, -1, -1, -1, -1);
                    if (setROIdata == null) setROIdata = new List<ROIdata>();
                    setROIdata.Add(roi);
                    UI_RoiList.Instance.LoadVariable(1);
                }
                // SetROI returns the region as edited in the window, and that returned object
                // replaces final_region.
                final_region = UI_RoiList.Instance.hWindow_Final1.SetROI(final_region);
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
        }

        /// <summary>
        /// Replaces templatePose with one copy of point1's position and angle, but only when
        /// L_result0 holds at least one result; otherwise the previous pose is kept.
        /// </summary>
        internal void DataUp()
        {
            if(L_result0.Count!=0)
            { 
            templatePose.Clear();
            XYU result = new XYU();
                result.Point.X = point1.Point.X;
                result.Point.Y = point1.Point.Y;
                result.U= point1.U;

            templatePose.Add(result);
        }
        }
        /// <summary>
        /// The job handle is fetched before the editor check, so when the form is missing unitCell
        /// is refreshed but sender and the result list are left unchanged.
        /// </summary>
        internal void Getimage()
        {
            try
            {
                unitCell = GetJob(); 

                if (UI_RoiList.Instance == null) return;
                DataType dataType = UI_RoiList.Instance.linkControls1.DataType;  
                sender = unitCell.GetOutPutParamByName(Linkstring, dataType);

                if (ResultsList == null) ResultsList = new List<CommonResult>();
                // When the module name is already registered, the list stored under it is cleared
                // in place instead of being replaced, so it can be a different object from
                // ResultsList until ExeModule stores ResultsList under that key.
                if (ResultsList.Count > 0) ResultsList.Clear();
                if (unitCell.ResultsDic == null) unitCell.ResultsDic = new Dictionary<string, List<CommonResult>>();
                if (!unitCell.ResultsDic.ContainsKey(ModuleParam.ModuleName))
                {
                    unitCell.ResultsDic.Add(ModuleParam.ModuleName, ResultsList);
                }
                else
                {
                    unitCell.ResultsDic[ModuleParam.ModuleName].Clear();
                }

                // The linked output has to be an HImage; any other type throws here and is logged,
                // and inputImage keeps its previous value.
                inputImage = HImageEX.Instance((HImage)sender);
                if (inputImage != null && inputImage.IsInitialized())
                {
                    if (UI_RoiList.Instance.Visible)
                    {
                        // The image is drawn only when the job that owns this module is the one
                        // selected in the tree, so running another job does not overwrite the open
                        // editor's image.
                        if (unitCell.jobName == FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).jobName)
                        {
                            UI_RoiList.Instance.hWindow_Final1.HobjectToHimage(inputImage);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the window shapes from the saved rows, but only when L_regions already holds
        /// shapes; with an empty list nothing is regenerated, though the grid is still reloaded at
        /// the end.
        /// </summary>
        internal void LoadFrom()
        {
            try
            {
                if (L_regions.Count != 0)
                {
                    L_regions.Clear();
                    for (int i = 0; i < setROIdata.Count; i++)
                    {
                        switch (setROIdata[i].Datatype)
                        {
                            case "Rec1":
                                // The gen calls append the new shape to L_regions through the ref
                                // argument, so shapes come back in row order after the clear
                                // above.
                                UI_RoiList.Instance.hWindow_Final1.viewWindow.genRect1(setROIdata[i].X_code, setROIdata[i].Y_code, setROIdata[i].Length1, setROIdata[i].Length2, ref L_regions);
                                break;
                            case "Rec2":
                                UI_RoiList.Instance.hWindow_Final1.viewWindow.genRect2(setROIdata[i].X_code, setROIdata[i].Y_code, setROIdata[i].Phi, setROIdata[i].Length1, setROIdata[i].Length2, ref L_regions);

                                break;
                            case "Ell":
                                UI_RoiList.Instance.hWindow_Final1.viewWindow.genEllipse(setROIdata[i].X_code, setROIdata[i].Y_code, setROIdata[i].Phi, setROIdata[i].Length1, setROIdata[i].Length2, ref L_regions);

                                break;
                            case "Cle":
                                UI_RoiList.Instance.hWindow_Final1.viewWindow.genCircle(setROIdata[i].X_code, setROIdata[i].Y_code, setROIdata[i].Length1, ref L_regions);

                                break;
                            // "Daub" rows add nothing to L_regions; the freehand region comes back
                            // through SetROI into final_region instead, and this keeps the i -
                            // daubRows mapping in ExeModule valid.
                            case "Daub":
                                final_region = UI_RoiList.Instance.hWindow_Final1.SetROI(final_region);

                                break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
            // Outside the try block, so the grid refresh runs even after a logged failure.
            UI_RoiList.Instance.LoadVariable(1);
        }

        /// <summary>
        /// Adds one shape of fixed default size for the chosen action string; an unknown action
        /// adds nothing. DrawModel is set only for the duration of the gen call.
        /// </summary>
        internal void DrawSearchRegion(string actionType)
        {
            try
            {
                UI_RoiList.Instance.hWindow_Final1.DrawModel = true;
                switch (actionType)
                {
                    case "Rectangle1":
                        UI_RoiList.Instance.hWindow_Final1.viewWindow.genRect1(200, 200, 600, 800, ref L_regions);
                        break;

                    case "Rectangle2":
                        UI_RoiList.Instance.hWindow_Final1.viewWindow.genRect2(100,100,0,160, 120, ref L_regions);
                        break;

                    case "Ellipse":
                        UI_RoiList.Instance.hWindow_Final1.viewWindow.genEllipse(200, 200, 0, 200, 100, ref L_regions);
                        break;

                    case "Circle":
                        UI_RoiList.Instance.hWindow_Final1.viewWindow.genCircle(200, 200, 100, ref L_regions);
                        break;

                    default:
                        break;
                }
                UI_RoiList.Instance.hWindow_Final1.DrawModel = false;
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
        }

        public override bool ExeModule()
        {
            try
            {
                // If setROIdata is empty, neither loop runs, and this new object is published
                // unchanged as the output region.
                HRegion ROIResult = new HRegion();
                if (ModelHregion == null) ModelHregion = new List<HRegion>();
                else
                {
                    ModelHregion.Clear();
                }
                if (UI_RoiList.Instance == null)
                {
                    UI_Out.M_instance.OutputMsg("未实例，需要重新配置参数", Color.Red);
                    return false;
                }
                Getimage();
                // Getimage swallows its own errors, so a failed link shows up here only as a null
                // or uninitialized image.
                if (inputImage == null || !inputImage.IsInitialized())
                {
                    UI_Out.M_instance.OutputMsg("输入图像有误", Color.Red);
                    return false;
                }
                   
                if (inputImage != null && inputImage.IsInitialized())
                {
                    if (UI_RoiList.Instance.Visible)
                        UI_RoiList.Instance.hWindow_Final1.HobjectToHimage(inputImage);

                    if (ResultsList == null) ResultsList = new List<CommonResult>();
                    if (ResultsList.Count > 0) ResultsList.Clear();
                    if (unitCell.ResultsDic == null) unitCell.ResultsDic = new Dictionary<string, List<CommonResult>>();
                    if (!unitCell.ResultsDic.ContainsKey(ModuleParam.ModuleName))
                    {
                        unitCell.ResultsDic.Add(ModuleParam.ModuleName, ResultsList);
                    }
                    else
                    {
                        unitCell.ResultsDic[ModuleParam.ModuleName].Clear();
                    }
                    if (ModelHregion != null) ModelHregion.Clear();
                    else ModelHregion = new List<HRegion>();

                    int daubRows = 0;
                    // Every "Daub" row adds the same final_region object, so two "Daub" rows
                    // contribute the same freehand region twice.
                    for (int i = 0; i < setROIdata.Count; i++)
                    {
                        if (setROIdata[i].Datatype == "Daub")
                        {
                            daubRows++;
                            ModelHregion.Add(final_region);
                        }
                        else
                        {
                            // Only non-"Daub" entries add a shape to L_regions, so daubRows counts
                            // the "Daub" rows seen so far and i - daubRows maps row i onto its shape.
                            // This holds only while L_regions keeps the order of setROIdata with
                            // "Daub" rows left out; if the two lists drift apart, this index goes
                            // off by one or out of range.
                            ModelHregion.Add(L_regions[i - daubRows].getRegion());
                        }
                    }

                    for (int i = 0; i < setROIdata.Count; i++)
                    {
                        // One result per row, whatever its shape; X_code is reported as the row
                        // coordinate and Y_code as the column, matching the order in which the gen
                        // calls take them.
                        commonResult = new CommonResult();
                        commonResult.ProjectId = ModuleParam.ProjectID;
                        commonResult.Tooltype = ModuleParam.tooltype;
                        commonResult.Q_ROW = setROIdata[i].X_code;
                        commonResult.Q_COL = setROIdata[i].Y_code;
                        commonResult.Q_Angle = setROIdata[i].Phi;
                        ResultsList.Add(commonResult);
                        // The first row only seeds the result, and its own Concern is never
                        // applied. Clone keeps ROIResult a separate object from ModelHregion[0],
                        // which for a "Daub" row is final_region itself.
                        if (!ROIResult.IsInitialized())
                        {
                            ROIResult = ModelHregion[i].Clone();
                            continue;
                        }

                        // Example: rows Rec1 with "合并", Cle with "交集" and Daub with "交差" give
                        // (rectangle ∩ circle) minus the freehand region. A Concern string that
                        // matches no case leaves ROIResult unchanged for that row.
                        switch (setROIdata[i].Concern)
                        {
                            case "合并":
                                ROIResult = ROIResult.Union2(ModelHregion[i]);
                                break;

                            case "交差":
                                ROIResult = ROIResult.Difference(ModelHregion[i]);
                                break;

                            case "交集":
                                ROIResult = ROIResult.Intersection(ModelHregion[i]);
                                break;

                            case "对称差":
                                ROIResult = ROIResult.SymmDifference(ModelHregion[i]);
                                break;
                        }
                    }
                 
                    if (UI_RoiList.Instance.Visible)
                        UI_RoiList.Instance.hWindow_Final1.DispObj(ROIResult, "yellow");
                    else 
                    {
                        // With the editor hidden, the result is drawn in the main image window
                        // only when Solution.starfrom is set and Operatoolrun is false.
                        if (Solution.starfrom)
                        {
                            if (!Operatoolrun)
                            {
                                GetImageWindowControl().hwc_imageWindow.DispObj(ROIResult, "yellow");
                            }
                                
                        }
                    }

                    // Stores this run's list under the module name, replacing whatever list
                    // Getimage found or cleared there.
                    unitCell.ResultsDic[ModuleParam.ModuleName] = ResultsList;
                    // The combined region and a true status are published only on this path; the
                    // invalid-image return above publishes neither.
                    AddOutPutParam("矩阵区域", DataType.HRegion.ToString(), ROIResult);
                    AddOutPutParam("模块运行状态", DataType.BOOL.ToString(), true);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                return false;
            }
        }
        #endregion
        /// <summary>
        /// The member names are the Concern strings stored in each ROIdata row; ExeModule maps them
        /// to union, difference, intersection and symmetric difference, in that order.
        /// </summary>
        [Serializable]   
        internal enum Concern
        {
            合并 = 0,
            交差 = 1,
            交集 = 2,
            对称差 = 3
        }
    }
}
