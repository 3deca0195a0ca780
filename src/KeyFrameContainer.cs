/*
 * Holds KeyFrame arrays under string keys as one serializable IEffectProperty, so several
 * sub-properties' keyframes can be stored and restored as a single property value.
 */
using System;
using System.Collections.Generic;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Interface;

namespace Eltenix.SimpleDraw
{
    [Serializable]
    public class KeyFrameContainer : IEffectProperty
    {
        private Dictionary<String, KeyFrame[]> dict;

        private String n = "";
        public String PropertyName
        {
            get { return n; }
        }

        /// <summary>
        /// Exposes the dictionary itself; the setter casts, so any other type throws
        /// InvalidCastException.
        /// </summary>
        public Object Value
        {
            get { return dict; }
            set { dict = (Dictionary<String, KeyFrame[]>)value; }
        }

        public KeyFrameContainer(String name)
        {
            n = name;

            dict = new Dictionary<string,KeyFrame[]>();
        }

        /// <summary>
        /// Adds or overwrites, so a key keeps only its latest array.
        /// </summary>
        public void AddKeyFrames(String key, KeyFrame[] keyframes)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = keyframes;
            }
            else
            {
                dict.Add(key, keyframes);
            }
        }

        /// <summary>
        /// Returns null for a missing key; ContainsKey tells that apart from a stored null array.
        /// </summary>
        public KeyFrame[] GetKeyFrames(String key)
        {
            if (dict.ContainsKey(key))
            {
                return dict[key];
            }
            else
            {
                return null;
            }
        }

        public Boolean ContainsKey(String key)
        {
            return dict.ContainsKey(key);
        }
    }
}
