// Stand-in for the Unity engine: art, camera, Animator (clip events from the scene list), sound and 2D physics; nothing renders or plays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>A texture that keeps its size; LoadImage reads the size of PNG bytes.</summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] data)
        {
            // Only a PNG's size is read, from its header, and no pixels are kept; JPG data, which
            // Unity also decodes, gives false and leaves the size as it was.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        /// <summary>A blank PNG of this size.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width * 4; x++) raw.WriteByte(255);
            }
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 6, 0, 0, 0 });
            var zipped = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(zipped, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(z);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length }, 0, 4);
            s.Write(head, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Linq.Enumerable.Concat(head, data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }

        /// <summary>Blank art: every pixel is white.</summary>
        public Color GetPixelBilinear(float u, float v) { return Color.white; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public Vector4 border { get { return Vector4.zero; } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = "Sprite" };
        }

        /// <summary>
        /// The pixelsPerUnit argument is ignored, so bounds always take 100 pixels per unit, unlike
        /// Unity, which scales by it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Shader : Object { }

    /// <summary>A material that keeps the properties set on it.</summary>
    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Material source) { properties = new System.Collections.Generic.Dictionary<string, object>(source.properties); name = source.name; }
        public Material(Shader shader) { }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { object v; return properties.TryGetValue(name, out v) ? (Color)v : Color.clear; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { object v; return properties.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return (Camera)EngineLoop.LiveComponents(true).FirstOrDefault(c => c is Camera cam && cam.enabled && cam.CompareTag("MainCamera"));
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Always maps as an orthographic camera with no rotation, where Unity also handles
            // perspective cameras; with the fixed portrait screen and size 5, a pixel is 10/1920
            // world units.
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, p.z + c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * pixelsPerUnit + Screen.width / 2f, (p.y - c.y) * pixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        /// <summary>
        /// The ray always points along world forward, not along the camera's own facing as in
        /// Unity.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
    }

    /// <summary>
    /// The events an animation clip calls: when the trigger is set (or, with an empty trigger, when
    /// the Animator is enabled), each method is sent to the object after the clip's length; and the
    /// active state the clip animates of an object under the Animator's (path), set or flipped.
    /// The scene list gives them; clips are art and are not here.
    /// </summary>
    [Serializable]
    public class ClipEvents
    {
        public string trigger;
        public float length;
        public string[] methods = new string[0];
        public bool inTurn;
        public int turn;
        public string path;
        public bool active, flip;
    }

    public sealed class Animator : Behaviour
    {
        [SerializeField] List<ClipEvents> m_ClipEvents = new List<ClipEvents>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;

        /// <summary>Scene list: the methods the clip for this trigger calls as animation events, when it ends.</summary>
        public void AddClipEvents(string trigger, float length, params string[] methods)
        {
            m_ClipEvents.Add(new ClipEvents { trigger = trigger, length = length, methods = methods });
        }

        /// <summary>Scene list: a trigger that moves the state machine through clips in turn (open, then close, ...); each calls its one method.</summary>
        public void AddClipStates(string trigger, float length, params string[] methodPerState)
        {
            m_ClipEvents.Add(new ClipEvents { trigger = trigger, length = length, methods = methodPerState, inTurn = true });
        }

        /// <summary>Scene list: an object under this one (a path) that the clip for this trigger shows or hides, or with flip shows when hidden and hides when shown.</summary>
        public void AddClipActive(string trigger, float length, string path, bool active, bool flip = false)
        {
            m_ClipEvents.Add(new ClipEvents { trigger = trigger, length = length, path = path, active = active, flip = flip });
        }

        void OnEnable() { Play(string.Empty); }

        void Play(string trigger)
        {
            foreach (ClipEvents clip in m_ClipEvents.Where(c => (c.trigger ?? string.Empty) == trigger))
            {
                string[] methods = clip.inTurn ? new[] { clip.methods[clip.turn++ % clip.methods.Length] } : clip.methods;
                EngineLoop.After(clip.length, () =>
                {
                    if (this == null || !isActiveAndEnabled) return;
                    foreach (string method in methods) gameObject.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
                    Transform animated = string.IsNullOrEmpty(clip.path) ? null : transform.Find(clip.path);
                    if (animated != null) animated.gameObject.SetActive(clip.flip ? !animated.gameObject.activeSelf : clip.active);
                });
            }
        }

        public void SetLayerWeight(int layerIndex, float weight) { parameters["layer" + layerIndex] = weight; }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (isActiveAndEnabled) Play(name);
        }

        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports one second, whereas Unity gives the clip's real length.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float time;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, since nothing plays; in Unity it turns false
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; time = 0; }
        public void Pause() { isPlaying = false; }
    }

    public sealed class ParticleSystem : Component
    {
        public void Emit(int count) { }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>Nothing is drawn, so nothing is hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return default(RaycastHit2D); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return default(RaycastHit2D); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return default(RaycastHit2D); }
        public static Collider2D OverlapPoint(Vector2 point) { return null; }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct LayerMask
    {
        static readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                // An unknown name is added as a new layer and gets a bit, whereas Unity's GetMask
                // skips names that have no layer.
                if (!names.Contains(n)) names.Add(n);
                mask |= 1 << names.IndexOf(n);
            }
            return mask;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool, string> callback);
    }
}

namespace UnityEngine
{
    /// <summary>The platform's game service sign-in: none on this device.</summary>
    public static class Social
    {
        class NoPlatformUser : SocialPlatforms.ILocalUser
        {
            public void Authenticate(Action<bool, string> callback) { callback(false, "No social platform on this device"); }
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new NoPlatformUser();
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility { }
}

namespace UnityEngine.Analytics
{
    public static class Analytics { }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer that keeps its exposed parameters.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Always true, even for a name no mixer exposes, where Unity returns false.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
