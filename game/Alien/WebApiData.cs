using System;

namespace Alien
{
    /// <summary>The reply of a key login or a token check; an error body is read as one for its code.</summary>
    [Serializable]
    public class LoginInfo
    {
        public string id;
        public string token;
        public string error_code = "";
    }

    [Serializable]
    public class AppActive
    {
        public string app;
        public bool enabled;
        public string error_code = "";
    }

    [Serializable]
    public class ForgetKeyResponse
    {
        public string error_code = "";
    }

    /// <summary>The game server's reply wrapper.</summary>
    [Serializable]
    public class NormalResponse<T>
    {
        public bool success;
        public T data;
    }

    [Serializable]
    public class CapooAppUserInfo
    {
        public int gacha_count;
    }
}
