/*
 * Tests AppPool and ForteApp on a machine without the Forte COM program. Initialize must report
 * one error per instance, and InvokeAction must refuse a pool with no instances. Ping must return
 * false when the application object hangs or throws. Those objects are written into ForteApp's
 * private _application field through reflection.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using Forte.Api;
using Worm;
using Xunit;

namespace Manufacture.Tests.Hydra
{
    /// <summary>The Forte program (COM host HMF.AppIni) is not on this machine.</summary>
    public class ForteTests
    {
        [Fact]
        public void PoolInitialize_ReportsEveryInstanceThatFailed()
        {
            var pool = new AppPool(new Credential("localhost", "firma", "admin", "admin"));

            Result result = pool.Initialize(2);

            Assert.Equal(2, result.Messages.Count(m => m.Type == ResultMessageType.Error));
            // Messages are in instance order, so the second one names instance nr:2.
            Assert.Contains("nr:2", result.Messages[1].Text);
            Assert.Contains("Nie udało się pobrać typu HMF.AppIni", result.Messages[1].Text);
        }

        [Fact]
        public void PoolInvokeAction_WithoutInstances_IsRefused()
        {
            // No Initialize has run, so the pool holds no instances.
            Result result = new AppPool(null).InvokeAction(factory => new Result());

            Assert.Equal("Brak otwartych instancji Handlu.", Assert.Single(result.Messages).Text);
        }

        /// <summary>An opened Forte whose factory does not answer a ping until released.</summary>
        public class HungApplication
        {
            /// <summary>
            /// Ping stays blocked on this until the test sets it.
            /// </summary>
            public readonly ManualResetEventSlim Released = new ManualResetEventSlim();
            /// <summary>
            /// Returns itself, so any property read through it yields an object whose Ping is the
            /// blocking one.
            /// </summary>
            public object PropertyAp(string name) => this;
            public void Ping() => Released.Wait();
        }

        /// <summary>An opened Forte whose program has died: its factory's ping throws.</summary>
        public class DeadApplication
        {
            public object PropertyAp(string name) => this;
            public void Ping() => throw new System.Runtime.InteropServices.COMException("RPC server is unavailable");
        }

        [Fact]
        public void Ping_OfAnInstanceThatDoesNotAnswerOrHasDied_ReturnsFalse()
        {
            var app = new ForteApp();
            var hung = new HungApplication();
            // The test depends on this private field name.
            var application = typeof(ForteApp).GetField("_application", BindingFlags.NonPublic | BindingFlags.Instance);
            application.SetValue(app, hung);

            Assert.False(app.Ping(100));
            // Releasing lets the thread blocked in Ping finish after the test.
            hung.Released.Set();

            var dead = new ForteApp();
            application.SetValue(dead, new DeadApplication());
            // The longer timeout shows that the false comes from the thrown exception, not from
            // the wait.
            Assert.False(dead.Ping(1000));
        }
    }
}
