// Stand-in for the game's HUD: its parts, the text prompt, the dialog box and the meters.
using System.Collections.Generic;
using UnityEngine;

namespace HUD
{
    public class HUD(FContainer[] fContainers, RainWorld rainWorld, object owner)
    {
        public FContainer[] fContainers = fContainers;
        public RainWorld rainWorld = rainWorld;
        public List<HudPart> parts = [];
        public TextPrompt textPrompt;
        public KarmaMeter karmaMeter;
        public RainMeter rainMeter;
        public DialogBox dialogBox;

        public void AddPart(HudPart part) => parts.Add(part);

        /// <summary>
        /// Only these three parts are added here. The game's single-player HUD also adds others,
        /// such as the food meter.
        /// </summary>
        public void InitSinglePlayerHud(RoomCamera cam) => Hooks.Chain<On.HUD.HUD.orig_InitSinglePlayerHud>((self, c) =>
        {
            self.AddPart(self.textPrompt = new TextPrompt(self));
            self.AddPart(self.karmaMeter = new KarmaMeter(self));
            self.AddPart(self.rainMeter = new RainMeter(self));
        })(this, cam);

        public void Update()
        {
            foreach (var part in parts.ToArray()) part.Update();
        }

        public void Draw(float timeStacker)
        {
            foreach (var part in parts.ToArray()) part.Draw(timeStacker);
        }
    }

    public class HudPart(HUD hud)
    {
        public HUD hud = hud;

        public virtual void Update()
        {
        }

        public virtual void Draw(float timeStacker)
        {
        }

        public virtual void ClearSprites()
        {
        }
    }

    public class TextPrompt(HUD hud) : HudPart(hud)
    {
        public List<Message> messages = [];
        public FLabel label = new();
        public bool gameOverMode;
        public int cycleTick;
        public float sin, lastSin;

        public void AddMessage(string text, int wait, int time, bool darken, bool hideHud) => messages.Add(new Message(text, wait, time, darken, hideHud));

        public override void Draw(float timeStacker) => Hooks.Chain<On.HUD.TextPrompt.orig_Draw>((self, t) =>
        {
            self.label.text = self.messages.Count > 0 ? self.messages[0].text : "";
            self.label.color = Menu.Menu.MenuRGB(Menu.Menu.MenuColors.MediumGrey);
        })(this, timeStacker);

        public class Message(string text, int wait, int time, bool darken, bool hideHud)
        {
            public string text = text;
            public bool darken = darken;
        }
    }

    public class DialogBox(HUD hud) : HudPart(hud)
    {
        public float defaultYPos;
        public Color currentColor = Color.white;
        public List<string> messages = [];

        public bool ShowingAMessage => messages.Count > 0;

        /// <summary>
        /// extraLinger is ignored and no message is ever removed here, so ShowingAMessage stays
        /// true once one is added. The game's box drops each message after showing it.
        /// </summary>
        public void NewMessage(string text, int extraLinger) => messages.Add(text);
    }

    /// <summary>The meters fade out unless something shows them.</summary>
    public class KarmaMeter(HUD hud) : HudPart(hud)
    {
        public float fade = 1f;
        public int scavDroppedTimer;

        public override void Update() => fade = Mathf.Max(0f, fade - 0.05f);
    }

    public class RainMeter(HUD hud) : HudPart(hud)
    {
        public float fade = 1f;

        public override void Update() => fade = Mathf.Max(0f, fade - 0.05f);
    }
}
