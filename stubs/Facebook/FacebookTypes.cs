// Stand-in for the Facebook SDK's result and delegate types (Facebook.Unity).
using UnityEngine;

namespace Facebook.Unity {
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult {
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult {
    }

    public interface ILoginResult : IResult {
    }

    /// <summary>The one result class behind every answer of the stand-in.</summary>
    public class FacebookResult : IGraphResult, IShareResult, ILoginResult {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }
}
