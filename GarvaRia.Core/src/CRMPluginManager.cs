/*
 * Finds CRM plugins in a Plugins folder beside the program, one sub-folder each holding its DLL and
 * a plugin.json that names it, and loads the one whose name was chosen with AssemblyLoadContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using System.Text.Json;

namespace GarvaRia.Core
{
    public class PluginListItem
    {
        public string Name { get; set; }
    }

    public class CRMPluginManager : IPluginManager<ICRMPlugin>
    {
        public Plugin<ICRMPlugin> CurrentPlugin { get; set; }

        public CRMPluginManager(string pluginName, string pluginFolder = null)
        {
            CurrentPlugin = FindPlugins(pluginFolder).FirstOrDefault(p => p.name == pluginName);
        }

        public static IList<PluginListItem> ListPlugins(string pluginFolder = null)
        {
            return FindPlugins(pluginFolder).Select(p => new PluginListItem { Name = p.name }).ToList();
        }

        /// <summary>
        /// Does nothing when no plugin carries the chosen name, so CurrentPlugin stays null.
        /// </summary>
        public void LoadPlugin()
        {
            if (CurrentPlugin == null)
            {
                return;
            }
            var context = new AssemblyLoadContext(CurrentPlugin.name);
            // GarvaRia.Core itself comes from the default context, so the plugin's ICRMPlugin is
            // the program's; the plugin's own dependencies are taken from its folder.
            context.Resolving += (ctx, assemblyName) => ctx.LoadFromAssemblyPath(Path.Combine(CurrentPlugin.Path, assemblyName.Name + ".dll"));
            var assembly = context.LoadFromAssemblyPath(Path.Combine(CurrentPlugin.Path, CurrentPlugin.Dll));
            var pluginType = assembly.GetTypes().First(t => typeof(ICRMPlugin).IsAssignableFrom(t) && !t.IsAbstract);
            CurrentPlugin.Instance = (ICRMPlugin)Activator.CreateInstance(pluginType);
            CurrentPlugin.IsLoaded = true;
        }

        private static IEnumerable<Plugin<ICRMPlugin>> FindPlugins(string pluginFolder)
        {
            pluginFolder ??= Path.Combine(AppContext.BaseDirectory, "Plugins");
            if (!Directory.Exists(pluginFolder))
            {
                return Enumerable.Empty<Plugin<ICRMPlugin>>();
            }
            return Directory.GetFiles(pluginFolder, "plugin.json", SearchOption.AllDirectories).Select(json =>
            {
                var plugin = JsonSerializer.Deserialize<Plugin<ICRMPlugin>>(File.ReadAllText(json));
                plugin.Json = json;
                plugin.Path = Path.GetDirectoryName(json);
                return plugin;
            }).ToList();
        }
    }
}
