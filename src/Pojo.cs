using System.Drawing;

namespace ZenviNo.Pojo
{
    /// <summary>The type names under which a tool publishes its outputs.</summary>
    public enum DataType
    {
        HImage,
        HRegion,
        BOOL
    }

    /// <summary>One result row of a tool run, kept in the job's ResultsDic.</summary>
    public class CommonResult
    {
        public int ProjectId;
        public string Tooltype;
        public double Q_ROW;
        public double Q_COL;
        public double Q_Angle;
    }

    /// <summary>A pose: a point and an angle U.</summary>
    public class XYU
    {
        public PointF Point;
        public double U;
    }
}
