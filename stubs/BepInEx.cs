// Stand-in for the BepInEx mod loader: the plug-in attribute the loader looks for, the plug-in base
// class, and the loader's config folder.
using System;
using System.IO;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public Version Version { get; } = new(Version);
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
    }

    public static class Paths
    {
        /// <summary>The loader's config folder; the host sets it, by default BepInEx/config under the working folder.</summary>
        public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
    }
}
