// Stand-in for Firebase.Extensions: ContinueWithOnMainThread runs a task's continuation on the engine's main thread.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        // The continuation runs in the frame after the task completes.
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(t => Engine.Post(() => continuation(t)));
        }
    }
}
