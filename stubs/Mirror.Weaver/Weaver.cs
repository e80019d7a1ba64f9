// Stand-in for Mirror's weaver, which the build runs on the game's assembly after compiling it: a
// [Command] body runs only where isServer is true, a [ClientRpc] body only where isClient is true;
// elsewhere the call returns at once (it would go over the wire to a peer that isn't here).
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

using var assembly = AssemblyDefinition.ReadAssembly(args[0], new ReaderParameters { ReadWrite = true, ReadSymbols = true });
var module = assembly.MainModule;
var networkBehaviour = module.GetTypeReferences().FirstOrDefault(t => t.FullName == "Mirror.NetworkBehaviour");
// The marker type keeps a second run from weaving the assembly again.
if (networkBehaviour == null || module.GetType("Mirror", "Woven") != null) return;

foreach (var method in module.GetTypes().SelectMany(t => t.Methods))
{
    var attributes = method.CustomAttributes.Select(a => a.AttributeType.FullName).ToList();
    var role = attributes.Contains("Mirror.CommandAttribute") ? "get_isServer"
        : attributes.Contains("Mirror.ClientRpcAttribute") ? "get_isClient" : null;
    if (role == null) continue;

    var il = method.Body.GetILProcessor();
    var first = method.Body.Instructions[0];
    il.InsertBefore(first, il.Create(OpCodes.Ldarg_0));
    il.InsertBefore(first, il.Create(OpCodes.Call, new MethodReference(role, module.TypeSystem.Boolean, networkBehaviour) { HasThis = true }));
    il.InsertBefore(first, il.Create(OpCodes.Brtrue, first));
    il.InsertBefore(first, il.Create(OpCodes.Ret));
}
module.Types.Add(new TypeDefinition("Mirror", "Woven", TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
assembly.Write(new WriterParameters { WriteSymbols = true });
