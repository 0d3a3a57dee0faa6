// Stand-in for DevExpress Data.Filtering.Helpers (commercial, not served): only the members this project uses.
namespace DevExpress.Data.Filtering.Helpers
{
	public enum ClauseType { Equals, DoesNotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Between, NotBetween, Contains, DoesNotContain, BeginsWith, EndsWith, Like, NotLike, IsNull, IsNotNull, AnyOf, NoneOf, IsNullOrEmpty, IsNotNullOrEmpty }

	public class ExpressionEvaluator
	{
		public ExpressionEvaluator(CriteriaOperator criteria) { Criteria = criteria; }
		public CriteriaOperator Criteria { get; }
	}
}
