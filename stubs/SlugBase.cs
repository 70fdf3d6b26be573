// A small working replacement for the SlugBase library: characters and menu scenes registered from
// their JSON by its "id" (parsing by Newtonsoft.Json), and a character's custom colours.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SlugBase
{
    public readonly struct JsonAny(JToken token)
    {
        public static JsonAny Parse(string text) => new(JToken.Parse(text));

        public JObject AsObject() => (JObject)token;
    }

    /// <summary>Entries made from JSON objects, keyed by their "id".</summary>
    public class JsonRegistry<TKey, TValue>(Func<string, TKey> key, Func<JObject, TValue> create)
    {
        readonly Dictionary<TKey, TValue> entries = [];

        public IEnumerable<TValue> Values
        {
            get { lock (entries) return entries.Values.ToList(); }
        }

        public void Add(JObject json)
        {
            lock (entries) entries[key((string)json["id"])] = create(json);
        }

        public bool Remove(TKey id)
        {
            lock (entries) return entries.Remove(id);
        }

        public bool TryGet(TKey id, out TValue value)
        {
            lock (entries) return entries.TryGetValue(id, out value);
        }
    }

    public class SlugBaseCharacter(JObject json)
    {
        public static readonly JsonRegistry<SlugcatStats.Name, SlugBaseCharacter> Registry = new(id => new(id, false), j => new(j));

        public readonly JObject json = json;
    }
}

namespace SlugBase.Assets
{
    public class CustomScene(JObject json)
    {
        public static readonly JsonRegistry<Menu.MenuScene.SceneID, CustomScene> Registry = new(id => new(id, false), j => new(j));

        public readonly JObject json = json;
    }
}

namespace SlugBase.DataTypes
{
    /// <summary>A custom colour of the character's JSON ("custom_colors" feature), by name.</summary>
    public class PlayerColor(string name)
    {
        public Color? GetColor(PlayerGraphics graphics)
        {
            if (!SlugBaseCharacter.Registry.TryGet(graphics.player.slugcatStats.name, out var character)
                || character.json["features"]?["custom_colors"]?.FirstOrDefault(c => (string)c["name"] == name) is not JToken color)
                return null;
            var hex = Convert.ToUInt32(((string)color["story"]).TrimStart('#'), 16);
            return new Color((hex >> 16 & 255) / 255f, (hex >> 8 & 255) / 255f, (hex & 255) / 255f);
        }
    }
}

namespace SlugBase.Features
{
    public static class FeatureTypes
    {
    }
}
