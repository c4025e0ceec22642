/*
 * Turns .dat task files in a terminal's tasks folder into ReceiverTaskFileModel objects and raises
 * TaskDetectionEvent for each. UpdateSettings must run first, because both reading paths throw
 * without settings. ProcessThenStartAsync drains the folder in batches: it reads and deletes every
 * file, drops expired opens, collapses each ticket's tasks, dispatches the rest in creation order,
 * and repeats until a scan finds nothing, then enables the watcher. After that, each new file is
 * read, deleted and dispatched alone without merging. A watcher error stops watching and reruns
 * the drain.
 */
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CTrader.Lib.v2.Tasks.File
{
    public class TaskFileReader : IDisposable
    {
        /// <summary>
        /// Raised on a pool thread for each dispatched task, so handlers may run concurrently and
        /// out of order with each other.
        /// </summary>
        public event Action<ReceiverTaskFileModel> TaskDetectionEvent;

        /// <summary>
        /// Null until UpdateSettings is called; ProcessThenStartAsync and TryReadFileAndDelete
        /// throw while it is null, and the error handler reads it through null checks.
        /// </summary>
        private TaskFileReaderSettings _settings;
        
        private readonly string _tasksFolder;
        private FileSystemWatcher _fileWatcher;
        private CancellationTokenSource _cts;
        private readonly Task _watcherCreation;

        /// <summary>
        /// Throws for a null or blank hash, creates the tasks folder if it is missing and starts
        /// building the watcher without enabling it; events flow only once ProcessThenStartAsync
        /// finds no tasks.
        /// </summary>
        public TaskFileReader(string terminalHash)
        {
            if (string.IsNullOrWhiteSpace(terminalHash))
                throw new ArgumentNullException(nameof(terminalHash), "Should not be empty");

            _tasksFolder = terminalHash.GetTasksFolder();
            
            if (!Directory.Exists(_tasksFolder))
                Directory.CreateDirectory(_tasksFolder);

            // The watcher is built on a pool thread; Start and Stop wait until it exists.
            _watcherCreation = Task.Run(() =>
            {
                _fileWatcher = new FileSystemWatcher(_tasksFolder)
                {
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.CreationTime,
                    Filter = "*.dat"
                };

                // Each created file is handled on its own pool task, so several files can be read
                // in parallel.
                _fileWatcher.Created += async (_, task) =>
                {
                    await Task.Run(async () => await TryReadFileAndDelete(task.FullPath));
                };

                // Recovery: watching is turned off, the files left in the folder are drained
                // again, and the drain re-enables the watcher when it finishes; if the drain
                // throws, watching stays off.
                _fileWatcher.Error += async (o, e) =>
                {
                    Logger.Error(_settings?.TerminalName, LoggerTag.CT_Task, e.GetException(), "FileWatcher error");
                    await Stop();
                    try
                    {
                        await ProcessThenStartAsync();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(_settings?.TerminalName, LoggerTag.CT_Task, ex, "Task folder not read, watching stopped");
                    }
                };
            });
        }

        /// <summary>
        /// Blocks until the watcher exists; called only from ProcessThenStartAsync after a scan
        /// yields no tasks.
        /// </summary>
        private void Start()
        {
            _cts = new CancellationTokenSource();
            _watcherCreation.Wait();
            _fileWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Contains no await, so it runs to completion synchronously before returning its task.
        /// </summary>
        public async Task Stop()
        {
            _watcherCreation.Wait();
            _fileWatcher.EnableRaisingEvents = false;
            _cts?.Cancel();
        }
        public void UpdateSettings(TaskFileReaderSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Pairs a parsed task with its file so that batches can be ordered by file creation time.
        /// </summary>
        private class TaskData
        {
            public FileInfo FileInfo { get; set; }
            public ReceiverTaskFileModel Task { get; set; }
        }

        /// <summary>
        /// Retries the read up to Attempts times with no pause between tries; blank content returns
        /// null at once, without a retry. Null is also returned after every try fails (logged as an
        /// error and then a warning), or when Attempts is zero or less, because the loop is then
        /// skipped.
        /// </summary>
        private TaskData ReadTaskFile(string filePath)
        {
            for (var attempt = 0; attempt < _settings.Attempts; attempt++)
            {
                try
                {
                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        string text = reader.ReadToEnd();

                        var data = string.IsNullOrWhiteSpace(text) ? null : new TaskData
                        {
                            FileInfo = new FileInfo(filePath),
                            Task = new ReceiverTaskFileModel(text)
                        };

                        if (data != null)
                        {
                            Logger.Info(_settings.TerminalName, LoggerTag.CT_Task, new[]
                            {
                                $"Task : {Path.GetFileNameWithoutExtension(filePath)}\n >R {data.Task}" ,
                            });
                        }

                        return data;
                    }
                }
                catch (Exception ex)
                {
                    if (attempt == _settings.Attempts - 1)
                    {
                        Logger.Error(_settings.TerminalName, LoggerTag.CT_Task, ex, $"Task file was not read, path: {Path.GetFileNameWithoutExtension(filePath)}");
                    }
                }
            }
            Logger.Warning(_settings.TerminalName, LoggerTag.CT_Task, new[] { "Failed to read file: " + filePath });
            
            return null;
        }

        /// <summary>
        /// Loops until a scan produces no readable tasks, so files that arrive while a batch is
        /// being dispatched are picked up by the next scan rather than by the watcher.
        /// </summary>
        public async Task ProcessThenStartAsync()
        {
            if (_settings == null)
            {
                throw new NullReferenceException($"{nameof(TaskFileReader)} settings is null");
            }

            do
            {
                string[] filePaths = Directory.GetFiles(_tasksFolder, "*.dat", SearchOption.TopDirectoryOnly);
                var tasks = filePaths
                    .Where(System.IO.File.Exists)
                    .Select(ReadTaskFile)
                    .Where(t => t != null)
                    .OrderBy(t => t.FileInfo.CreationTime)
                    .ToList();
                
                // Every scanned path is deleted, including files that read as blank or failed
                // every attempt, so their tasks are dropped; a delete that throws ends this method
                // with that exception.
                filePaths.ForEach(System.IO.File.Delete);

                if (!tasks.Any())
                {
                    // Watching starts only here, after a scan has found no tasks.
                    Start();
                    return;
                }
                
                // Collects the tickets that have at least one expired open task; every task of
                // such a ticket is discarded, not just the open.
                var ignoreTasks = tasks
                    .Where(data => IsIgnoreByOpenedTime(data.Task))
                    .Select(data => data.Task.Ticket)
                    .Distinct()
                    .ToList();
                
                if (ignoreTasks.Any())
                {
                    tasks.RemoveAll(data => ignoreTasks.Contains(data.Task.Ticket));
                }
                
                // Full closes: a DELETE whose volume matches its previous volume.
                var endTasks = tasks.Where(task => task.Task.Operation == "DELETE" && task.Task.Volume.IsEqualsLotSize(task.Task.PreviousVolume)).ToList();
                
                
                // A full close is kept only when its ticket has no open task in this batch; when
                // an open is present, the open and the close cancel and nothing is sent for that
                // ticket.
                var deletedTasks = endTasks.Where(dt => !tasks.Any(t => t.Task.Ticket == dt.Task.Ticket && t.Task.IsOpenTask())).ToList();
                
                // Removes every task of a fully closed ticket, the close included; the closes that
                // were kept come back through deletedTasks after merging.
                tasks.RemoveAll(t => endTasks.Any(d => d.Task.Ticket == t.Task.Ticket));


                var groups = tasks.GroupBy(task => task.Task.Ticket).ToList();
                foreach (var group in groups)
                {
                    if (group.Count() == 1) continue;
                    
                    var groupList = group.OrderBy(t => t.FileInfo.CreationTime).ToList();

                    var modifyTasks = groupList.Where(t => t.Task.Operation == "MODIFY").OrderBy(t => t.FileInfo.CreationTime).ToList();

                    // Only the most recently created MODIFY survives; Take(lastModifyIndex) picks
                    // out every earlier one.
                    if (modifyTasks.Count > 1)
                    {
                        var lastModify = modifyTasks.Last();
                        if (lastModify != null)
                        {
                            var lastModifyIndex = modifyTasks.IndexOf(lastModify);
                            var olderModifies = modifyTasks.Take(lastModifyIndex).ToList();
                            groupList.RemoveAll(olderModifies.Contains);
                            tasks.RemoveAll(olderModifies.Contains);
                        }
                    }

                    // Partial changes: partial opens, and DELETEs whose volume differs from the
                    // previous volume, which are partial closes.
                    var partialLots = groupList.Where(t => 
                        t.Task.CtFlags.HasFlag(CtFlags.IS_PARTIAL_OPEN) ||
                        t.Task.Operation == "DELETE" && t.Task.Volume.IsNotEqualsLotSize(t.Task.PreviousVolume))
                        .OrderBy(t => t.FileInfo.CreationTime)
                        .ToList();

                    if (partialLots.Count > 1)
                    {
                        // The earliest partial becomes the merged task, and the volumes of the
                        // others are folded into the running total in sum.
                        var openPartialTask = partialLots.First().Task;

                        var needIgnore = false;
                        
                        // Example: previous 1.0, volume 0.3 gives sum 1.3 for a partial open and
                        // 0.7 for a partial close.
                        var sum = (openPartialTask.CtFlags.HasFlag(CtFlags.IS_PARTIAL_OPEN)) ? 
                            openPartialTask.PreviousVolume + openPartialTask.Volume : 
                            openPartialTask.PreviousVolume - openPartialTask.Volume;
                        // Taken before the merged task is reset to a close.
                        var openOperation = partialLots.FirstOrDefault(t => t.Task.CtFlags.HasFlag(CtFlags.IS_PARTIAL_OPEN))?.Task.Operation;
                        
                        openPartialTask.Operation = "DELETE";
                        openPartialTask.CtFlags = CtFlags.EMPTY;
                        
                        // Opens add and closes subtract, rounded to 2 decimals. Example: previous
                        // 1.0 with closes of 0.3 and then 0.7 gives sum 0.7 and then 0, so the
                        // merged task becomes a DELETE of the full 1.0.
                        foreach (var partial in partialLots.Skip(1))
                        {
                            var signLots = (partial.Task.CtFlags.HasFlag(CtFlags.IS_PARTIAL_OPEN)) ? 
                                partial.Task.Volume : 
                                -partial.Task.Volume;
                            sum = Math.Round(sum + signLots, 2);
                            
                            if (!(sum <= 0)) continue;
                            
                            // Net volume reached zero or below, so the merged task becomes a full
                            // close and leaves groupList, which keeps the open-task fold below
                            // from absorbing it.
                            needIgnore = true;
                            openPartialTask.Volume = openPartialTask.PreviousVolume;
                            groupList.Remove(partialLots.First(t => t.Task == openPartialTask));
                            // The merged full close replaces the other partials.
                            tasks.RemoveAll(partialLots.Skip(1).Contains);
                        }

                        if (!needIgnore)
                        {
                            // Net change of zero, so the merged task is dropped. Example: previous
                            // 1.0 with an open of 0.3 and then a close of 0.3 gives 1.0 again.
                            if (sum.IsEqualsLotSize(openPartialTask.PreviousVolume))
                            {
                                var removeItem = partialLots.First(t => t.Task == openPartialTask);
                                groupList.Remove(removeItem);
                                tasks.Remove(removeItem);
                            }
                            else if (sum > openPartialTask.PreviousVolume)
                            {
                                // Net growth turns the merged task back into a partial open using
                                // the first partial open's operation. openOperation is null only
                                // when every partial is a close, and sum then only falls, so with
                                // positive volumes this branch is not reached.
                                openPartialTask.Operation = openOperation;
                                openPartialTask.CtFlags |= CtFlags.IS_PARTIAL_OPEN;
                            }

                            // Volume becomes the net change. Example: previous 1.0 with closes of
                            // 0.3 and 0.2 gives sum 0.5 and a DELETE of 0.5; opens of 0.3 and 0.2
                            // give 1.5 and a partial open of 0.5.
                            openPartialTask.Volume = Math.Abs(openPartialTask.PreviousVolume - sum);
                            
                            var restPartialLots = partialLots.Skip(1).ToList();
                            groupList.RemoveAll(restPartialLots.Contains);
                            tasks.RemoveAll(restPartialLots.Contains);
                        }
                    }
                    

                    // The earliest open task in the group absorbs every later task: partial opens
                    // add volume, DELETEs subtract it, and MODIFYs copy the stops and, for pending
                    // orders, the price and expiration. Absorbed tasks leave tasks, and tasks
                    // created before the open are left alone.
                    var openTask = groupList.FirstOrDefault(t => t.Task.IsOpenTask());
                    
                    if (openTask != null && groupList.Last() != openTask)
                    {
                        var openTaskIndex = groupList.IndexOf(openTask);

                        for (int i = (openTaskIndex + 1); i < groupList.Count; i++)
                        {
                            var lastCopied = groupList[i];

                            if (lastCopied.Task.CtFlags.HasFlag(CtFlags.IS_PARTIAL_OPEN))
                            {
                                groupList[openTaskIndex].Task.IncrementLotsOn(groupList[i].Task.Volume);
                                tasks.Remove(groupList[i]);
                            }
                            else if (lastCopied.Task.Operation == "DELETE")
                            {
                                groupList[openTaskIndex].Task.DecrementLotsOn(groupList[i].Task.Volume);
                                tasks.Remove(groupList[i]);
                            }
                            else if (lastCopied.Task.Operation == "MODIFY")
                            {
                                groupList[openTaskIndex].Task.StopLoss = groupList[i].Task.StopLoss;
                                groupList[openTaskIndex].Task.TakeProfit = groupList[i].Task.TakeProfit;
                                if (groupList[openTaskIndex].Task.IsPending())
                                {
                                    groupList[openTaskIndex].Task.Price = groupList[i].Task.Price;
                                    groupList[openTaskIndex].Task.ExpirationTime = groupList[i].Task.ExpirationTime;
                                }

                                tasks.Remove(groupList[i]);
                            }
                        }
                    }
                }

                tasks.AddRange(deletedTasks);
                
                tasks = tasks.OrderBy(t => t.FileInfo.CreationTime).ToList();

                foreach (var data in tasks)
                {
                    // Update runs before dispatch; the event is fired without waiting for it, and
                    // Delay milliseconds separate successive dispatches.
                    data.Task.Update();
                    Task.Run(() => { TaskDetectionEvent?.Invoke(data.Task); });
                    await Task.Delay(_settings.Delay);
                }
            } while (true);
        }

        /// <summary>
        /// Handles one watcher-created file: reads it and then deletes it, retrying both with a 200
        /// ms pause after any failure. If a read succeeds but every delete fails, the text is still
        /// kept and dispatched. Blank or unreadable files and expired opens are dropped, and every
        /// other task is fired on a pool thread.
        /// </summary>
        async Task TryReadFileAndDelete(string filePath)
        {
            if (_settings == null)
            {
                throw new NullReferenceException($"{nameof(TaskFileReader)} settings is null");
            }
            
            string text = string.Empty;
            
            for (var attempt = 0; attempt < _settings.Attempts; attempt++)
            {
                try
                {
                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        text = await reader.ReadToEndAsync();
                    }
                    new FileInfo(filePath).Delete();
                    
                    break;
                }
                catch (Exception ex)
                {
                    if (attempt == _settings.Attempts - 1)
                    {
                        Logger.Error(_settings.TerminalName, LoggerTag.CT_Task, ex,
                            $"Task file was not read or delete, path: {Path.GetFileNameWithoutExtension(filePath)}");
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(200));
                }
            }

            if (string.IsNullOrWhiteSpace(text)) return;

            var order = new ReceiverTaskFileModel(text);
            
            Logger.Info(_settings.TerminalName, LoggerTag.CT_Task, new[]
            {
                $"Task : {Path.GetFileNameWithoutExtension(filePath)}\n >R {order}" ,
            });

            if (IsIgnoreByOpenedTime(order)) return;

            Task.Run(() =>
            {
                TaskDetectionEvent?.Invoke(order);
            });
        }
        
        /// <summary>
        /// True only when IsEnableIgnoreTimeOrders is false and the task is an open whose
        /// OpenTimeSeconds, read as Unix seconds, is more than ExpirationMinutes before
        /// DateTime.Now. For example, with a 30-minute limit, an open with a computed age of 45
        /// minutes is ignored and logged.
        /// </summary>
        private bool IsIgnoreByOpenedTime(ReceiverTaskFileModel order)
        {
            var ignoreOrder = !_settings.IsEnableIgnoreTimeOrders
                              && order.IsOpenTask()
                              && DateTime.Now - DateTimeOffset.FromUnixTimeSeconds(order.OpenTimeSeconds).DateTime >
                              TimeSpan.FromMinutes(_settings.ExpirationMinutes);
    
            if (ignoreOrder) 
                Logger.Warning(_settings.TerminalName, LoggerTag.CT_Task, new[]{ $"Order created more than {_settings.ExpirationMinutes} minutes ago!" });
            
            return ignoreOrder;
        }

        /// <summary>
        /// Stop returns already completed, so events are off before the watcher is disposed; like
        /// Stop, this blocks until the watcher has been built.
        /// </summary>
        public void Dispose()
        {
            Stop();
            _fileWatcher.Dispose();
        }
    }
}
