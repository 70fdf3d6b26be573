/*
 * Runs a lock-in arena for the Food slugcat. Every tenth tick it scans the room for living
 * creatures hostile to slugcats. When some are found, it shows a prompt, chains the usable exits
 * together in a random ring and locks those shortcuts. It also cuts the room's connections in both
 * directions in the world map, starts threat music and fills the battle HUD. While locked, it
 * keeps the HUD in step with arrivals, deaths and deletions on each tick, and it animates the
 * chains and the hell-effect fade. When the hostile list empties, it restores the saved
 * connections and back-links, clears locks and chains and stops the music; an exception during a
 * battle undoes the lock the same way.
 */
using MoreSlugcats;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RWCustom;
using Random = UnityEngine.Random;

namespace Selralin.food
{
    internal class BattleManager : UpdatableAndDeletable
    {
        /// <summary>
        /// While this is true, connections holds the room's exit links from before the cut, and
        /// otherConnections holds each neighbor slot that was set to -1.
        /// </summary>
        public bool inBattle;

        /// <summary>
        /// checkCounter wraps within 0..9, so scans run once in ten ticks. fadeCounter climbs to 26
        /// during a battle and falls to 0 outside one, and it drives the hell effect.
        /// </summary>
        int checkCounter, fadeCounter;
        /// <summary>
        /// Ticks since the current chains were made, which ramps their colour flash in over 80
        /// ticks.
        /// </summary>
        float chainsActiveTime;
        /// <summary>
        /// Copy of the room's exit-to-room table, taken before the cut. It becomes the room's array
        /// again when the battle ends and is then set to null.
        /// </summary>
        private int[] connections;
        /// <summary>
        /// Each pair is a neighbor room index and the slot in that room's connections that pointed
        /// here, so the back-link can be written again on release.
        /// </summary>
        private List<KeyValuePair<int, int>> otherConnections = new List<KeyValuePair<int, int>>();
        /// <summary>
        /// Hostiles being fought. The list is replaced by the fresh one on each scan and pruned of
        /// null, dead and deleted creatures on every tick.
        /// </summary>
        public List<AbstractCreature> creatures;
        /// <summary>
        /// Tick count that never resets; it sets the phase of the chains' slow pulse.
        /// </summary>
        private int totalTime;
        public VoidChain[] voidChains;
        /// <summary>
        /// First Food slugcat found in the room on the latest scan; its distance drives chain
        /// visibility.
        /// </summary>
        public Player player;
        public override void Update(bool eu)
        {
            base.Update(eu);
            checkCounter++;
            totalTime++;
            try
            {
                // The %= keeps the counter within 0..9, so this body runs when the counter wraps
                // from 10 to 0, once every ten calls.
                if ((checkCounter %= 10) == 0)
                {
                    // Scans happen only while a Food slugcat is in the room. Otherwise the battle
                    // state stays as it is, while the per-tick work below still runs.
                    if (room.PlayersInRoom?.Count(i => i?.slugcatStats.name == SlugName.Food) != 0)
                    {
                        player = room.PlayersInRoom.First(i => i.slugcatStats.name == SlugName.Food);
                        // Hostile means alive and ranked as eating slugcats or socially dependent
                        // on them. Cicadas, leeches, spiders, vultures, garbage worms and pole
                        // mimics are left out.
                        var hostiles = room.abstractRoom.creatures
                            .Where(i => i.state.alive 
                            && (i.creatureTemplate.relationships[CreatureTemplate.Type.Slugcat.Index].type == CreatureTemplate.Relationship.Type.Eats || i.creatureTemplate.relationships[CreatureTemplate.Type.Slugcat.Index].type == CreatureTemplate.Relationship.Type.SocialDependent)
                            && !i.creatureTemplate.IsCicada
                            && i.creatureTemplate.type != CreatureTemplate.Type.Leech
                            && i.creatureTemplate.type != CreatureTemplate.Type.Spider
                            && !i.creatureTemplate.IsVulture
                            && i.creatureTemplate.type != CreatureTemplate.Type.GarbageWorm
                            && i.creatureTemplate.type != CreatureTemplate.Type.PoleMimic)
                            .ToList();
                        if (!inBattle)
                        {
                            creatures = hostiles;
                            if (creatures.Count != 0)
                            {
                                room.game.cameras[0].hud.textPrompt.AddMessage("KILL THEM ALL", 0, 180, false, true);
                                // Usable exits are room exits whose node leads to a real room
                                // (connection >= 0), plus NPC transport shortcuts. Shuffling them
                                // randomizes which exits the chains pair up.
                                var exits = room.shortcuts
                                    .Where(i => (i.shortCutType == ShortcutData.Type.RoomExit && room.abstractRoom.connections[i.destNode] >= 0) || i.shortCutType == ShortcutData.Type.NPCTransportation)
                                    .OrderBy(i => Random.value)
                                    .ToArray();


                                voidChains = new VoidChain[exits.Length];
                                chainsActiveTime = 0;
                                for (int j = 0; j < exits.Length; j++)
                                {
                                    // Each exit is chained to the one before it, and the first
                                    // wraps to the last, so the chains form one closed ring. With
                                    // three exits the pairs are 0-2, 1-0 and 2-1; with one exit,
                                    // both ends sit on the same point.
                                    int previous = (j == 0) ? (exits.Length - 1) : (j - 1);
                                    // Chain ends sit 15 px out from the tile's middle, along the
                                    // shortcut hole's direction.
                                    Vector2 a = room.MiddleOfTile(exits[j].StartTile) + IntVector2.ToVector2(room.ShorcutEntranceHoleDirection(exits[j].StartTile)) * 15f;
                                    Vector2 b = room.MiddleOfTile(exits[previous].StartTile) + IntVector2.ToVector2(room.ShorcutEntranceHoleDirection(exits[previous].StartTile)) * 15f;
                                    // The locked entry is taken from room.shortcutsIndex at the
                                    // same position the exit holds in room.shortcuts.
                                    room.lockedShortcuts.Add(room.shortcutsIndex[Array.IndexOf(room.shortcuts, exits[j])]);
                                    VoidChain voidChain = new VoidChain(room, a, b);
                                    room.AddObject(voidChain);
                                    voidChains[j] = voidChain;
                                }
                                FoodHook.battleHud.InitAllBattle(creatures);

                                // The copy must be taken before the loop below writes -1 into the
                                // room's own array.
                                connections = new int[this.room.abstractRoom.connections.Length];
                                Array.Copy(this.room.abstractRoom.connections, connections, connections.Length);
                                // Set before the connections are cut, so an error while cutting
                                // them unwinds the lock.
                                inBattle = true;
                                for (int i = 0; i < connections.Length; i++)
                                {
                                    // Unconnected exits have nothing to cut. With two exits into
                                    // one room, each finds the next back-link not yet cut.
                                    if (connections[i] < 0) continue;
                                    int index = Array.IndexOf(this.room.world.GetAbstractRoom(connections[i]).connections, this.room.abstractRoom.index);
                                    this.room.world.GetAbstractRoom(connections[i]).connections[index] = -1;
                                    // Records the cut so that release can write this room's index
                                    // back into exactly that neighbor slot.
                                    otherConnections.Add(new KeyValuePair<int, int>(connections[i], index));
                                    this.room.abstractRoom.connections[i] = -1;
                                }

                                MusicEvent musicEvent = new MusicEvent
                                {
                                    maxThreatLevel = float.MaxValue,
                                    songName = "Threat-Rubicon",
                                    stopAtDeath = true,
                                    stopAtGate = false,
                                    fadeInTime = 1,
                                    roomsRange = -1,
                                    oneSongPerCycle = false,
                                    cyclesRest = 0,
                                    prio = 10,
                                };

                                // The room index is added only once, so a repeat battle in the
                                // same room does not duplicate it.
                                if (!FoodHook.InBattleRoom.Contains(this.room.abstractRoom.index)) FoodHook.InBattleRoom.Add(this.room.abstractRoom.index);
                                this.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.Chain_Lock, 0f, 1f, UnityEngine.Random.value * 0.5f + 0.8f);
                                this.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.Chain_Lock, 0f, 1f, UnityEngine.Random.value * 0.5f + 0.8f);
                                this.room.game.manager.musicPlayer.GameRequestsSong(musicEvent);
                                this.room.game.cameras[0].hud.karmaMeter.scavDroppedTimer = 60;
                            }
                        }
                        else
                        {
                            // Arrivals since the last scan join the HUD. Creatures that left the
                            // list are taken off the HUD only if they are dead or being deleted.
                            foreach (var i in hostiles.FindAll(i => !creatures.Contains(i))) FoodHook.battleHud.AddCreature(i);
                            foreach (var i in creatures.FindAll(i => !hostiles.Contains(i) && (!i.state.alive || i.slatedForDeletion))) FoodHook.battleHud.RemoveCreature(i);

                            creatures = hostiles;
                            // An empty list ends the battle, and the steps below mirror the setup.
                            if (creatures.Count == 0)
                            {
                                if (voidChains != null)
                                {
                                    foreach (var item in voidChains)
                                    {
                                        item.Destroy();
                                        item.RemoveFromRoom();
                                    }
                                }

                                // Clears every locked shortcut in the room, not only the ones this
                                // battle added.
                                room.lockedShortcuts.Clear();
                                // The saved array itself becomes the room's table again. The field
                                // is then nulled, so the next battle takes a fresh copy.
                                room.abstractRoom.connections = connections;

                                // Writes this room's index back into each recorded neighbor slot.
                                foreach (var item in otherConnections) room.world.GetAbstractRoom(item.Key).connections[item.Value] = room.abstractRoom.index;
                                otherConnections.Clear();
                                connections = null;


                                inBattle = false;
                                FoodHook.InBattleRoom.Remove(room.abstractRoom.index);
                                var stop = new StopMusicEvent
                                {
                                    prio = 11,
                                    fadeOutTime = 1,
                                    songName = "Threat-Rubicon",
                                    type = StopMusicEvent.Type.SpecificSong
                                };
                                room.game.manager.musicPlayer.GameRequestsSongStop(stop);
                                this.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.Chain_Break, 0f, 1f, UnityEngine.Random.value * 0.5f + 0.95f);
                                this.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.Chain_Break, 0f, 1f, UnityEngine.Random.value * 0.5f + 0.95f);
                            }
                        }
                    }
                }
                if (inBattle)
                {
                    foreach (var i in creatures)
                    {
                        // A creature deleted on any tick is marked gone before RemoveAll drops it.
                        if (i != null && i.state.alive && i.slatedForDeletion) FoodHook.battleHud.RemoveCreature(i);
                        if (i != null && !i.state.alive)
                        {
                            FoodHook.battleHud.Die(i, false);
                            // The kill prompt shows only for slugcat kills. The count is read
                            // before RemoveAll, so with three creatures and one just dead it reads
                            // 2.
                            if(i.realizedCreature?.killTag?.creatureTemplate?.type == CreatureTemplate.Type.Slugcat)
                            room.game.cameras[0].hud.textPrompt.AddMessage($"Kill {i.creatureTemplate.name} , {creatures.Count - 1} creature left...", 0, 100, false, false);
                        }
                    }
                    // Drops null, dead and deleting entries after the HUD has been told about each
                    // one.
                    creatures.RemoveAll(i => !(i != null && i.state.alive) || i.slatedForDeletion);

                    if (voidChains != null)
                    {
                        chainsActiveTime++;
                        for (int i = 0; i < voidChains.Length; i++)
                        {
                            // Outside the room and outside a shortcut, the chains hide. Inside the
                            // room, distance to the chain's first end sets visibility: full at 150
                            // px or less, none beyond 700, and 0.5 at 425.
                            if (player?.inShortcut != true) voidChains[i].proximityAlpha = 0f;
                            if (player != null && player.room == room)
                            {
                                voidChains[i].proximityAlpha = 1f - Mathf.InverseLerp(150f, 700f, Custom.Dist(player.mainBodyChunk.pos, voidChains[i].stuckPosA));
                            }

                            // The sine term swings between 0 and 0.5 over an 800-tick period,
                            // starting at 0.25. The ramp adds up to 0.5 over the first 80 chain
                            // ticks, so the flash peaks at 1.
                            voidChains[i].colorFlash = Mathf.Sin(Mathf.PI * (totalTime / 400f) - Mathf.PI) * 0.25f + 0.25f + 0.5f * Mathf.Min(1f, chainsActiveTime / 80f);
                        }
                    }
                    // hellEffect reaches 1 after 25 ticks of battle; outside a battle it steps
                    // back down to 0 by one per tick.
                    if (fadeCounter <= 25)
                    {
                        fadeCounter++;
                        FoodHook.hellEffect = Mathf.InverseLerp(0, 25, fadeCounter);
                    }
                }
                else
                {
                    if (fadeCounter > 0)
                    {
                        fadeCounter--;
                        FoodHook.hellEffect = Mathf.InverseLerp(0, 25, fadeCounter);
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                // Undoes the lock. Connections are restored only if the saved copy still matches
                // the length of the room's table.
                if(inBattle)
                {
                    inBattle = false;
                    FoodHook.InBattleRoom.Remove(room.abstractRoom.index);
                    room.lockedShortcuts.Clear();
                    if (connections.Length == room.abstractRoom.connections.Length)
                    {
                        room.abstractRoom.connections = connections;
                        foreach (var item in otherConnections) room.world.GetAbstractRoom(item.Key).connections[item.Value] = room.abstractRoom.index;
                        otherConnections.Clear();
                    }
                }
            }
        }
    }
}
