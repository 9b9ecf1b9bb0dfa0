using System.Threading;
using System.Threading.Tasks;

namespace DeviceInterfaceLib.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Waits for the task, or throws OperationCanceledException once the token is cancelled.
        /// </summary>
        public static Task<T> WithWaitCancellation<T>(this Task<T> task, CancellationToken token)
        {
            // Cancelling ends only the wait. The task itself keeps running, and its later result
            // or fault goes unobserved here.
            return task.WaitAsync(token);
        }
    }
}
