/*
 * Appends timestamped lines to OrgProvider.log in the folder of the loaded assembly, with a static
 * lock so threads in this process do not interleave their writes.
 */
using System;
using System.IO;

namespace OUProviders.DemoProvider
{
    /// 日志：写到程序集旁的文件
    public static class FileWriter
    {
        private static object _lock = new object();

        public static void WriterFile(string text)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(FileWriter).Assembly.Location), "OrgProvider.log");
            lock (_lock)
            {
                File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, text, Environment.NewLine));
            }
        }
    }
}
