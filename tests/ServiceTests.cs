/*
 * Runs end-to-end tests against the built remote target service and unit tests against a board
 * made from the routing catalog beside the test output. ServiceProcess is shared by every
 * ServiceTests test, so targets added there live in one service process and each test removes what
 * it adds. NamedTarget serves as both target and sink, replying with its name so the tests can
 * tell which target a message reached. MessageBoardTests builds a new board for each test, so its
 * caches start empty.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Sage.Messaging.Tests
{
    /// <summary>
    /// The built service, started from this output as the README starts it, and stopped with a line.
    /// </summary>
    public sealed class ServiceProcess : IDisposable
    {
        /// <summary>
        /// The field initializer starts the service before the constructor body runs, with input
        /// and output redirected so the tests can read its banner and later stop it.
        /// </summary>
        private readonly Process _process = Process.Start(new ProcessStartInfo("mono", "TSRemoteTargetDispatcher.exe")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        });

        public ServiceProcess()
        {
            // This blocks until the service prints its first line, so no test runs before the
            // remoting configuration is in place.
            Assert.Contains("serving", _process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            // An empty line ends the service's ReadLine, and its Main returns.
            _process.StandardInput.WriteLine();
            _process.WaitForExit();
        }
    }

    /// <summary>
    /// A target and response sink of this process; as a target it answers with its name.
    /// </summary>
    public class NamedTarget : MarshalByRefObject, IMessageTargetWithReturn, IPostMessageReturn
    {
        /// <summary>
        /// The tests rely on the catalog routing this id to a target that answers "alive".
        /// </summary>
        public const string Ping = "<Message id=\"RemoteTargetServicePing\" />";
        /// <summary>
        /// This id is expected to have no catalog route, so it only reaches running or universal
        /// targets and fails when there are none.
        /// </summary>
        public const string Other = "<Message id=\"TestMessage\" />";
        /// <summary>
        /// PostMessage answers on a pool thread, so a test waits on this event rather than reading
        /// Response at once.
        /// </summary>
        public readonly ManualResetEventSlim Responded = new ManualResetEventSlim();
        public string Response;
        private readonly string _name;

        public NamedTarget(string name)
        {
            _name = name;
        }

        public string ReceiveMessage(string xmlTypeDescriptor, object argument)
        {
            // This returns a bare name, not response XML, so the tests compare it with
            // Assert.Equal.
            return _name;
        }

        public void ReceiveResponse(string responseXml)
        {
            Response = responseXml;
            Responded.Set();
        }
    }

    public class ServiceTests : IClassFixture<ServiceProcess>
    {
        private readonly RemoteTargetServiceClientProxy _proxy = new RemoteTargetServiceClientProxy();

        [Fact]
        public void PingThroughRemoteMessageChannel()
        {
            string response = _proxy.RemoteMessageChannel.SendMessage(NamedTarget.Ping, null);
            Assert.Contains("<ReturnParam name=\"ping\" type=\"xsd:string\">alive</ReturnParam>", response);
            // The service puts its own folder in the ping response; it matches here because the
            // test and the service run from the same output folder.
            Assert.Contains(">" + MessagingConfigLocator.VersionFolderPath + "<", response);
        }

        [Fact]
        public void PingThroughLocalChannelOfAnotherMachinesProxy()
        {
            var proxy = new RemoteTargetServiceClientProxy("elsewhere");
            Assert.Contains(">alive<", proxy.LocalHostMessageChannel.SendMessage(NamedTarget.Ping, null));
        }

        [Fact]
        public void RunningTargetAnswersUntilRemoved()
        {
            var target = new NamedTarget("running");
            _proxy.RemoteTargetCache.AddRunningTarget("TestMessage", target);
            Assert.Equal("running", _proxy.RemoteMessageChannel.SendMessage(NamedTarget.Other, null));
            _proxy.RemoteTargetCache.RemoveRunningTarget("TestMessage", target);
            // With the only running target gone and no universal target, FindTarget throws, and
            // its message names the id.
            Exception e = Assert.ThrowsAny<Exception>(() => _proxy.RemoteMessageChannel.SendMessage(NamedTarget.Other, null));
            Assert.Contains("TestMessage", e.Message);
        }

        [Fact]
        public void UniversalTargetAnswersUntilRemoved()
        {
            _proxy.LocalHostTargetCache.AddUniversalTarget(new NamedTarget("universal"));
            Assert.Equal("universal", _proxy.LocalHostMessageChannel.SendMessage(NamedTarget.Other, null));
            // Clearing every universal target also keeps the shared service from answering other
            // tests' TestMessage calls.
            _proxy.LocalHostTargetCache.RemoveUniversalTargets();
            Assert.ThrowsAny<Exception>(() => _proxy.LocalHostMessageChannel.SendMessage(NamedTarget.Other, null));
        }

        [Fact]
        public void PostedResponseReachesSink()
        {
            var sink = new NamedTarget("sink");
            _proxy.RemoteMessageChannel.PostMessage(NamedTarget.Ping, null, sink);
            Assert.True(sink.Responded.Wait(10000));
            Assert.Contains(">alive<", sink.Response);
        }
    }

    public class MessageBoardTests
    {
        private readonly IMessageBoard _board = MessageBoardFactory.Make();

        [Fact]
        public void RunningTargetComesBeforeCatalogAndCatalogBeforeUniversal()
        {
            _board.TargetCache.AddUniversalTarget(new NamedTarget("universal"));
            // Ping still goes to its catalog target even with a universal target present, so the
            // catalog comes before universal targets.
            Assert.Contains(">alive<", _board.SendMessage(NamedTarget.Ping, null));
            Assert.Equal("universal", _board.SendMessage(NamedTarget.Other, null));
            _board.TargetCache.AddRunningTarget("RemoteTargetServicePing", new NamedTarget("running"));
            Assert.Equal("running", _board.SendMessage(NamedTarget.Ping, null));
        }

        [Fact]
        public void PostMessageWithNoTargetFailsAtOnce()
        {
            // FindTarget runs before Task.Run, so the failure reaches the caller instead of being
            // lost on the pool thread.
            Assert.Throws<InvalidOperationException>(() => _board.PostMessage(NamedTarget.Other, null, null));
        }

        [Fact]
        public void RemoveRunningTargetsTakesOffEveryTargetOfItsIdAlone()
        {
            _board.TargetCache.AddRunningTarget("a", new NamedTarget("a1"));
            _board.TargetCache.AddRunningTarget("a", new NamedTarget("a2"));
            _board.TargetCache.AddRunningTarget("b", new NamedTarget("b"));
            _board.TargetCache.RemoveRunningTargets("a");
            // Both a1 and a2 are gone, and "a" has no route or universal target, so this throws.
            Assert.Throws<InvalidOperationException>(() => _board.SendMessage("<Message id=\"a\" />", null));
            Assert.Equal("b", _board.SendMessage("<Message id=\"b\" />", null));
        }

        /// <summary>
        /// The service's dispatcher, slow to build its board.
        /// </summary>
        private class SlowDispatcher : RemoteTargetDispatcher
        {
            protected override IMessageBoard CreateCatalogFactoryMethod()
            {
                // The delay keeps the first board build open, so both parallel first calls reach
                // it at the same time.
                Thread.Sleep(200);
                return base.CreateCatalogFactoryMethod();
            }
        }

        [Fact]
        public void TargetsAddedOnConcurrentFirstCallsAllStay()
        {
            var dispatcher = new SlowDispatcher();
            // i = 0 adds t0 under m0, and i = 1 adds t1 under m1; each must still route
            // afterwards.
            Parallel.For(0, 2, i => ((ITargetCache)dispatcher).AddRunningTarget("m" + i, new NamedTarget("t" + i)));
            for (int i = 0; i < 2; i++)
                Assert.Equal("t" + i, ((IMessageChannel)dispatcher).SendMessage("<Message id=\"m" + i + "\" />", null));
        }
    }
}
