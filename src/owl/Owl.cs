/*
 * Gives a player a press-triggered time stop. OwlModule watches input, spawns a TimeStopEffect and
 * counts the stop down. While the game is paused, it kills nearby overseers with lightning and a
 * shockwave and adds a quarter of food. TimeStopEffect draws an expanding grid and shockwave
 * around the player, pauses the game from its 21st paused update, and after Stop plays a 30-tick
 * fade before destroying itself. The module and the effect share the game's paused flag: the
 * effect sets it, and the module clears it when its countdown ends. Both start and end clear
 * OwlHook.pausedUpdateList.
 */
using MoreSlugcats;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RWCustom;

namespace Selralin.owl;

internal class OwlModule
{
    /// <summary>
    /// A weak reference does not keep a removed player alive, and Update does nothing once the
    /// player is gone.
    /// </summary>
    private WeakReference<Player> playerRef;
    public OwlModule(Player player)
    {
        playerRef = new WeakReference<Player>(player);
        timeStopCounter = ResetTime;
        lightningList = new List<LightningBolt>();
    }
    /// <summary>
    /// Set to 160 at a start and lowered by one per Update. The stop ends at 0, and the counter
    /// keeps falling to ResetTime, so a new stop needs 560 decrements after the last start.
    /// </summary>
    private int timeStopCounter;
    /// <summary>
    /// Latch, so that holding the buttons triggers only once; it clears when jump or pickup is
    /// released.
    /// </summary>
    private bool isPressed;
    private const int ResetTime = -400;
    TimeStopEffect effect;
    private List<LightningBolt> lightningList;
    public void Update()
    {
        if (!playerRef.TryGetTarget(out Player player)) return;

        if(timeStopCounter > ResetTime) timeStopCounter--;
        // Once the stop has run out, the module that started it unpauses and tells the effect to
        // play its fade-out; the effect removes itself 31 paused ticks later.
        if (timeStopCounter <= 0 && effect != null && player.room != null && player.room.game.paused)
        {
            player.room.game.paused = false;
            effect.Stop();
            effect = null;
            OwlHook.pausedUpdateList.Clear();
            player.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.Core_Removed, player.mainBodyChunk.pos, 0.6f, 1f);
        }

        // A start needs a jump request with pickup held. The stop begins only if the game is not
        // already paused and the countdown has reached ResetTime.
        if(player.wantToJump > 0 && player.room != null && player.input[0].pckp && !isPressed)
        {
            //start time stop
            isPressed = true;
            if(!player.room.game.paused && timeStopCounter <= ResetTime)
            {
                Debug.Log("DEBUG Start");
                player.room.AddObject(effect = new TimeStopEffect(player));

                timeStopCounter = 160;
                OwlHook.pausedUpdateList.Clear();
                player.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.Core_On, player.mainBodyChunk.pos, 1, 1);
            }
        }
        else if (!player.input[0].jmp || !player.input[0].pckp) isPressed = false;

        if (player.room != null)
        {
            // Live overseers that are not zipping, within a Manhattan distance of 2 abstract tiles
            // of the player.
            var overseers = player.room.abstractRoom.creatures
                .Where(i => (i.creatureTemplate.type == CreatureTemplate.Type.Overseer 
                && Custom.ManhattanDistance(i.pos, player.abstractCreature.pos) <= 2
                && i.realizedCreature is Overseer { dead: false } o && o.mode != Overseer.Mode.Zipping));
            if (overseers.Any())
            {
                // Overseers can be killed only while time is stopped; only the first one that can
                // be caught is handled each tick.
                if (player.room.game.paused)
                {
                    var overseer = overseers.First().realizedCreature as Overseer;

                    if (overseer.mode != Overseer.Mode.Zipping && !overseer.dead)
                    {
                        overseer.Die();

                        OwlHook.pausedUpdateList.Add(overseer);
                        // Integer Random.Range excludes the top value, giving 3 to 5 bolts. Each
                        // is aimed in a random direction 100 to 199 px out and cut short at
                        // terrain by Trace.
                        int bolts = UnityEngine.Random.Range(3, 6);
                        for (int i = 0; i < bolts; i++)
                        {
                            var bolt = new LightningBolt(overseer.mainBodyChunk.pos, Trace(player, overseer.mainBodyChunk.pos, overseer.mainBodyChunk.pos + Custom.RNV() * UnityEngine.Random.Range(100, 200)), 0, 0.3f, UnityEngine.Random.Range(0.5f, 1.7f), 1f, 0.5555556f, false);
                            player.room.AddObject(bolt);
                            lightningList.Add(bolt);
                        }

                        // The shockwave radius scales with the overseer's size.
                        player.room.AddObject(new ShockWave(overseer.mainBodyChunk.pos, 300f * overseer.size, 0.1f, 7, true));

                        player.AddQuarterFood();
                    }
                }

            }

            // Each bolt's brightness follows its remaining life, and a bolt is dropped once
            // lastLife reaches 0.
            foreach (var i in lightningList) if (i != null) i.intensity = i.life;
            lightningList.RemoveAll(i => i == null || i.lastLife <= 0);
        }
    }
    public Vector2 Trace(Player player, Vector2 start, Vector2 end)
    {
        Vector2 direction = Custom.DegToVec(Custom.AimFromOneVectorToAnother(start, end));
        IntVector2? solidTile = SharedPhysics.RayTraceTilesForTerrainReturnFirstSolid(player.room, start, end);
        if (solidTile != null)
        {
            // Stops 7 px short of the blocking tile's middle, back toward start, so the bolt ends
            // just before the wall; with no hit, the full end point is used.
            return player.room.MiddleOfTile(solidTile.Value) - direction * 7f;
        }
        return end;
    }
}

internal class TimeStopEffect : CosmeticSprite, IPausedUpdate
{
    /// <summary>
    /// Counts PausedUpdate calls; Stop resets it to 0 to time the fade-out.
    /// </summary>
    private int counter;
    public TimeStopEffect(Player player)
    {
        this.player = player;
    }
    private Player player;
    private bool isEnd = false;
    public override void PausedUpdate()
    {
        base.PausedUpdate();
        counter++;

        // Pauses the game from the 21st call on, while the 30-tick expansion is still running. It
        // does not pause again after Stop.
        if (counter > 20 && !isEnd && !player.room.game.paused) player.room.game.paused = true;
        // Destroys the effect on the 31st call after Stop, when the 30-tick fade in DrawSprites
        // has finished.
        if(isEnd && counter == 31)
        {
            Destroy();
        }
    }

    public void Stop()
    {
        isEnd = true; 
        counter = 0;
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // Sprite 0 is the paused grid and sprite 1 is a tinted shockwave; both follow the player.
        sLeaser.sprites = new FSprite[2];
        sLeaser.sprites[0] = new FSprite("Futile_White")
        {
            shader = rCam.game.rainWorld.Shaders["TimePausedGrid"]
        };

        sLeaser.sprites[1] = new FSprite("Futile_White")
        {
            shader = rCam.game.rainWorld.Shaders["TimeShockWave"]
        };

        sLeaser.sprites[1].color = new Color(0.3f, 0, 0.7f, 0.35f);
        sLeaser.sprites[1].alpha = 0.35f;
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        if (slatedForDeletetion)
        {
            sLeaser.CleanSpritesAndRemove();
        }

        Vector2 pos = Vector2.Lerp(player.mainBodyChunk.lastPos, player.mainBodyChunk.pos, timeStacker);

        sLeaser.sprites[0].x = sLeaser.sprites[1].x = pos.x - camPos.x;
        sLeaser.sprites[0].y = sLeaser.sprites[1].y = pos.y - camPos.y;
        if (!isEnd)
        {
            // Over 30 ticks, with a circular ease-out, the grid's scale grows to a tenth of the
            // screen width and the shockwave's to 120.
            sLeaser.sprites[0].scale = Custom.LerpCircEaseOut(1f, Custom.rainWorld.screenSize.x / 10f, Mathf.Clamp01((counter + timeStacker) / 30f));
            sLeaser.sprites[1].scale = Custom.LerpCircEaseOut(1f, 120, Mathf.Clamp01((counter + timeStacker) / 30f));

            // The tint follows the square root of progress: red goes from 0.3 to 0 and blue from
            // 0.7 to 0.2. At 7.5 ticks the root is 0.5, giving 0.15, 0, 0.45.
            sLeaser.sprites[1].color = new Color(Mathf.Clamp01(1 - Mathf.Pow((counter + timeStacker) / 30, 0.5f)) * 0.3f, 0, Mathf.Lerp(0.7f, 0.2f, Mathf.Pow((counter + timeStacker) / 30, 0.5f)), 0.35f);

            // Grid alpha is the square root of t/15, reaching 1 at 15 ticks.
            sLeaser.sprites[0].alpha = Mathf.Pow((counter + timeStacker) / 15, 0.5f);
        }
        else
        {
            // Fade-out alpha is 1 - (t/30)², for example 0.75 at 15 ticks and 0 at 30. The
            // shockwave sprite keeps its last look.
            sLeaser.sprites[0].alpha = 1 - Mathf.Pow((counter + timeStacker) / 30, 2);
        }
    }

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        // With no container given, the sprites go into the Water layer.
        if (newContatiner == null)
        {
            newContatiner = rCam.ReturnFContainer("Water");
        }
        foreach (FSprite fsprite in sLeaser.sprites)
        {
            fsprite.RemoveFromContainer();
            newContatiner.AddChild(fsprite);
        }
    }
}
