using System;
using System.Windows.Forms;
using HalconDotNet;

namespace ZenviNo
{
    static class Program
    {
        /// <summary>Starts the main window with the image file named on the command line as the job's image.</summary>
        [STAThread]
        static void Main(string[] args) => Application.Run(new UI_Tool(args.Length > 0 ? new HImage(args[0]) : null));
    }
}
