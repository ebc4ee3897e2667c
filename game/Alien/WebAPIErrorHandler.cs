using UnityEngine;

namespace Alien
{
    /// <summary>The first handler of every failed web request: it logs the error.</summary>
    public class WebAPIErrorHandler
    {
        public void ErrorHandle(WebApiManager.ApiError error)
        {
            Debug.LogError($"WebAPI error {error.respCode}: {error.msg}");
        }
    }
}
