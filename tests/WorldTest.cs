using System;
using System.Reflection;
using SolreVio.GameControl;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolreVio.Tests
{
    /// <summary>
    /// Base of every test: each starts and ends with an empty world.
    /// </summary>
    public abstract class WorldTest : IDisposable
    {
        protected WorldTest() { Clear(); }

        public void Dispose() { Clear(); }

        /// <summary>
        /// As a new run of the program: the static game events go back to their declared empty handler, so no
        /// handler left by a test reaches into the next.
        /// </summary>
        static void Clear()
        {
            Engine.Reset();
            foreach (Type type in new[] { typeof(GameController), typeof(GameplayController) })
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(null) is Delegate handlers) { field.SetValue(null, handlers.GetInvocationList()[0]); }
                }
            }
        }

        /// <summary>Runs n frames of the given length (1/60 s by default).</summary>
        protected static void Frames(int n, float seconds = 1f / 60f)
        {
            for (int i = 0; i < n; i++) { Engine.Step(seconds); }
        }

        /// <summary>An object switched off, so its components can be set up before their Awake, as a scene file does.</summary>
        protected static GameObject Off(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) { go.transform.SetParent(parent, false); }
            return go;
        }

        /// <summary>A child of a prefab (or of any object), parented before components are added.</summary>
        protected static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        protected static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>A blank clip of the given length.</summary>
        protected static AudioClip Clip(string name, float seconds = 1f)
        {
            return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        }
    }
}
