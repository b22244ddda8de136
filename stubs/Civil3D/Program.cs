// Stand-in for Autodesk Civil 3D, the host: it does the host's part and no more. Given the subassembly
// DLL's path and the class's full name, as a tool catalog names them, it loads the assembly, creates
// the class and calls it by reflection, as Civil 3D does.
using System;
using System.Reflection;

namespace Civil3D
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            object subassembly = Activator.CreateInstance(Assembly.LoadFrom(args[0]).GetType(args[1], true));
            foreach (string call in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                subassembly.GetType().GetMethod(call).Invoke(subassembly, null);
        }
    }
}
