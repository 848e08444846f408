// Stand-in for the native interop library, which cannot be had here: it only resolves assemblies
// from the install folder.
using System;
using System.IO;
using System.Reflection;

namespace Melmedex.Artemis.AnsCommon.Interop
{
    /// <summary>
    /// Stand-in for the interop helpers.
    /// </summary>
    public static class AnsCommonInterop
    {
        /// <summary>
        /// Loads an assembly that is not found otherwise from "name.dll" in the install folder, when it is there.
        /// </summary>
        /// <param name="installPath">The install folder.</param>
        public static void RegisterAssemblyResolvers(string installPath)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string file = Path.Combine(installPath, new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }
    }
}
