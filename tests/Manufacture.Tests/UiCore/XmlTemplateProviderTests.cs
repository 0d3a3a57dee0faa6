/*
 * Reads templates from XML files in a temporary folder. An unterminated file yields a template
 * flagged HasErrors with no containers and a failed Result, while a well-formed file yields its
 * single container.
 */
using System.IO;
using Worm;
using Worm.Ui.Core.Templates;
using Xunit;

namespace Manufacture.Tests.UiCore
{
    public class XmlTemplateProviderTests
    {
        [Fact]
        public void UnreadableFileGivesATemplateFlaggedWithErrors()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "Zly.xml"), "<UiTemplate><Containers>");
            File.WriteAllText(Path.Combine(dir, "Dobry.xml"), "<UiTemplate><Containers><UiContainer Name=\"L\" /></Containers></UiTemplate>");
            var provider = new XmlTemplateProvider(dir, true);
            var result = new Result();

            var bad = provider.GetTemplate("Zly", result);
            var good = provider.GetTemplate("Dobry", new Result());

            // The failure is reported through the Result passed in, not by an exception.
            Assert.True(bad.HasErrors && bad.Containers.Count == 0 && result.Fail);
            Assert.False(good.HasErrors);
            Assert.Equal("L", Assert.Single(good.Containers).Name);
        }
    }
}
