using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Worm.Ui.Core {
	/// <summary>
	/// Runs its public steps "Name_&lt;build&gt;[_&lt;order&gt;](Result)" that are newer than the database's
	/// version, in build then order; a 5-digit part (a task number) is not the build. Stops at the first failing step.
	/// </summary>
	public abstract class OrderedRunner {
		private static readonly Regex StepNumbers = new Regex(@"_(\d+)");

		/// <summary>The oldest database version the steps can bring up to date; null: any.</summary>
		protected virtual Version MinVersion => null;

		public Result CheckMinVersion(Version dbVersion) {
			var result = new Result();
			if (dbVersion != null && MinVersion != null && dbVersion < MinVersion)
				result.AddError($"Bazy danych w wersji {dbVersion} nie można zaktualizować; wymagana jest co najmniej wersja {MinVersion}.");
			return result;
		}

		/// <summary>The step's build and order, or null for a method that is no step.</summary>
		private static Tuple<int, int> GetStepNumber(MethodInfo method) {
			var parameters = method.GetParameters();
			if (parameters.Length != 1 || parameters[0].ParameterType != typeof(Result)) return null;
			var numbers = StepNumbers.Matches(method.Name).Cast<Match>().Select(m => m.Groups[1].Value).ToList();
			var build = numbers.FindLastIndex(n => n.Length == 4);
			if (build < 0) return null;
			return Tuple.Create(int.Parse(numbers[build]), build + 1 < numbers.Count ? int.Parse(numbers[build + 1]) : 0);
		}

		/// <summary>Runs the steps whose build is above the database's (all of them when the version is unknown).</summary>
		public Result Run(Version dbVersion) {
			var result = new Result();
			var steps = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
				.Select(m => new { Method = m, Number = GetStepNumber(m) })
				.Where(s => s.Number != null && (dbVersion == null || s.Number.Item1 > dbVersion.Build))
				.OrderBy(s => s.Number.Item1).ThenBy(s => s.Number.Item2);
			foreach (var step in steps) {
				try {
					step.Method.Invoke(this, new object[] { result });
				} catch (TargetInvocationException e) {
					result.AddError(step.Method.Name, e.InnerException?.Message ?? e.Message);
				}
				if (result.Fail) break;
			}
			return result;
		}
	}
}
