/*
 * Checks which numbered steps of a FrameworkFixer subclass Run executes for a database at version
 * 4.2.7200, and in what order.
 */
using System;
using System.Collections.Generic;
using Worm;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.UiCore
{
    public class OrderedRunnerTests
    {
        private class Fixer : FrameworkFixer
        {
            public readonly List<string> Ran = new List<string>();
            public void Late_7300_001(Result r) => Ran.Add("7300.1");
            public void Early_7100(Result r) => Ran.Add("7100");
            public void Task90243_7300(Result r) => Ran.Add("7300.0");
            public void Failing_7400(Result r) { Ran.Add("7400"); r.AddError("nie"); }
            public void After_7500(Result r) => Ran.Add("7500");
            public void Helper(Result r) => Ran.Add("helper");
        }

        [Fact]
        public void StepsNewerThanTheDatabaseRunInOrderUntilOneFails()
        {
            var fixer = new Fixer();

            var result = fixer.Run(new Version(4, 2, 7200));

            Assert.True(result.Fail);
            // 7100 is not newer than the database and is skipped, and Helper has no number. 7300
            // runs before 7300_001 even though it is declared later. The error added in 7400 stops
            // 7500 from running.
            Assert.Equal(new[] { "7300.0", "7300.1", "7400" }, fixer.Ran);
        }
    }
}
