using System;
using System.IO;

namespace System.Tools.IO
{
    public static class Log
    {
        /// <summary>Appends the error to Error.log beside the program.</summary>
        public static void SaveError(Exception ex) =>
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Error.log"), DateTime.Now + " " + ex + Environment.NewLine);
    }
}
