/*
 * Finds IPlugin exports with MEF in the plugins and plugins\communicators folders beside the
 * executing assembly, composing them into a lazily created singleton. The lookups never return the
 * discovered objects themselves: each call builds a fresh instance of the matching plugin's
 * runtime type through its parameterless constructor. LoadPlugins replaces the singleton, which
 * forces a new scan of both folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using PrineFen.Interfaces.Plugins;
using PrineFen.ViewModel;

namespace PrineFen
{
    public class PluginHost
    {
        private static PluginHost pluginHost;
        private static PluginHost Instance => pluginHost ?? (pluginHost = new PluginHost());

        public static void LoadPlugins()
        {
            pluginHost = new PluginHost();
        }

        public static T GetNewPluginInstanceByName<T>(string name) where T : class
        {
            // A null or empty name returns null before Instance is touched, so it never triggers a
            // scan.
            if (string.IsNullOrEmpty(name))
                return null;

            // If several plugins share a name, the first exact match wins.
            var plugin = Instance.Plugins.ToList().Find(x => x.Name == name);

            if (plugin != null)
            {
                var type = plugin.GetType();
                // The cast to T throws when the named plugin's type does not implement T.
                return (T)Activator.CreateInstance(type);
            }

            return null;
        }

        public static List<T> GetNewPluginInstancesByType<T>()
        {
            // Filters by T, so every instance returned is of a type that implements T.
            return Instance.Plugins.Where(x => x is T)
                .Select(plugin =>
                {
                    var type = plugin.GetType();
                    return (T) Activator.CreateInstance(type);
                })
                .ToList();
        }

        [ImportMany(typeof (IPlugin))]
        internal IEnumerable<IPlugin> Plugins { get; private set; }

        /// <summary>
        ///     Расположение hbin
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                string path = uri.Uri.LocalPath;
                return Path.GetDirectoryName(path);
            }
        }

        private PluginHost()
        {
            // DirectoryCatalog scans only the folder it is given, so the communicators subfolder
            // is added as a catalog of its own.
            string pathToCommunicators = Path.Combine(AssemblyDirectory, "plugins", "communicators");
            string pathToOtherPlugins = Path.Combine(AssemblyDirectory, "plugins");

            var aggregateCatalog = new AggregateCatalog();
            aggregateCatalog.Catalogs.Add(new DirectoryCatalog(pathToCommunicators));
            aggregateCatalog.Catalogs.Add(new DirectoryCatalog(pathToOtherPlugins));

            var container = new CompositionContainer(aggregateCatalog);

            try
            {
                // A composition failure is shown in a message box, and the constructor still
                // returns.
                container.ComposeParts(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
