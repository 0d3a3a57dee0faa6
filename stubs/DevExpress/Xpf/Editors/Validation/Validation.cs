// Stand-in for DevExpress Editors.Validation (commercial, not served): only the members this project uses.
namespace DevExpress.Xpf.Editors.Validation
{
	public enum ErrorType { None, Default, Information, Warning, Critical }

	public class BaseValidationError
	{
		public BaseValidationError(object errorContent) { ErrorContent = errorContent; }
		public object ErrorContent { get; }
	}
}
