// Stand-in for UnityEngine's Animator: no animation, it keeps the current state name and the parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        string state = "";
        Dictionary<string, object> parameters;
        Animator parametersOwner;   // Instantiate copies fields: a copy makes its own parameter table

        /// <summary>The state last set by Play or CrossFade ("" before).</summary>
        public string CurrentState => state;

        Dictionary<string, object> Parameters
        {
            get
            {
                if (parameters == null || !ReferenceEquals(parametersOwner, this))
                {
                    parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
                    parametersOwner = this;
                }
                return parameters;
            }
        }

        public void Play(string stateName) { state = stateName; }
        public void CrossFade(string stateName, float transitionDuration) { state = stateName; }

        T Get<T>(string name) => Parameters.TryGetValue(name, out object v) && v is T t ? t : default(T);

        public void SetFloat(string name, float value) { Parameters[name] = value; }
        public float GetFloat(string name) => Get<float>(name);
        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public bool GetBool(string name) => Get<bool>(name);
    }
}
