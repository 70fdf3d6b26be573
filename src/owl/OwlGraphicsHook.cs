/*
 * Gives the nightowl slugcat a hologram look: after the game sets up a player's sprites, every
 * sprite except index 9 is switched to the "Hologram" shader.
 */
using BepInEx;
using RWCustom;
using UnityEngine;
using SlugBase.Features;
using static SlugBase.Features.FeatureTypes;
using SlugBase.SaveData;
using Mono.Cecil.Cil;

namespace Selralin.owl
{
	internal static class OwlGraphicsHook
	{

		public static void OnModsInit()
		{
			On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
		}
		public static void Disable()
		{
			On.PlayerGraphics.InitiateSprites -= PlayerGraphics_InitiateSprites;
		}

		private static void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
		{
			orig(self, sLeaser, rCam);

			// Other slugcats keep their sprites unchanged.
			if (self.player.slugcatStats.name != SlugName.Owl)
				return;

			for (int i = 0; i < sLeaser.sprites.Length; i++)
			{
				if (i == 9)
					continue;
				sLeaser.sprites[i].shader = rCam.game.rainWorld.Shaders["Hologram"];
			}

		}
	}
}
