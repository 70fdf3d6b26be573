// The host's part and no more: BepInEx loads the plug-in's [BepInPlugin] class, Unity calls its
// OnEnable, and the game runs its mods init.
using System.Reflection;
using BepInEx;

var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Selralin.dll"));
var pluginType = assembly.GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
var info = pluginType.GetCustomAttribute<BepInPlugin>();
Console.WriteLine($"[BepInEx] Loading [{info.Name} {info.Version}] ({info.GUID})");
pluginType.GetMethod("OnEnable").Invoke(Activator.CreateInstance(pluginType), null);

var rainWorld = new RainWorld();
rainWorld.OnModsInit();
rainWorld.PostModsInit();
Console.WriteLine($"[RainWorld] Mods initialised; shaders: {string.Join(", ", rainWorld.Shaders.Keys)}");
