/*
 * Message texts as read-only properties, each returning a fixed Polish format string whose
 * numbered placeholders are for the caller to fill.
 */
namespace Worm.Resource {
	/// <summary>The framework's messages.</summary>
	public static class Strings {
		public static string TableCreated => "Utworzono tabelę {0}";
		/// <summary>
		/// In the three column messages {0} is the column and {1} the table.
		/// </summary>
		public static string TableFieldAdding => "Dodawanie kolumny {0} do tabeli {1}";
		public static string TableFieldRemoving => "Usuwanie kolumny {0} z tabeli {1}";
		public static string TableFieldUpdating => "Zmiana kolumny {0} w tabeli {1}";
		/// <summary>
		/// {0} takes the object and {1} its id.
		/// </summary>
		public static string ObjectNotFound => "Nie znaleziono obiektu {0} o Id {1}";
		public static string FieldIsRequired => "Pole {0} jest wymagane";
		public static string WrongLoginOrPassword => "Nieprawidłowy login lub hasło";
		public static string MaxSessionsReached => "Osiągnięto maksymalną liczbę sesji ({0})";
		/// <summary>
		/// {0} is the missing permission, {1} the object.
		/// </summary>
		public static string AccessDenied => "Brak uprawnień ({0}) do obiektu {1}";
		/// <summary>
		/// The password length messages take the limit as {0}: the minimum here, the maximum on the
		/// next line.
		/// </summary>
		public static string PasswordLenghtMustBeAtLeast => "Hasło musi mieć co najmniej {0} znaków";
		public static string PasswordLenghtMustBeNoMoreThen => "Hasło może mieć najwyżej {0} znaków";
		public static string PasswordRequiredLetters => "Hasło musi zawierać litery";
		public static string PasswordRequiredDigits => "Hasło musi zawierać cyfry";
		public static string PasswordRequiredSpecial => "Hasło musi zawierać znaki specjalne";
		public static string PasswordRequiredMultiCaseLeters => "Hasło musi zawierać małe i wielkie litery";
	}
}
