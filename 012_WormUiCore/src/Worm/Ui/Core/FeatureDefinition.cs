using System;
using System.Linq;
using System.Reflection;
using Worm.Features;
using Worm.Scripting;

namespace Worm.Ui.Core {
	/// <summary>
	/// A feature definition as columns use it: a dictionary feature, or a calculated one whose script
	/// has a public class with Get(object) (the value of an object) and/or Set(object, object).
	/// </summary>
	public class FeatureDefinition {
		public FeatureDefinition(FeatureDef fDef) {
			FDef = fDef;
		}

		public FeatureDef FDef { get; }
		public Type ValueType => FDef.ValueType;
		public bool IsDictionary => FDef.DictionaryId.HasValue;
		public bool IsScript => !string.IsNullOrWhiteSpace(FDef.Script);
		public bool HasGetMethod => GetMethod("Get", 1, new Result()) != null;
		public bool HasSetMethod => GetMethod("Set", 2, new Result()) != null;

		public static explicit operator DbObject(FeatureDefinition definition) => definition?.FDef;

		private MethodInfo GetMethod(string name, int parameters, Result result) {
			if (!IsScript) return null;
			var assembly = ScriptExecuter.GetCompilate("Feature_" + FDef.ObjectTypeName + "." + FDef.Shortcut, FDef.Script, result);
			return assembly?.GetExportedTypes().Select(t => t.GetMethod(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
				.FirstOrDefault(m => m != null && m.GetParameters().Length == parameters);
		}

		private object Invoke(string name, params object[] args) {
			var result = new Result();
			var method = GetMethod(name, args.Length, result) ?? throw new WormException(result.AddError($"Skrypt cechy {FDef.Shortcut} nie ma metody {name}."));
			try {
				return method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), args);
			} catch (TargetInvocationException ex) {
				throw new WormException(new Result().AddError(ex.InnerException ?? ex));
			}
		}

		/// <summary>The value the script's Get gives the object.</summary>
		public object GetScriptValue(object obj) => Invoke("Get", obj);

		/// <summary>Runs the script's Set for the object with the value.</summary>
		public void SetScriptValue(object obj, object value) => Invoke("Set", obj, value);

		/// <summary>The compile errors of a feature script, or that it has neither Get nor Set.</summary>
		public static Result ValidateScript(string script) {
			var result = new Result();
			var assembly = ScriptExecuter.Compile(script, result);
			if (assembly != null && !assembly.GetExportedTypes().SelectMany(t => t.GetMethods()).Any(m => m.Name == "Get" && m.GetParameters().Length == 1 || m.Name == "Set" && m.GetParameters().Length == 2))
				result.AddError("Skrypt cechy musi mieć publiczną metodę Get(object) lub Set(object, object).");
			return result;
		}

		public override string ToString() => FDef.ToString();
	}
}
