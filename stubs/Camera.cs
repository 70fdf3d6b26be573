// Stand-in for the game's camera: the palette texture and its fades, the sprite leasers that draw
// the viewed room's objects, the sound microphone, the shortcut entrance sprites and the HUD.
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class RoomPalette
{
    public Color blackColor = new(0f, 0f, 0f), fogColor = new(0.5f, 0.5f, 0.5f);
    public float darkness, fogAmount;
}

public class RoomCamera
{
    public RainWorldGame game;
    public int currentCameraPosition, paletteA, paletteB;
    public Room room;
    public HUD.HUD hud;
    public VirtualMicrophone virtualMicrophone;
    public ShortcutGraphics shortcutGraphics;
    public Texture2D paletteTexture = new(32, 16);
    public RoomPalette currentPalette = new();
    public List<SpriteLeaser> spriteLeasers = [];
    public FSprite levelGraphic = new("LevelTexture"), backgroundGraphic = new("BackgroundTexture");
    public Vector2 pos, lastPos, offset, hardLevelGfxOffset, fadeCoord;
    public float ghostMode, paletteBlend, effect_dayNight, effect_darkness, effect_desaturation, microShake, hDisplace;
    public bool dayNightNeedsRefresh, applyPosChangeWhenTextureIsLoaded, voidSeaMode, splitScreenMode;
    readonly Dictionary<string, FContainer> containers = [];

    public RoomCamera(RainWorldGame game, int cameraNumber) => Hooks.Chain<On.RoomCamera.orig_ctor>((self, g, n) =>
    {
        self.game = g;
        self.virtualMicrophone = new VirtualMicrophone(self);
        self.shortcutGraphics = new ShortcutGraphics(self);
    })(this, game, cameraNumber);

    /// <summary>Palettes are the game's art: each loads blank here.</summary>
    public void LoadPalette(int pal, ref Texture2D texture) => texture = new Texture2D(32, 16) { name = "palette" + pal };

    public void MoveCamera(Room newRoom, int camPos)
    {
        room = newRoom;
        currentCameraPosition = camPos;
        spriteLeasers = newRoom.drawableObjects.Select(d => new SpriteLeaser(d, this)).ToList();
        shortcutGraphics.waitingForRoomToGenerateShortcuts = true;
        newRoom.NowViewed();
    }

    public void FireUpSinglePlayerHUD(Player player)
    {
        hud = new HUD.HUD([new FContainer(), new FContainer()], game.rainWorld, player);
        hud.InitSinglePlayerHud(this);
    }

    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out var c) ? c : containers[layerName] = new FContainer();

    /// <summary>
    /// Gives zero for every index in this stub, while the game returns the room's stored camera
    /// position for that index.
    /// </summary>
    public Vector2 CamPos(int index) => Vector2.zero;

    /// <summary>
    /// Does nothing in this stub; the game picks the camera position that best frames the followed
    /// creature.
    /// </summary>
    public void GetCameraBestIndex()
    {
    }

    /// <summary>
    /// Only clears the flag here, while the game moves the camera to its new position once the
    /// level texture is loaded.
    /// </summary>
    public void ApplyPositionChange() => applyPosChangeWhenTextureIsLoaded = false;

    public void Update()
    {
        virtualMicrophone.Update();
        if (room != null) UpdateDayNightPalette();
        hud?.Update();
    }

    public void DrawUpdate(float timeStacker, float timeSpeed)
    {
        spriteLeasers.RemoveAll(l => l.deleteMeNextFrame);
        foreach (var leaser in spriteLeasers.ToList()) leaser.Update(timeStacker, this, pos);
        shortcutGraphics.Draw(timeStacker, pos);
        hud?.Draw(timeStacker);
    }

    public void PausedDrawUpdate(float timeStacker, float timeSpeed) =>
        Hooks.Chain<On.RoomCamera.orig_PausedDrawUpdate>((self, t, s) => { })(this, timeStacker, timeSpeed);

    public void UpdateDayNightPalette() => Hooks.Chain<On.RoomCamera.orig_UpdateDayNightPalette>(self => { })(this);

    public void ChangeBothPalettes(int palA, int palB, float blend)
    {
        paletteA = palA;
        paletteB = palB;
        paletteBlend = blend;
        ApplyPalette();
    }

    public void ApplyPalette() => Hooks.Chain<On.RoomCamera.orig_ApplyPalette>(self => self.ApplyFade())(this);

    public void ApplyFade() => Hooks.Chain<On.RoomCamera.orig_ApplyFade>(self => { })(this);

    /// <summary>Draws one object: its sprites are made when it comes into view.</summary>
    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;
        public bool deleteMeNextFrame;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
            obj.ApplyPalette(this, rCam, rCam.currentPalette);
        }

        public void Update(float timeStacker, RoomCamera rCam, Vector2 camPos)
        {
            drawableObject.DrawSprites(this, rCam, timeStacker, camPos);
            if (drawableObject is UpdatableAndDeletable { slatedForDeletetion: true }) CleanSpritesAndRemove();
        }

        public void RemoveAllSpritesFromContainer()
        {
            foreach (var sprite in sprites) sprite.RemoveFromContainer();
        }

        public void CleanSpritesAndRemove()
        {
            deleteMeNextFrame = true;
            RemoveAllSpritesFromContainer();
        }
    }
}

public class VirtualMicrophone(RoomCamera camera)
{
    public RoomCamera camera = camera;

    public void Update() => Hooks.Chain<On.VirtualMicrophone.orig_Update>(self => { })(this);

    /// <summary>
    /// Empty in this stub; the game updates its playing sounds each frame here.
    /// </summary>
    public void DrawUpdate(float timeStacker, float timeSpeed)
    {
    }
}

/// <summary>The arrows at shortcut entrances; NPC passages get a hidden double arrow.</summary>
public class ShortcutGraphics(RoomCamera camera)
{
    public RoomCamera camera = camera;
    public bool waitingForRoomToGenerateShortcuts;
    public FSprite[,] entranceSprites;

    public void Draw(float timeStacker, Vector2 camPos) => Hooks.Chain<On.ShortcutGraphics.orig_Draw>((self, t, p) =>
    {
        if (!self.waitingForRoomToGenerateShortcuts) return;
        var shortcuts = self.camera.room.shortcuts;
        self.entranceSprites = new FSprite[shortcuts.Length, 2];
        for (var i = 0; i < shortcuts.Length; i++)
        {
            var npc = shortcuts[i].shortCutType == ShortcutData.Type.NPCTransportation;
            self.entranceSprites[i, 0] = new FSprite(npc ? "ShortcutDoubleArrow" : "ShortcutArrow") { isVisible = !npc };
        }
        self.waitingForRoomToGenerateShortcuts = false;
    })(this, timeStacker, camPos);
}
