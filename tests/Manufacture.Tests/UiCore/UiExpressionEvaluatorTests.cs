/*
 * Evaluates arithmetic expressions whose bracketed names are read from an object's properties,
 * including dotted paths. Custom operators are registered globally by name.
 */
using System;
using System.ComponentModel;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.UiCore
{
    public class UiExpressionEvaluatorTests
    {
        public class Line
        {
            public decimal Qty { get; set; }
            public Line Parent { get; set; }
        }

        private class Twice : ICustomOperator
        {
            public string Name => "Twice";
            public object Evaluate(params object[] operands) => (decimal)operands[0] * 2;
        }

        private static UiExpressionEvaluator For(string expression) => new UiExpressionEvaluator(TypeDescriptor.GetProperties(typeof(Line)), expression);

        [Fact]
        public void ExpressionIsWorkedOutOverTheObjectsProperties()
        {
            UiExpressionEvaluator.RegisterCustomOperator(new Twice());
            var line = new Line { Qty = 3, Parent = new Line { Qty = 10 } };

            // Worked with the usual precedence: 3 + Twice(10) - 1 * 1 * 7 = 3 + 20 - 7 = 16.
            Assert.Equal(16m, For("[Qty] + Twice([Parent.Qty]) - 1 * (2 - 1) * 7").Evaluate(line));
        }

        [Fact]
        public void MalformedExpressionOrUnknownPropertyIsRefused()
        {
            // An unclosed parenthesis and a name that Line has no property for both end in
            // FormatException.
            Assert.Throws<FormatException>(() => For("[Qty] * (2").Evaluate(new Line()));
            Assert.Throws<FormatException>(() => For("[Amount] + 1").Evaluate(new Line()));
        }
    }
}
