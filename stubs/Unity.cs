// Stand-in for Unity's engine (UnityEngine) and the Futile 2D layer (the global F* types) that the
// game draws with: plain data holders, with the math of Mathf, Vector2 and Color done for real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
    }

    public class MonoBehaviour : Object
    {
    }

    public static class Debug
    {
        /// <summary>
        /// These write to standard output here, where Unity writes to its own log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception e) => Console.WriteLine("[Exception] " + e);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a == b ? 0f : Clamp01((value - a) / (b - a));
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Random
    {
        static readonly System.Random random = new();
        /// <summary>
        /// Only values below 1 come out here, because NextDouble never reaches 1, whereas Unity's
        /// Random.value can return 1 itself.
        /// </summary>
        public static float value => (float)random.NextDouble();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + value * (max - min);
    }

    public struct Vector2(float x, float y)
    {
        public float x = x, y = y;
        public static Vector2 zero => new(0f, 0f);
        public static Vector2 up => new(0f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        /// <summary>
        /// Only an exact zero length gives zero here, whereas Unity also gives zero for lengths of
        /// 1e-5 or less.
        /// </summary>
        public Vector2 normalized => magnitude > 0f ? this / magnitude : zero;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector4(float x, float y, float z, float w)
    {
        public float x = x, y = y, z = z, w = w;
    }

    public struct Color(float r, float g, float b, float a = 1f)
    {
        public float r = r, g = g, b = b, a = a;
        public static Color red => new(1f, 0f, 0f);
        public static Color white => new(1f, 1f, 1f);
        public static Color cyan => new(0f, 1f, 1f);
        public static Color clear => new(0f, 0f, 0f, 0f);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public static Color operator *(Color c, float d) => new(c.r * d, c.g * d, c.b * d, c.a * d);
        public static implicit operator Vector4(Color c) => new(c.r, c.g, c.b, c.a);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, object> globals = [];
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[name] = value;
        public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out var v) ? (float)v : 0f;
        public static Vector4 GetGlobalVector(string name) => globals.TryGetValue(name, out var v) ? (Vector4)v : default;
    }

    public class Texture2D : Object
    {
        public readonly int width, height;
        readonly Color[] pixels;

        internal Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Coordinates outside the texture throw here, or read from another row when x alone is out
        /// of range, whereas Unity clamps or repeats them by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// This is empty here, since SetPixel already holds the pixels, whereas Unity's Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps)
        {
        }
    }

    /// <summary>
    /// A bundle is a text file here: one asset name a line ('#' starts a comment). Every asset it
    /// names loads as a blank asset of that name.
    /// </summary>
    public class AssetBundle : Object
    {
        string[] names;

        public static AssetBundle LoadFromMemory(byte[] binary) => new()
        {
            names = Encoding.UTF8.GetString(binary).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#').ToArray()
        };

        public T LoadAsset<T>(string name) where T : Object
        {
            if (destroyed || !names.Contains(name)) return null;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// The argument is ignored here, so assets already loaded stay usable, whereas Unity
        /// destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}

public class FNode
{
    public float x, y, alpha = 1f, rotation, scaleX = 1f, scaleY = 1f;
    public bool isVisible = true;
    public FContainer container;

    public float scale
    {
        get => scaleX;
        set => scaleX = scaleY = value;
    }

    public void SetPosition(UnityEngine.Vector2 pos)
    {
        x = pos.x;
        y = pos.y;
    }

    public void RemoveFromContainer()
    {
        container?.children.Remove(this);
        container = null;
    }
}

public class FContainer : FNode
{
    public readonly List<FNode> children = [];

    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }
}

public class FSprite(string elementName) : FNode
{
    public FAtlasElement element = Futile.atlasManager.GetElementWithName(elementName);
    public UnityEngine.Color color = UnityEngine.Color.white;
    public FShader shader;
    public float anchorX = 0.5f, anchorY = 0.5f;

    public float width
    {
        get => Math.Abs(element.sourceSize.x * scaleX);
        set => scaleX = value / element.sourceSize.x;
    }

    public float height
    {
        get => Math.Abs(element.sourceSize.y * scaleY);
        set => scaleY = value / element.sourceSize.y;
    }
}

public class FLabel : FNode
{
    public string text;
    public UnityEngine.Color color = UnityEngine.Color.white;
}

/// <summary>An atlas element: art is not here, so each element is a blank 20 by 20 of its name.</summary>
public class FAtlasElement
{
    public string name;
    public UnityEngine.Vector2 sourceSize = new(20f, 20f);
}

public class FAtlasManager
{
    public FAtlasElement GetElementWithName(string elementName) => new() { name = elementName };
}

public class FShader
{
    public string name;
    public UnityEngine.Shader shader;

    public static FShader CreateShader(string shaderShortName, UnityEngine.Shader shader) => new() { name = shaderShortName, shader = shader };
}

public class FScreen
{
    public float renderScale = 1f;
}

public static class Futile
{
    public static FScreen screen = new();
    public static FAtlasManager atlasManager = new();
}
