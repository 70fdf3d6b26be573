// Stand-in namespaces that the plug-in's files import and use nothing from: the game's Remix menus,
// Expedition, its platform framework, SlugBase's save data, Unity's social platforms and MonoMod's
// other parts. Each holds one empty type so that the namespace exists.
namespace Menu.Remix { internal class Namespace { } }
namespace Menu.Remix.MixedUI { internal class Namespace { } }
namespace Expedition { internal class Namespace { } }
namespace Kittehface.Framework20 { internal class Namespace { } }
namespace SlugBase.SaveData { internal class Namespace { } }
namespace UnityEngine.SocialPlatforms { internal class Namespace { } }
namespace MonoMod { internal class Namespace { } }
namespace MonoMod.Utils { internal class Namespace { } }
namespace MonoMod.RuntimeDetour { internal class Namespace { } }
