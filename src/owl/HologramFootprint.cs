/*
 * A room object that leaves a trail of fading cyan hologram marks at a player's lower body chunk
 * and draws lines from the player to living Overseers in the room. A fixed pool of FootprintData
 * entries is reused. Update places a new mark in a free slot whenever a cooldown counter runs out,
 * then ages every mark. InitiateSprites allocates a hologram quad and a glow per pool slot plus a
 * set of line sprites. DrawSprites places them from the pool state and hides free slots.
 * PausedUpdate keeps the effect moving while the game is paused.
 */
using System;
using System.Linq;
using BepInEx;
using RWCustom;
using UnityEngine;
using SlugBase.Features;
using static SlugBase.Features.FeatureTypes;
using SlugBase.SaveData;
using Mono.Cecil.Cil;
using Kittehface.Framework20;

namespace Selralin.owl
{
    class HologramFootprint:UpdatableAndDeletable,IDrawable,IPausedUpdate
    {
        public HologramFootprint(Player player)
        {
            this.player = player;
            datas = new FootprintData[Length];
            // Each slot starts with lifeTime 0, so the whole pool is free at creation.
            for(int i = 0; i < Length; i++)
            {
                datas[i] = new FootprintData();

            }
        }
        public override void Update(bool eu)
        {
            base.Update(eu);
            if (slatedForDeletetion)
                return;
            // The cooldown only counts down while the player is out of shortcuts and canJump is
            // positive, so it pauses otherwise.
            if (!player.inShortcut && player.canJump > 0)
            {
                if(counter > 0)
                    counter--;


                if (CanCreate)
                {
                    // This finds the lowest-index free slot. When all slots are busy, nothing
                    // spawns and the counter stays at zero, so the next tick tries again.
                    var unused = datas.Where(i => i.CanUse);
                    if (unused.Any())
                    {
                        unused.First().BuildNewPos(player.bodyChunks[1].pos,player.bodyChunks[1].vel);
                        // The random int is 2 to 6, scaled by a factor mapped from lower-chunk
                        // speed (0 gives 2, 20 gives 0.5). Standing still gives a 4–12 tick wait;
                        // at speed 10 the factor is 1.25, so a roll of 3 gives 3. Faster movement
                        // makes a denser trail.
                        counter = (int)(UnityEngine.Random.Range(2, 7)*Custom.LerpMap(player.bodyChunks[1].vel.magnitude,20,0,0.5f,2));
                    }
                }
            }

            // Every mark ages each tick even when no new one spawns, so the trail fades while the
            // player is in a shortcut or airborne.
            foreach (var item in datas)
                item.Update();
        }

        public override void PausedUpdate()
        {
            base.PausedUpdate();
            // Update is forwarded only while the game is paused, so normal ticks are not run
            // twice.
            if (room != null && room.game.paused)
                Update(false);
        }

        public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // Sprite layout: indices 0–39 are hologram quads, 40–79 are the matching glows, and
            // 80–89 are Overseer lines.
            sLeaser.sprites = new FSprite[Length * 2 + Line];
            for (int i = 0; i < Length; i++)
            {
                sLeaser.sprites[i] = new FSprite("Futile_White");
                sLeaser.sprites[i].shader = rCam.game.rainWorld.Shaders["Hologram"];

                sLeaser.sprites[Length + i] = new FSprite("Futile_White");
                sLeaser.sprites[Length + i].shader = rCam.game.rainWorld.Shaders["LightSource"];

                sLeaser.sprites[Length + i].color = sLeaser.sprites[i].color = Color.cyan;
            }

            for(int i = 0; i < Line; i++)
            {
                sLeaser.sprites[OverseerLine(i)] = new FSprite("pixel");
                sLeaser.sprites[OverseerLine(i)].shader = rCam.game.rainWorld.Shaders["Hologram"];
                sLeaser.sprites[OverseerLine(i)].color = Color.cyan;

                // With the anchor at the bottom, each line starts at the player and extends along
                // its rotation by its height.
                sLeaser.sprites[OverseerLine(i)].anchorY = 0;
            }
            AddToContainer(sLeaser, rCam, null);
        }

        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Once the room is gone, the object marks itself for deletion and releases its sprites
            // instead of drawing.
            if (room == null || slatedForDeletetion)
            {
                slatedForDeletetion = true;
                sLeaser.CleanSpritesAndRemove();
                return;
            }

            for (int j = 0; j < Length; j++)
            {
                if (!datas[j].CanUse)
                {
                    sLeaser.sprites[j].isVisible = true;
                    sLeaser.sprites[Length + j].isVisible = true;
                    var pos = Vector2.Lerp(datas[j].lastPos, datas[j].pos, timeStacker);
                    sLeaser.sprites[Length + j].x = sLeaser.sprites[j].x = pos.x - camPos.x;
                    sLeaser.sprites[Length + j].y = sLeaser.sprites[j].y = pos.y - camPos.y;
                    sLeaser.sprites[Length + j].alpha = datas[j].Alpha(timeStacker);
                    // The quad's alpha is raised to the power 0.3, so it stays brighter than the
                    // glow as a mark fades; a glow alpha of 0.5 gives a quad alpha of about 0.81.
                    sLeaser.sprites[j].alpha = Mathf.Pow(datas[j].Alpha(timeStacker), 0.3f);
                    // The glow is a square 10 × scale.y wide, twice the quad's height.
                    sLeaser.sprites[Length + j].width = sLeaser.sprites[Length + j].height = datas[j].scale.y * 2f * 5f;

                    sLeaser.sprites[j].width = datas[j].scale.x * 5f;
                    sLeaser.sprites[j].height = datas[j].scale.y * 5f;
                }
                else
                {
                    sLeaser.sprites[j].isVisible = false;
                    sLeaser.sprites[Length + j].isVisible = false;
                }
            }

            int lines = 0;

            //添加星际蒙皮索敌范围特效
            foreach (var cr in room.abstractRoom.creatures.Where(i=>i.creatureTemplate.type == CreatureTemplate.Type.Overseer && i.state.alive))
            {
                // Only Line lines exist, so any Overseers beyond the first ten are not drawn.
                if (lines == Line)
                    break;

                // Overseers that are realized and zipping between positions are skipped.
                if (cr.realizedCreature is Overseer overseer && overseer.mode == Overseer.Mode.Zipping)
                    continue;

                var distance = Custom.Dist(player.mainBodyChunk.pos, cr.realizedCreature.mainBodyChunk.pos);
                sLeaser.sprites[OverseerLine(lines)].SetPosition(player.mainBodyChunk.pos - camPos);
                sLeaser.sprites[OverseerLine(lines)].height = distance;
                sLeaser.sprites[OverseerLine(lines)].rotation = Custom.VecToDeg(Custom.DirVec(player.mainBodyChunk.pos, cr.realizedCreature.mainBodyChunk.pos));
                sLeaser.sprites[OverseerLine(lines)].isVisible = true;
                // Alpha is 0 beyond 700 units and 1 within 300. Between 250 and 50 units the line
                // shifts to red and thickens; at 150 it is half red with a width of 2.25.
                sLeaser.sprites[OverseerLine(lines)].alpha = Mathf.InverseLerp(700F, 300F, distance);
                sLeaser.sprites[OverseerLine(lines)].color = Color.Lerp(Color.cyan, Color.red, Mathf.InverseLerp(250, 50, distance));
                sLeaser.sprites[OverseerLine(lines)].width = Mathf.Lerp(1.5f, 3, Mathf.InverseLerp(250, 50, distance));
                lines++;
            }

            // Line sprites left over from earlier frames are hidden when fewer Overseers qualify.
            for (int v = lines; v < Line; v++)
                sLeaser.sprites[OverseerLine(v)].isVisible = false;
        }

        public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
        }

        public int OverseerLine(int i) => Length * 2 + i;


        private bool CanCreate => counter <= 0;

        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            // The parameter only sets the container for quads and lines; glows always go to
            // ForegroundLights.
            if (newContatiner == null)
                newContatiner = rCam.ReturnFContainer("Midground");

            for (int i = 0; i < Length; i++)
            {
                (sLeaser.sprites[i]).RemoveFromContainer();
                newContatiner.AddChild(sLeaser.sprites[i]);
            }

            for (int i = 0; i < Line; i++)
            {
                (sLeaser.sprites[OverseerLine(i)]).RemoveFromContainer();
                newContatiner.AddChild(sLeaser.sprites[OverseerLine(i)]);
            }

            newContatiner = rCam.ReturnFContainer("ForegroundLights");

            for (int i = 0; i < Length; i++)
            {
                (sLeaser.sprites[Length + i]).RemoveFromContainer();
                newContatiner.AddChild(sLeaser.sprites[Length + i]);
            }
        }

        public class FootprintData
        {
            public Vector2 pos, lastPos, vel, scale;
            public int lifeTime = 0;
            public float baseAlpha;
            bool[] blink = new bool[2];
            public FootprintData()
            {
            }

            /// <summary>
            /// lifeTime 0 marks a free slot; a new mark gets a lifetime and counts down to 0.
            /// </summary>
            public bool CanUse => lifeTime == 0;
            public float Alpha(float timeStacker)
            {
                // Fades linearly over the last 40 ticks, and a blink flag blanks its end of the
                // interpolation. Example: lifeTime 20, baseAlpha 0.9, no blink, timeStacker 0.5
                // gives (0.475 + 0.5) / 2 × 0.9 ≈ 0.439.
                float a = blink[1] ? 0 : Mathf.Clamp01((lifeTime-1) / 40f);
                float b = blink[0] ? 0 : Mathf.Clamp01(lifeTime / 40f);
                    return Mathf.Lerp(a, b, timeStacker) * baseAlpha;
            }

            public void Update()
            {
                if (!CanUse)
                {
                    // The blink flags shift each tick, with a 10% chance of a new blink, which
                    // gives the hologram its flicker.
                    blink[1] = blink[0];
                    blink[0] = UnityEngine.Random.value < .1f;
                    lifeTime--;
                    lastPos = pos;
                    pos += vel;
                    // Drift slows by 20% each tick, so marks settle soon after spawning.
                    vel *= 0.8f;
                }
            }

            public void BuildNewPos(Vector2 originPos,Vector2 originVel)
            {

                // The integer Random.Range overloads exclude the maximum: offsets are −13..12 and
                // −15..9, upward speed is 1..4, and lifetime is 25..49 ticks.
                lastPos = pos = originPos + new Vector2(UnityEngine.Random.Range(-13, 13), UnityEngine.Random.Range(-15, 10));
                vel = Vector2.up * UnityEngine.Random.Range(1, 5) + originVel * UnityEngine.Random.Range(0.3f, 0.6f);
                scale.x = UnityEngine.Random.Range(0.5f, 1.5f);
                // scale.y is never less than scale.x, so each mark is at least as tall as it is
                // wide.
                scale.y = UnityEngine.Random.Range(scale.x, scale.x + 1.5f);
                lifeTime = UnityEngine.Random.Range(25, 50);
                // Rolls above 1 clamp to full opacity, so about a third of marks start fully
                // opaque.
                baseAlpha = Mathf.Clamp01(UnityEngine.Random.Range(0.6f,1.2f));
            }

        }

        private FootprintData[] datas;

        const int Length = 40;
        const int Line = 10;
        /// <summary>
        /// Ticks left before the next mark may spawn.
        /// </summary>
        private int counter;
        private Player player;
    }
}
