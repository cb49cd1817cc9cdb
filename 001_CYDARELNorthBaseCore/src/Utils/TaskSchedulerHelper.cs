namespace CYDAREL.North.BaseCore.Utils
{
    /// <summary>
    /// Runs at most the given number of tasks at once on pool threads. A thread already working
    /// for this scheduler runs further tasks inline, so Parallel.ForEach and awaits inside a task
    /// of this scheduler go on without waiting for a free slot.
    /// </summary>
    public class TaskSchedulerHelper : TaskScheduler
    {
        [ThreadStatic]
        private static bool currentThreadIsWorking;

        private readonly LinkedList<Task> tasks = new LinkedList<Task>();

        private readonly int maxDegreeOfParallelism;

        private int runningWorkers;

        public TaskSchedulerHelper(int maxDegreeOfParallelism)
        {
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public override int MaximumConcurrencyLevel => maxDegreeOfParallelism;

        protected override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                if (runningWorkers < maxDegreeOfParallelism)
                {
                    runningWorkers++;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => Work(), null);
                }
            }
        }

        /// <summary>
        /// One worker: takes queued tasks until none is left, then frees its slot.
        /// </summary>
        private void Work()
        {
            currentThreadIsWorking = true;
            try
            {
                while (true)
                {
                    Task task;
                    lock (tasks)
                    {
                        if (tasks.Count == 0)
                        {
                            runningWorkers--;
                            return;
                        }
                        task = tasks.First.Value;
                        tasks.RemoveFirst();
                    }
                    TryExecuteTask(task);
                }
            }
            finally
            {
                currentThreadIsWorking = false;
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!currentThreadIsWorking) return false;
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;
            return TryExecuteTask(task);
        }

        protected override bool TryDequeue(Task task)
        {
            lock (tasks)
            {
                return tasks.Remove(task);
            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (tasks)
            {
                return tasks.ToArray();
            }
        }
    }
}
