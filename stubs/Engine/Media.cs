// Stand-in for the Unity engine: sound, animation, particles, camera, sprites, meshes and canvas groups. Nothing is
// drawn; each keeps the state the game sets, and a sound heard is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        float _end;
        bool _paused;

        public AudioClip clip;
        public float pitch = 1;
        public float volume = 1;

        /// <summary>
        /// The end time comes from the clip length alone, ignoring pitch; in Unity a higher pitch
        /// ends the clip sooner.
        /// </summary>
        public bool isPlaying => !_paused && Time.realtimeSinceStartup < _end;

        public void Play()
        {
            _paused = false;
            _end = Time.realtimeSinceStartup + (clip ? clip.length : 0);
            if (!AudioListener.pause)
                Console.WriteLine("[Sound] " + (clip ? clip.name : "(no clip)"));
        }

        public void Pause() => _paused = true;
    }

    public struct AnimatorStateInfo
    {
        internal string _name;

        public bool IsName(string name) => _name == name;
    }

    // Keeps the state and the parameters; there are no clips.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        string _state = "";

        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => _state = stateName;
        /// <summary>
        /// The state switches at once here; in Unity, GetCurrentAnimatorStateInfo reports the old
        /// state until the transition ends.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => _state = stateName;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        /// <summary>
        /// The trigger stays set here; Unity clears it once a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => _parameters[name] = true;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out var v) ? (float)v : 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { _name = _state };
    }

    public class ParticleSystem : Component
    {
        float _simulationSpeed = 1;
        bool _emission = true;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule { _system = this };
        public EmissionModule emission => new EmissionModule { _system = this };

        public void Play() => isPlaying = true;

        public struct MainModule
        {
            internal ParticleSystem _system;

            public float simulationSpeed { get => _system._simulationSpeed; set => _system._simulationSpeed = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem _system;

            public bool enabled { get => _system._emission; set => _system._emission = value; }
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientEquatorColor;
    }

    public class Mesh : Object
    {
        List<int[]> _subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];

        public int subMeshCount => _subMeshes.Count;
        public int[] triangles { get => GetTriangles(0); set => SetTriangles(value, 0); }

        public int[] GetTriangles(int submesh) => (int[])_subMeshes[submesh].Clone();
        public void SetTriangles(int[] triangles, int submesh) => _subMeshes[submesh] = (int[])triangles.Clone();

        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance",
            vertices = (Vector3[])vertices.Clone(),
            normals = (Vector3[])normals.Clone(),
            _subMeshes = _subMeshes.Select(t => (int[])t.Clone()).ToList()
        };
    }

    public class MeshFilter : Component
    {
        bool _own;

        public Mesh sharedMesh;

        // Reading mesh gives this object its own copy, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!_own && sharedMesh)
                {
                    sharedMesh = sharedMesh.Copy();
                    _own = true;
                }
                return sharedMesh;
            }
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}
