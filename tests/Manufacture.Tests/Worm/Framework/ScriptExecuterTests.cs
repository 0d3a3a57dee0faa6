/*
 * Compiles a script with a UiScript's executer and runs one of its methods by class and method
 * name. It also checks that a compile error and a missing method each come back as a failed
 * result.
 */
using System.Xml;
using Worm.Scripting;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.Worm.Framework
{
    public class ScriptExecuterTests
    {
        [Fact]
        public void ScriptIsCompiledAndItsMethodRun_AndACompileErrorIsReported()
        {
            // The source is given as a CDATA section.
            var script = new UiScript { Name = "Calc", Script = new XmlDocument().CreateCDataSection("public class Calc { public int Twice(int x) => 2 * x; }") };
            var result = script.Executer.Execute("Calc", "Twice", 21);
            Assert.True(result.Succeed, result.ToString());
            // Execute returns the method's return value in Data: Twice(21) gives 42.
            Assert.Equal(42, result.Data);

            // Assigning a string to an int does not compile, so Validate fails.
            Assert.True(ScriptExecuter.Validate("public class Bad { int x = \"a\"; }").Fail);
            Assert.True(script.Executer.Execute("Calc", "Missing").Fail);
        }
    }
}
