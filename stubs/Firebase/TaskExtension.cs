// Stand-in for Firebase.Extensions: continuations posted to the main thread.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => Engine.Post(() =>
            {
                try
                {
                    continuation(t);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                    throw;
                }
            }));
            return done.Task;
        }
    }
}
