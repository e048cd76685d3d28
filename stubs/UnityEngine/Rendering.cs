// Stand-in for the Unity engine's textures, sprites, materials, renderers, particles, colliders and
// cameras. Textures keep real pixels (PNG through StbImageSharp, row 0 at the bottom) and cameras
// do the real orthographic conversions; drawing itself is not done.
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Takes the image's own size; rows are turned so that row 0 is the bottom one.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (System.Exception) { return false; }
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = 4 * (x + (height - 1 - y) * width);
                    pixels[x + y * width] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            return true;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new System.ArgumentException("Texture rectangle is out of bounds");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                System.Array.Copy(pixels, x + (y + row) * width, block, row * blockWidth, blockWidth);
            return block;
        }

        // A pixel outside the texture is left alone.
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[x + y * width] = color;
        }

        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }

        /// <summary>
        /// The pixels are stored as soon as they are set, so nothing is uploaded here. In Unity,
        /// changes reach the GPU only after Apply.
        /// </summary>
        public void Apply() { }

        internal override Object Clone()
        {
            Texture2D copy = new Texture2D(width, height) { name = name };
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        // Nothing is drawn, so there is no picture memory to free.
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture and pivot are ignored in this stub, and the sprite keeps only the rect
            // and a pixelsPerUnit of 100. Unity keeps the texture and pivot.
            return new Sprite { rect = rect, pixelsPerUnit = 100 };
        }
    }

    public sealed class Shader : Object
    {
        static readonly HashSet<string> keywords = new HashSet<string>();

        /// <summary>
        /// This stub always returns a new shader with the given name. Unity returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
    }

    // Materials are not drawn, so their properties are not kept.
    public sealed class Material : Object
    {
        public Material(Shader shader) { name = shader.name; }

        public void SetFloat(string property, float value) { }
        public void SetTexture(string property, Texture texture) { }
        public void SetTextureScale(string property, Vector2 scale) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// In this stub this is the shared material itself. Unity's material getter gives the
        /// renderer its own copy of the shared material.
        /// </summary>
        public Material material { get { return sharedMaterial; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class LineRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer { }
    public sealed class ParticleSystemRenderer : Renderer { }

    // Particles are not drawn, so none are made.
    public sealed class ParticleSystem : Component
    {
        public MainModule main { get { return new MainModule(); } }

        public void Play() { }
        public void Clear() { }
        public void Emit(int count) { }

        public struct MainModule
        {
            public MinMaxCurve startSpeed { set { } }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float min, float max) { }
        }
    }

    public class Collider : Component { }
    public sealed class BoxCollider : Collider { }

    public class Collider2D : Behaviour
    {
        // The size of the object's sprite times its lossy scale, centred on the object.
        public Bounds bounds
        {
            get
            {
                SpriteRenderer r = GetComponent<SpriteRenderer>();
                Vector2 size = r != null && r.sprite != null ? r.sprite.rect.size / r.sprite.pixelsPerUnit : Vector2.zero;
                return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D { }

    public enum CameraClearFlags { SolidColor = 2, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public float aspect
        {
            get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; }
        }

        int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // The picture is not drawn.
        public void Render() { }

        // z is the distance in front of the camera, which looks along its own forward axis.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect;
            float y = (position.y / pixelHeight - 0.5f) * 2 * orthographicSize;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2 * orthographicSize * aspect) + 0.5f, local.y / (2 * orthographicSize) + 0.5f, local.z);
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// No pixels are copied in this stub. Unity draws the source texture into the destination.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
