/*
 * Checks that loading without a configured company fails with an InvalidOperationException.
 */
using System;
using Hydra.Enova;
using Xunit;

namespace Manufacture.Tests.Hydra
{
    [Collection("Enova loader")]
    public class EnovaLoaderTests
    {
        [Fact]
        public void LoadAsync_WithoutACompany_Fails()
        {
            EnovaLoader.SetConnection(null, null, null, true);

            // Wait wraps the task's exception in an AggregateException, so the real error is its
            // inner exception.
            var error = Assert.Throws<AggregateException>(() => EnovaLoader.LoadAsync().Wait());

            Assert.IsType<InvalidOperationException>(error.InnerException);
        }
    }
}
