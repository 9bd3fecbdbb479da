/*
 * Binds a single native abort entry point from the ZenmetorDiagnostics library through DllImport.
 */
using System.Runtime.InteropServices;
namespace Zenmetor.Diagnostics.Internal {
    public static class NativeAPI
    {
        const string __importName = "ZenmetorDiagnostics";
        
        [DllImport(NativeAPI.__importName, EntryPoint="Zenmetor_Diagnostics_Abort")]
        public static extern void Zenmetor_Diagnostics_Abort();
    }
}
