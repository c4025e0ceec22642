/*
 * Writes a task body as a .dat file into the terminal's tasks folder, which is the same folder and
 * file pattern that TaskFileReader scans. A static lock serializes writers in this process, and
 * each file gets a new randomized name.
 */
using Common.Logger;
using System;
using System.IO;

namespace CTrader.Lib.v2.Tasks.File
{
    public static class TaskFileWriter
    {
        private static readonly object _locker = new object();
        private static readonly Random _random = new Random(DateTime.Now.Millisecond);

        public static void WriteTask(this TaskFileModel order, string terminalHash, string receiverTerminalName, int attemptCount = 10)
        {
            lock (_locker)
            {
                string path = terminalHash.GetTasksFolder();
    
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                
                var filePath = Path.Combine(path, order.GetMtTaskFileName());
                var body = order.GetBody();
                
                // After a successful write, the loop ends on the next pass, when the file is found
                // to exist. A failed write costs one attempt and deletes the partial file; if that
                // delete also fails, the attempt count drops to zero at once. Retries have no
                // pause between them.
                do
                {
                    if (System.IO.File.Exists(filePath)) break;
                    try
                    {
                        using (StreamWriter writer = new StreamWriter(filePath))
                        {
                            writer.Write(body);
                        }
                    }
                    catch
                    {
                        attemptCount--;
                        try { System.IO.File.Delete(filePath); }
                        catch { attemptCount = 0; }
                    }
                } while (attemptCount > 0);

                // Only failures count down attemptCount, so reaching zero means the file could
                // not be written.
                if (attemptCount == 0)
                {
                    Logger.Error(order.SourceTerminal, LoggerTag.CT_Task, new[]
                    {
                        "All attempts to write the file have been exhausted!"
                    });
                    return;
                }

                Logger.Info(order.SourceTerminal, LoggerTag.CT_Task, new[]
                {
                    $"Task : {Path.GetFileNameWithoutExtension(filePath)}\n S> {order.Stringify(receiverTerminalName, false)}"
                });
            }
        }

        /// <summary>
        /// The name is task_&lt;ticks since a fixed base date&gt;_0_&lt;ticket&gt;_&lt;0 to
        /// 9999&gt;.dat, where a tick is 100 ns. Inside WriteTask this runs under _locker, which
        /// keeps the shared Random from concurrent use there.
        /// </summary>
        public static string GetMtTaskFileName(this TaskFileModel order)
        {
            int random = _random.Next(10000);
            string ticksSince2007 = Math.Abs(DateTime.Now.Ticks - new DateTime(2007, 1, 1).Ticks).ToString();
            return $"task_{ticksSince2007}_0_{order.Ticket}_{random}.dat";
        }
    }
}
