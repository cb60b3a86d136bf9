/*
 * Appends timestamped lines to one log file per day, inside a folder built from the caller's Path
 * plus the year and month. Directory creation happens outside the lock, while the file check and
 * the write happen inside it. The timestamp comes from DateLib.GetDateTime and is taken before the
 * lock is entered.
 */
using System.IO;

namespace Velveria.Framework.Util
{
    public class LogLib
    {
        public void WriteLog(string Path, string str)
        {

            // The month folder is not zero-padded, so March is "3" while the file name uses
            // yyyyMMdd. Path is inserted as given, so a value containing backslashes adds deeper
            // folders.
            string dirname = "E:\\LogData\\WebLog\\" + Path + "\\" + System.DateTime.Now.Year.ToString() + "\\" + System.DateTime.Now.Month.ToString() +"\\";
            string filename = dirname + System.DateTime.Today.ToString("yyyyMMdd") + ".log";
            DirectoryInfo di = new DirectoryInfo(dirname);
            FileInfo fileinfo = new FileInfo(filename);
            string writeTime = new DateLib().GetDateTime();

            // Create does nothing when the directory already exists, so two callers reaching this
            // point together do not fail.
            if (di.Exists != true) di.Create();
            // Write[시간] 으로 쓴다

            string strClear = string.Empty;

            // One call at a time, so the existence check and the write act as one step and
            // concurrent calls neither overwrite nor lock out each other.
            lock (writeLock)
            {
                if (fileinfo.Exists != true)
                {
                    using (StreamWriter ss = new StreamWriter(filename))
                    {
                        strClear = string.Format("[{0}] : {1}", writeTime, str);
                        ss.WriteLine(strClear);
                        ss.Close();
                    }
                }
                else
                {
                    using (StreamWriter ss = File.AppendText(filename))
                    {
                        strClear = string.Format("[{0}] : {1}", writeTime, str);
                        ss.WriteLine(strClear);
                        ss.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Being static, it serializes calls from every LogLib instance in the process, but not
        /// writes to the same file from other processes.
        /// </summary>
        private static readonly object writeLock = new object();
    }
}
