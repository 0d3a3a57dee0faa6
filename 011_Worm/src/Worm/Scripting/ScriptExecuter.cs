using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Worm.Scripting {
	/// <summary>
	/// Compiles C# scripts (against every assembly the program has loaded) and runs their methods.
	/// An instance runs the methods of one script source, compiled once.
	/// </summary>
	public class ScriptExecuter {
		private static readonly Dictionary<string, Tuple<string, Assembly>> Compilates = new Dictionary<string, Tuple<string, Assembly>>();
		private readonly Func<Result, Assembly> _getAssembly;

		public ScriptExecuter(Func<Result, Assembly> getAssembly) {
			_getAssembly = getAssembly;
		}

		/// <summary>Calls the method of the type (static, or of a new instance) with the arguments; its return value is the result's Data.</summary>
		public Result Execute(string typeName, string methodName, params object[] args) {
			var result = new Result();
			Assembly assembly = _getAssembly(result);
			if (result.Fail)
				return result;
			Type type = assembly.GetType(typeName) ?? assembly.GetExportedTypes().FirstOrDefault(t => t.Name == typeName);
			MethodInfo method = type?.GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null)
				return result.AddError("Skrypt nie zawiera metody " + typeName + "." + methodName + " o " + args.Length + " argumentach.");
			try {
				result.Data = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), args);
			} catch (TargetInvocationException ex) {
				result.AddError(ex.InnerException ?? ex);
			}
			return result;
		}

		/// <summary>Compiles the code; the errors go to the result and null is returned.</summary>
		public static Assembly Compile(string code, Result result, bool debug = false) {
			var tree = CSharpSyntaxTree.ParseText(code ?? "", new CSharpParseOptions(LanguageVersion.Latest));
			var references = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
				.Select(a => MetadataReference.CreateFromFile(a.Location));
			var compilation = CSharpCompilation.Create("Script_" + Guid.NewGuid().ToString("N"), new[] { tree }, references,
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: debug ? OptimizationLevel.Debug : OptimizationLevel.Release));
			using (var stream = new MemoryStream()) {
				var emit = compilation.Emit(stream);
				foreach (var d in emit.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
					result.AddError("(" + (d.Location.GetLineSpan().StartLinePosition.Line + 1) + ") " + d.GetMessage());
				return emit.Success ? Assembly.Load(stream.ToArray()) : null;
			}
		}

		/// <summary>The compiled code kept under the key; compiled again when the code changed.</summary>
		public static Assembly GetCompilate(string key, string code, Result result) {
			lock (Compilates) {
				if (Compilates.TryGetValue(key, out var cached) && cached.Item1 == code)
					return cached.Item2;
				Assembly assembly = Compile(code, result);
				if (assembly != null)
					Compilates[key] = Tuple.Create(code, assembly);
				return assembly;
			}
		}

		/// <summary>The compile errors of the code (none when it compiles).</summary>
		public static Result Validate(string code) {
			var result = new Result();
			Compile(code, result);
			return result;
		}
	}
}
