/*
 * Merges XAML resource dictionaries from this assembly into the running WPF application's
 * resources. Each dictionary is loaded through a relative component URI built from the assembly's
 * module file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Depiction.Resources {
    /// <summary>
    /// Contains behavior for this assembly's public resources.
    /// </summary>
    public static class SharedResources {
        /// <summary>
        /// Call this static method from your App.cs class to add dictionaries from Depiction.Resources to your application.
        /// </summary>
        public static void AddResourcesToApplication() {
            // WPF searches merged dictionaries from last to first, so a key defined in more than
            // one of these resolves to the one added later.
            AddResource("GO_ButtonResource");
            AddResource("StartButtonsResources");
            AddResource("MenuResourceDictionary");
            AddResource("WindowsResources");
        }

        /// <summary>
        /// Call this static method from your App.cs class to add Resources/dictionaryName.xaml from Depiction.Resources to your application.
        /// </summary>
        public static void AddResource(string dictionaryName) {
            // For example, module Foo.dll and name MenuResourceDictionary give
            // Foo;component/Resources/MenuResourceDictionary.xaml.
            var assemblyName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().ManifestModule.Name);
            var path = assemblyName + ";component/Resources/" + dictionaryName + ".xaml";
            var source = new Uri(path, UriKind.Relative);
            if (!Application.Current.Resources.MergedDictionaries.Any(merged => source.Equals(merged.Source))) {
                // Application.Current must exist, and setting the source throws when the path names no
                // resource in the assembly.
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
            }
        }
    }
}
