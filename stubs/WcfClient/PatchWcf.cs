// Build step of the WCF client stand-in: copies the NuGet WCF client libraries into one folder
// (the one MONO_PATH names) and rewrites two calls in System.Private.ServiceModel.dll that fail
// on Mono: SetSerializationSurrogateProvider(null) throws NullReferenceException there (so it is
// called only with a provider), and
// ExtendedProtectionPolicy.PolicyEnforcement / OSSupportsExtendedProtection throw
// NotImplementedException. The policy then reads Never and the OS as not supporting it.
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace PatchWcf
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			Directory.CreateDirectory(args[0]);
			foreach (var file in args.Skip(1))
			{
				var target = Path.Combine(args[0], Path.GetFileName(file));
				if (Path.GetFileName(file) == "System.Private.ServiceModel.dll")
				{
					Patch(file, target);
				}
				else
				{
					File.Copy(file, target, true);
				}
			}

			return 0;
		}

		private static void Patch(string source, string target)
		{
			var module = ModuleDefinition.ReadModule(source);
			foreach (var method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
			{
				var il = method.Body.GetILProcessor();
				foreach (var instruction in method.Body.Instructions.ToArray())
				{
					var callee = instruction.Operand as MethodReference;
					if (callee == null || (instruction.OpCode != OpCodes.Call && instruction.OpCode != OpCodes.Callvirt))
					{
						continue;
					}

					switch (callee.DeclaringType.Name + "." + callee.Name)
					{
						case "DataContractSerializerExtensions.SetSerializationSurrogateProvider":
							// With a null provider both arguments are dropped and the call is skipped.
							il.InsertBefore(instruction, il.Create(OpCodes.Dup));
							il.InsertBefore(instruction, il.Create(OpCodes.Brtrue, instruction));
							il.InsertBefore(instruction, il.Create(OpCodes.Pop));
							il.InsertBefore(instruction, il.Create(OpCodes.Pop));
							il.InsertBefore(instruction, il.Create(OpCodes.Br, instruction.Next));
							break;
						case "ExtendedProtectionPolicy.get_PolicyEnforcement":
							instruction.OpCode = OpCodes.Pop;
							instruction.Operand = null;
							il.InsertAfter(instruction, il.Create(OpCodes.Ldc_I4_0));
							break;
						case "ExtendedProtectionPolicy.get_OSSupportsExtendedProtection":
							instruction.OpCode = OpCodes.Ldc_I4_0;
							instruction.Operand = null;
							break;
					}
				}
			}

			module.Write(target);
		}
	}
}
