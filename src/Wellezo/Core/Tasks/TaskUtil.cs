namespace Wellezo.Core.Tasks
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading.Tasks;

    public static class TaskUtil
    {
        private static readonly Dictionary<MethodInfo, TaskLock> locks = new Dictionary<MethodInfo, TaskLock>();

        /// <summary>
        /// Runs the body once every earlier run of the same method has ended. The lock belongs to
        /// the delegate's method, not to its target, so each lambda or method passed here has its
        /// own queue shared by all instances, and one exclusive body may call another.
        /// </summary>
        public static Task RunExclusively(Func<Task> body)
        {
            return LockFor(body).Lock(body);
        }

        public static Task<T> RunExclusively<T>(Func<Task<T>> body)
        {
            return LockFor(body).Lock(body);
        }

        private static TaskLock LockFor(Delegate body)
        {
            lock (locks)
            {
                TaskLock taskLock;
                if (!locks.TryGetValue(body.Method, out taskLock))
                {
                    taskLock = new TaskLock();
                    locks[body.Method] = taskLock;
                }
                return taskLock;
            }
        }
    }
}
