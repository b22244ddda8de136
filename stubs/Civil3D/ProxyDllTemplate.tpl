// Stand-in for the ProxyDllTemplate.tpl that Civil 3D keeps beside its executable: the source of a
// subassembly's proxy, which the subassembly fills in and compiles. Each call prints its name and the
// three filled-in values.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public void Draw() { Print("Draw"); }

        public void GetLogicalNames() { Print("GetLogicalNames"); }

        public void GetInputParameters() { Print("GetInputParameters"); }

        public void GetOutputParameters() { Print("GetOutputParameters"); }

        private static void Print(string call)
        {
            Console.WriteLine(call + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
        }
    }
}
