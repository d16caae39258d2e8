using System.Collections.Generic;
using System.Linq;
using ZenviNo.Pojo;

namespace ZenviNo
{
    /// <summary>
    /// A job: its tools in run order, the outputs they publish under "module.name" with their
    /// type, and the results of each tool by module name.
    /// </summary>
    public class Cthread
    {
        internal static List<Cthread> L_jobs = new List<Cthread>();

        public string jobName;
        public List<ToolBase> tools = new List<ToolBase>();
        public Dictionary<string, (string type, object value)> outputs = new Dictionary<string, (string type, object value)>();
        public Dictionary<string, List<CommonResult>> ResultsDic = new Dictionary<string, List<CommonResult>>();

        public static Cthread FindJobByName(string name) => L_jobs.Find(job => job.jobName == name);

        /// <summary>The link of the first image output.</summary>
        public string GetoneImage() => outputs.First(output => output.Value.type == DataType.HImage.ToString()).Key;

        /// <summary>The value of the output, or null when it has another type.</summary>
        public object GetOutPutParamByName(string name, DataType dataType) =>
            outputs[name].type == dataType.ToString() ? outputs[name].value : null;
    }

    public static class Solution
    {
        /// <summary>Set while a job runs from the main window.</summary>
        public static bool starfrom;
    }
}
