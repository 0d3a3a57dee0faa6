/*
 * Builds pre-filters from UiFilter expressions written as Operator(arguments) and checks that each
 * operator name yields its own filter type. Arguments are split on commas unless quoted, and they
 * are typed by the filter's FieldType.
 */
using System;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.UiCore
{
    public class PreFilterTests
    {
        /// <summary>
        /// Only the expression and FieldType vary between cases; the other UiFilter constructor
        /// arguments stay fixed.
        /// </summary>
        private static FilterBase Create(string expression, string fieldType = null) =>
            new UiFilter("Date", "Data", expression, null, true) { FieldType = fieldType }.CreatePreFilter();

        [Fact]
        public void ExpressionGivesTheFilterOfItsOperatorWithTypedArguments()
        {
            var equals = Assert.IsType<EqualsFilter>(Create("Equals(2024-03-05T10:00:00)", "DateTime"));
            Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), equals.GetValue());
            Assert.Equal(new[] { "1", "a,b" }, Assert.IsType<InFilter>(Create("In(1, 'a,b')")).Arguments);
            Assert.Equal(("1", "5"), (Assert.IsType<BetweenFilter>(Create("Between(1,5)")).ValueFrom, ((BetweenFilter)Create("Between(1,5)")).ValueTo));
            Assert.IsType<QueryFilter>(Create("Query(ThisMonth)"));
            Assert.Equal("ThisMonth", Assert.IsType<PeriodFilter>(Create("Period(ThisMonth)")).ValueFrom);
        }
    }
}
