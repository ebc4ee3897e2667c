/*
 * Wraps an Addressables AsyncOperationHandle, so a coroutine can yield on await() and resume once
 * Unity sees the handle finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

public class Task<T>
    {
        public AsyncOperationHandle<T> asyncHandle;
        public Task(AsyncOperationHandle<T> handle)
        {
            asyncHandle = handle;
        }

        public IEnumerator @await()
        {
            yield return asyncHandle;
        }
    }
