// Stand-in for the rest of the game: its math helpers (RWCustom, computed for real), colours,
// music player, More Slugcats' enums and void chains, and Jolly Co-op's player options.
using System;
using UnityEngine;

public struct HSLColor(float hue, float saturation, float lightness)
{
    public float hue = hue, saturation = saturation, lightness = lightness;

    public static HSLColor Lerp(HSLColor a, HSLColor b, float t) =>
        new(Mathf.Lerp(a.hue, b.hue, t), Mathf.Lerp(a.saturation, b.saturation, t), Mathf.Lerp(a.lightness, b.lightness, t));
}

namespace RWCustom
{
    public struct IntVector2(int x, int y)
    {
        public int x = x, y = y;

        public static Vector2 ToVector2(IntVector2 v) => new(v.x, v.y);
        public static IntVector2 operator +(IntVector2 a, IntVector2 b) => new(a.x + b.x, a.y + b.y);
        public static bool operator ==(IntVector2 a, IntVector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(IntVector2 a, IntVector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is IntVector2 v && v == this;
        public override int GetHashCode() => x * 7919 + y;
        public override string ToString() => $"({x}, {y})";
    }

    public static class Custom
    {
        public static RainWorld rainWorld;

        public static float Dist(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 DirVec(Vector2 a, Vector2 b) => (b - a).normalized;
        public static float VecToDeg(Vector2 v) => (float)(Math.Atan2(v.x, v.y) * 180.0 / Math.PI);
        public static Vector2 DegToVec(float deg) => new((float)Math.Sin(deg * Math.PI / 180.0), (float)Math.Cos(deg * Math.PI / 180.0));
        public static float AimFromOneVectorToAnother(Vector2 a, Vector2 b) => VecToDeg(b - a);
        public static Vector2 RNV() => DegToVec(UnityEngine.Random.value * 360f);
        public static float LerpMap(float val, float fromA, float fromB, float toA, float toB) => Mathf.Lerp(toA, toB, Mathf.InverseLerp(fromA, fromB, val));
        public static float LerpCircEaseOut(float a, float b, float t) => Mathf.Lerp(a, b, (float)Math.Sqrt(1f - Math.Pow(Mathf.Clamp01(t) - 1f, 2)));
        public static float Decimal(float f) => f - Mathf.Floor(f);
        public static int ManhattanDistance(WorldCoordinate a, WorldCoordinate b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);

        public static Color HSL2RGB(float h, float sl, float l)
        {
            float Channel(float t)
            {
                t = Decimal(t);
                var q = l < 0.5f ? l * (1f + sl) : l + sl - l * sl;
                var p = 2f * l - q;
                return t < 1f / 6f ? p + (q - p) * 6f * t : t < 0.5f ? q : t < 2f / 3f ? p + (q - p) * (2f / 3f - t) * 6f : p;
            }
            return new Color(Channel(h + 1f / 3f), Channel(h), Channel(h - 1f / 3f));
        }
    }
}

namespace Music
{
    public class MusicPlayer
    {
        public string song;

        public void GameRequestsSong(MusicEvent musicEvent) => song = musicEvent.songName;

        public void GameRequestsSongStop(StopMusicEvent stopEvent)
        {
            if (stopEvent.type == StopMusicEvent.Type.AllSongs || stopEvent.songName == song) song = null;
        }

        /// <summary>
        /// Songs are dropped here at once and fadeOutTime is ignored, whereas the game's player
        /// fades out each song that isn't a ghost's over that time.
        /// </summary>
        public void FadeOutAllNonGhostSongs(float fadeOutTime) => Hooks.Chain<On.Music.MusicPlayer.orig_FadeOutAllNonGhostSongs>((self, t) => self.song = null)(this, fadeOutTime);
    }
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class MSCSoundID
        {
            public static readonly SoundID Cap_Bump_Vengeance = new("Cap_Bump_Vengeance", true);
            public static readonly SoundID Chain_Lock = new("Chain_Lock", true);
            public static readonly SoundID Chain_Break = new("Chain_Break", true);
            public static readonly SoundID Core_On = new("Core_On", true);
            public static readonly SoundID Core_Removed = new("Core_Removed", true);
        }

        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Rivulet = new("Rivulet", true);
        }
    }

    /// <summary>A chain of the void stretched between two points of a room.</summary>
    public class VoidChain(Room room, Vector2 posA, Vector2 posB) : CosmeticSprite
    {
        public Vector2 stuckPosA = posA;
        public float proximityAlpha, colorFlash;
    }
}

namespace JollyCoop
{
    public static class JollyCustom
    {
        /// <summary>
        /// Four blank option sets are kept here, with playerClass null until set, instead of the
        /// options the game saves; indexes 4 and up throw.
        /// </summary>
        static readonly JollyPlayerOptions[] options = [new(), new(), new(), new()];

        public static JollyPlayerOptions JollyOptions(int playerNumber) => options[playerNumber];
    }

    public class JollyPlayerOptions
    {
        public SlugcatStats.Name playerClass;
    }
}
