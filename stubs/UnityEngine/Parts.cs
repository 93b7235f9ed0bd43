// Stand-in for Unity's scene parts (camera, renderers, materials, physics bodies, colliders, sound, gizmos): plain state, no drawing, solver or sound output.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>A camera: the main one by tag, and screen pixels to world points.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float aspect => Screen.width / (float)Screen.height;

        // The camera looks along its +Z; screen.z is the distance in front of it.
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float halfH = orthographic ? orthographicSize : screen.z * MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
            float halfW = halfH * aspect;
            var local = new Vector3((screen.x / Screen.width * 2f - 1f) * halfW, (screen.y / Screen.height * 2f - 1f) * halfH, screen.z);
            return transform.TransformPoint(local);
        }
    }

    /// <summary>What draws an object: materials, shadows, sorting.</summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        [SerializeField] int m_SortingOrder;
        [NonSerialized] Material m_Own;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool receiveShadows { get => m_ReceiveShadows; set => m_ReceiveShadows = value; }
        public ShadowCastingMode shadowCastingMode { get => m_ShadowCastingMode; set => m_ShadowCastingMode = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        // The renderer's own copy: made on the first read (or when the shared one was swapped since) and drawn from then on.
        public Material material
        {
            get
            {
                if (m_Own == null || !ReferenceEquals(sharedMaterial, m_Own))
                    sharedMaterial = m_Own = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return m_Own;
            }
            set => sharedMaterial = m_Own = value;
        }
    }

    /// <summary>Draws a mesh.</summary>
    public class MeshRenderer : Renderer { }

    /// <summary>Draws a sprite, tinted.</summary>
    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    /// <summary>Holds the mesh a MeshRenderer draws (mesh and sharedMesh are one object here).</summary>
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    /// <summary>A mesh asset (no geometry here).</summary>
    public class Mesh : Object { }

    /// <summary>A material: a colour and named float properties.</summary>
    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
            foreach (var f in source.floats) floats[f.Key] = f.Value;
        }
        public Color color { get => m_Color; set => m_Color = value; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    /// <summary>A sprite asset (the host makes blank ones).</summary>
    public class Sprite : Object { }

    /// <summary>A light: range.</summary>
    public class Light : Behaviour
    {
        [SerializeField] float m_Range = 10f;
        public float range { get => m_Range; set => m_Range = value; }
    }

    /// <summary>A line through a list of points.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] Color m_EndColor = Color.white;
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>A physics body: velocity changed by forces, moved by its velocity each fixed step (no gravity, no contacts).</summary>
    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_IsKinematic;
        [NonSerialized] Vector3 m_Velocity;
        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Velocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: m_Velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: m_Velocity += force * (1f / mass); break;
                default: m_Velocity += force; break;
            }
        }

        internal void Simulate(float dt)
        {
            if (!isKinematic) transform.position += m_Velocity * dt;
        }
    }

    /// <summary>A collision shape; its body is the nearest Rigidbody up the hierarchy.</summary>
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
    }

    /// <summary>A box collision shape.</summary>
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
    }

    /// <summary>A sphere collision shape.</summary>
    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
    }

    /// <summary>Where two colliders touch.</summary>
    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>What OnCollisionEnter receives: the other body, the speed between them, the contacts.</summary>
    public class Collision
    {
        public Collision(Rigidbody rigidbody, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.rigidbody = rigidbody;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts ?? new ContactPoint[0];
        }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public int contactCount => contacts.Length;
    }

    /// <summary>A particle effect: playing or not.</summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        public bool isPlaying => m_Playing;
        public void Play() => m_Playing = true;
    }

    /// <summary>Plays a clip; it counts as playing until stopped or, unlooped, until the clip's length at its pitch has passed.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_PanStereo;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] AudioMixerGroup m_Output;
        [NonSerialized] bool m_Started;
        [NonSerialized] float m_StartTime;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = value; }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public float panStereo { get => m_PanStereo; set => m_PanStereo = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        // Without a clip there is nothing to play.
        public void Play() { m_Started = clip != null; m_StartTime = Time.unscaledTime; }
        public void Stop() => m_Started = false;
        public bool isPlaying => m_Started && clip != null
            && (loop || pitch == 0f || Time.unscaledTime - m_StartTime < clip.length / Math.Abs(pitch));
    }

    /// <summary>A sound clip: its length (no sample data).</summary>
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;
        public float length => m_Length;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_Length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
    }

    /// <summary>Editor drawing helpers; draw nothing here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer output a source can route to.</summary>
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }

    /// <summary>Sorts a group of renderers as one.</summary>
    public class SortingGroup : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
