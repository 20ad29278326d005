// Stand-in for the Facebook SDK's results (IResult and its kinds) and the dictionary helpers the scripts call on ResultDictionary.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string Error { get; private set; }
        /// <summary>
        /// Always false here, whereas the SDK sets Cancelled when the user dismisses a login, share
        /// or request dialog.
        /// </summary>
        public bool Cancelled { get { return false; } }

        public Result(JSONObject raw)
        {
            RawResult = raw.ToString();
            ResultDictionary = (IDictionary<string, object>)ToValue(raw);
            JSONObject error = raw.GetField("error");
            Error = error == null ? null : error.MyStr;
        }

        static object ToValue(JSONObject o)
        {
            switch (o.type)
            {
                case JSONObject.Type.OBJECT:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    for (int k = 0; k < o.keys.Count; k++) d[o.keys[k]] = ToValue(o.list[k]);
                    return d;
                case JSONObject.Type.ARRAY:
                    List<object> l = new List<object>();
                    foreach (JSONObject item in o.list) l.Add(ToValue(item));
                    return l;
                default: return o.Value();
            }
        }
    }

    public static class Utilities
    {
        public static T GetValueOrDefault<T>(this IDictionary<string, object> dictionary, string key, bool logWarning = true)
        {
            T value;
            if (!dictionary.TryGetValue(key, out value) && logWarning) UnityEngine.Debug.Log("Did not find expected value '" + key + "' in dictionary");
            return value;
        }

        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
