using System.ComponentModel;
using System.Reflection;

namespace ZenviNo
{
    public class ModuleParam
    {
        public string ModuleName;
        public int ProjectID;
        public string tooltype;
    }

    /// <summary>
    /// A tool of a job. It belongs to the job selected in the tree when it is made, and its module
    /// name is its display name with the number of tools the job held before it.
    /// </summary>
    public abstract class ToolBase
    {
        public ModuleParam ModuleParam = new ModuleParam();
        internal bool Operatoolrun;
        readonly string jobName;

        protected ToolBase()
        {
            Cthread job = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text);
            jobName = job.jobName;
            ModuleParam.tooltype = GetType().Name;
            ModuleParam.ModuleName = GetType().GetCustomAttribute<DisplayNameAttribute>().DisplayName + job.tools.Count;
        }

        public abstract bool ExeModule();

        internal Cthread GetJob() => Cthread.FindJobByName(jobName);

        internal UI_Tool GetImageWindowControl() => UI_Tool.M_instance;

        internal void AddOutPutParam(string name, string type, object value) =>
            GetJob().outputs[ModuleParam.ModuleName + "." + name] = (type, value);
    }
}
