/*
 * Checks a password against configurable length and character rules. It reports every broken rule
 * as its own error instead of stopping at the first.
 */
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>The rules a user's password must meet.</summary>
	public class PasswordRequirement {
		/// <summary>
		/// The defaults accept any password of 1 to 100 characters.
		/// </summary>
		public int MinimumPasswordLength { get; set; } = 1;
		public int MaximumPasswordLength { get; set; } = 100;
		public bool RequiredLetters { get; set; }
		public bool RequiredDigits { get; set; }
		public bool RequiredSpecial { get; set; }
		public bool RequiredMultiCaseLetters { get; set; }

		/// <summary>One error for each rule the password breaks.</summary>
		public Result Validate(string password) {
			var result = new Result();
			// A null password is checked as empty.
			password = password ?? "";
			if (password.Length < MinimumPasswordLength) result.AddError($"Hasło musi mieć co najmniej {MinimumPasswordLength} znaków.");
			if (password.Length > MaximumPasswordLength) result.AddError($"Hasło może mieć najwyżej {MaximumPasswordLength} znaków.");
			if (RequiredLetters && !password.Any(char.IsLetter)) result.AddError("Hasło musi zawierać literę.");
			if (RequiredDigits && !password.Any(char.IsDigit)) result.AddError("Hasło musi zawierać cyfrę.");
			// Any character that is neither a letter nor a digit counts as special, spaces
			// included. An empty password breaks this rule, since All is true when there are no
			// characters.
			if (RequiredSpecial && password.All(char.IsLetterOrDigit)) result.AddError("Hasło musi zawierać znak specjalny.");
			if (RequiredMultiCaseLetters && !(password.Any(char.IsUpper) && password.Any(char.IsLower)))
				result.AddError("Hasło musi zawierać małe i wielkie litery.");
			return result;
		}
	}
}
