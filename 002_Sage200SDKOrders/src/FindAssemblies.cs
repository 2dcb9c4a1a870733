using System;
using System.IO;
using System.Reflection;

namespace Sage200_SDK_Orders
{
    /// <summary>
    /// Lets the program load the Sage 200 assemblies from the Sage client folder when they are not
    /// beside the exe.
    /// </summary>
    static class FindAssemblies
    {
        static readonly string SageClientFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Sage", "Sage200");

        public static void FindCore200()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                var path = Path.Combine(SageClientFolder, name + ".dll");
                return name.StartsWith("Sage.") && File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }
    }
}
