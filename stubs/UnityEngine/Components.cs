// Stand-in for Unity's engine: plain physics, rendering, audio and UI components, and the Android
// activity (a host with ad and analytics services) that UnityCallJava talks to.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionZ = 8 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        /// <summary>The physics step moves a body along no frozen axis.</summary>
        public RigidbodyConstraints constraints;

        /// <summary>The velocity with its frozen axes taken out.</summary>
        internal Vector3 Constrained(Vector3 v)
        {
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            return v;
        }

        /// <summary>Pushes the body away from position, weaker with distance, not at all past radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (distance > explosionRadius) return;
            velocity += away.normalized * (explosionForce * (1 - distance / explosionRadius) * Engine.FixedStep);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    /// <summary>There are no meshes here: a mesh collider is a box of the size the host gives it.</summary>
    public class MeshCollider : BoxCollider
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        public Collision(Collider other) { collider = other; }

        public Collider collider { get; }
        public Transform transform { get { return collider.transform; } }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool m_ownMaterial;

        /// <summary>The first access gives this renderer its own copy of its shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_ownMaterial)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    m_ownMaterial = true;
                }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute;
        bool m_playing;
        float m_startTime;

        /// <summary>From Play until Stop or Pause, or until a clip that does not loop has run its length.</summary>
        public bool isPlaying { get { return m_playing && clip != null && (loop || Time.time - m_startTime < clip.length); } }

        public void Play() { m_playing = true; m_startTime = Time.time; }
        public void Pause() { m_playing = false; }
        public void Stop() { m_playing = false; }
    }

    /// <summary>
    /// The Android side. Each call is printed; the activity answers where the game waits for an answer,
    /// on a later frame, through UnitySendMessage to the object named "UnityCallJava".
    /// </summary>
    public class AndroidJavaObject
    {
        /// <summary>Settings of the ad service: whether the revive ad is ready, and whether it is watched.</summary>
        public static bool AdReady = true, AdWatched = true;
        /// <summary>Every call that reached the activity, as printed.</summary>
        public static readonly List<string> Calls = new List<string>();

        public void Call(string methodName, params object[] args)
        {
            string line = methodName + "(" + string.Join(", ", args) + ")";
            Calls.Add(line);
            Console.WriteLine("[activity] " + line);
            string ad = args.Length > 0 ? args[0] as string : null;
            if (methodName == "isAdReady") Answer("AndroidAdCheck", (AdReady ? "1#" : "0#") + ad);
            if (methodName == "openAd" && ad == "level_fail_mfzs") Answer("JavaAdCallBack", (AdWatched ? "1#" : "0#") + ad);
            if (methodName == "openExitGame") Application.Quit();
        }

        /// <summary>getGiftCtrlFlagUse answers 0, isMoreGameBtn false; orderPay is never paid.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        static void Answer(string method, string message)
        {
            Engine.Post(() =>
            {
                GameObject receiver = GameObject.Find("UnityCallJava");
                if (receiver) receiver.SendMessage(method, message);
            });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        /// <summary>The current activity on Android; null elsewhere.</summary>
        public T GetStatic<T>(string fieldName)
        {
            object activity = Application.platform == RuntimePlatform.Android ? new AndroidJavaObject() : null;
            return (T)activity;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction m_listeners;

        public void AddListener(UnityAction call) { m_listeners += call; }
        public void Invoke() { m_listeners?.Invoke(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}
