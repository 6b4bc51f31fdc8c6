// Build stand-in (Linux only): writes a copy of XamlCompiler.exe (net472) that Mono can run.
// Usage: Remendo <original XamlCompiler.exe> <copy to write>. Each change answers a failure seen
// under Mono; the compiler's own work is left as it is.
using Mono.Cecil;
using Mono.Cecil.Cil;

var modulo = ModuleDefinition.ReadModule(args[0]);
TypeReference Tipo(string espaco, string nome) => new TypeReference(espaco, nome, modulo, modulo.TypeSystem.CoreLibrary);

var objetoDeIUnknown = new MethodReference("GetObjectForIUnknown", modulo.TypeSystem.Object, Tipo("System.Runtime.InteropServices", "Marshal"));
objetoDeIUnknown.Parameters.Add(new ParameterDefinition(modulo.TypeSystem.IntPtr));

// 1) Mono has no RuntimeEnvironment.GetRuntimeInterfaceAsObject: the metadata dispenser comes from
//    GetRuntimeInterfaceImpl in kernel32.dll (libkernel32.so) and is wrapped by GetObjectForIUnknown.
var dispensador = modulo.GetType("System.Reflection.Adds.MetadataDispenser");
var guid = new TypeReference("System", "Guid", modulo, modulo.TypeSystem.CoreLibrary, true);
var interfaceDoRuntime = new MethodDefinition("GetRuntimeInterfaceImpl",
    MethodAttributes.Private | MethodAttributes.Static | MethodAttributes.HideBySig | MethodAttributes.PInvokeImpl,
    modulo.TypeSystem.IntPtr) { ImplAttributes = MethodImplAttributes.PreserveSig };
interfaceDoRuntime.Parameters.Add(new ParameterDefinition(guid));
interfaceDoRuntime.Parameters.Add(new ParameterDefinition(guid));
interfaceDoRuntime.PInvokeInfo = new PInvokeInfo(PInvokeAttributes.CallConvWinapi | PInvokeAttributes.NoMangle,
    interfaceDoRuntime.Name, modulo.ModuleReferences.First(r => r.Name == "kernel32.dll"));
dispensador.Methods.Add(interfaceDoRuntime);
var shim = dispensador.Methods.Single(m => m.Name == "GetDispenserShim");
var chamada = shim.Body.Instructions.Single(i => i.Operand is MethodReference r && r.Name == "GetRuntimeInterfaceAsObject");
chamada.Operand = interfaceDoRuntime;
shim.Body.GetILProcessor().InsertAfter(chamada, Instruction.Create(OpCodes.Call, objetoDeIUnknown));

var construtor = new MethodReference("get_Constructor", Tipo("System.Reflection", "ConstructorInfo"), Tipo("System.Reflection", "CustomAttributeData")) { HasThis = true };
var tipoDeclarante = new MethodReference("get_DeclaringType", Tipo("System", "Type"), Tipo("System.Reflection", "MemberInfo")) { HasThis = true };
foreach (var metodo in modulo.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
{
    foreach (var instrucao in metodo.Body.Instructions.ToList())
    {
        if (instrucao.Operand is not MethodReference referencia)
            continue;
        var dono = referencia.DeclaringType.FullName;
        // 2) Mono throws on Marshal.GetUniqueObjectForIUnknown; GetObjectForIUnknown takes the same arguments.
        if (referencia.Name == "GetUniqueObjectForIUnknown")
            instrucao.Operand = objetoDeIUnknown;
        // 3) Mono's CustomAttributeData.AttributeType reads a field that the compiler's subclass never
        //    sets: the type is taken from Constructor.DeclaringType instead.
        else if (dono == "System.Reflection.CustomAttributeData" && referencia.Name == "get_AttributeType")
        {
            instrucao.OpCode = OpCodes.Callvirt;
            instrucao.Operand = construtor;
            metodo.Body.GetILProcessor().InsertAfter(instrucao, Instruction.Create(OpCodes.Callvirt, tipoDeclarante));
        }
        // 4) Mono's JIT fails on Thread.VolatileRead/VolatileWrite(ref object): plain reference loads and stores.
        else if (dono == "System.Threading.Thread" && referencia.Parameters.Count > 0
                 && referencia.Parameters[0].ParameterType.GetElementType().FullName == "System.Object")
        {
            if (referencia.Name == "VolatileRead")
                (instrucao.OpCode, instrucao.Operand) = (OpCodes.Ldind_Ref, null);
            else if (referencia.Name == "VolatileWrite")
                (instrucao.OpCode, instrucao.Operand) = (OpCodes.Stind_Ref, null);
        }
    }
}

// 5) Mono casts a COM object to the metadata interfaces only when they are marked [ComImport].
foreach (var tipo in modulo.GetTypes().Where(t => t.IsInterface && t.Namespace == "Microsoft.UI.Xaml.Markup.Compiler.Lmr"
             && t.CustomAttributes.Any(a => a.AttributeType.Name == "GuidAttribute")))
    tipo.IsImport = true;

// 6) The error texts are embedded under an old name, which turns every XAML error into WMC9999.
foreach (var recurso in modulo.Resources.Where(r => r.Name == "Microsoft.Windows.UI.Xaml.Build.Tasks.ErrorMessages.resources"))
    recurso.Name = "Microsoft.UI.Xaml.Markup.Compiler.ErrorMessages.resources";

modulo.Write(args[1]);
