/*
 * Records one plugin of type T: its location and identity, its live instance and a loaded flag;
 * IPluginManager exposes it as CurrentPlugin.
 */
using System;
using System.IO;
using System.Runtime.Loader;

namespace GarvaRia.Core
{
    public class Plugin<T>
    {
        public string name { get; set; }
        public string Path { get; set; }
        public Guid Id { get; set; }
        public T Instance { get; set; }
        public bool IsLoaded { get; set; }
        public string Dll { get; set; }
        public string Json { get; set; }
    }
}
