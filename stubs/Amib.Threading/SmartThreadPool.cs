// Stand-in for Amib.Threading's SmartThreadPool (not served on NuGet for net10.0): only the
// members the app calls. Each work item runs as a long-running task, since the app's items are
// loops that live as long as a connection; Cancel only stops an item that has not started.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Amib.Threading
{
    public delegate object WorkItemCallback(object state);

    public enum WorkItemPriority
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest
    }

    public interface IWorkItemResult
    {
        bool Cancel();
    }

    public class SmartThreadPool
    {
        private sealed class WorkItemResult : IWorkItemResult
        {
            private int _state; // 0 queued, 1 running or done, 2 cancelled

            public Task Task { get; set; }

            public bool IsCompleted => Task.IsCompleted;

            public bool TryStart() => Interlocked.CompareExchange(ref _state, 1, 0) == 0;

            public bool Cancel() => Interlocked.CompareExchange(ref _state, 2, 0) == 0;
        }

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback) => QueueWorkItem(callback, null);

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state) => Queue(() => callback(state));

        public IWorkItemResult QueueWorkItem(Action action, WorkItemPriority priority) => Queue(action);

        private static IWorkItemResult Queue(Action action)
        {
            var result = new WorkItemResult();
            result.Task = Task.Factory.StartNew(() =>
            {
                if (result.TryStart())
                {
                    action();
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            return result;
        }
    }
}
