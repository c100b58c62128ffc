/*
 * Exercises AsyncCaller's queue. Invocations are expected to run one at a time, in order, on
 * another thread. Abort should discard those still waiting but not the running one, and Close
 * should stop later ones from running. An exception from one invocation is expected to reach the
 * fatal callback without stopping the next. Events hold the first invocation open so that the
 * queue contents are known when Abort is called.
 */
using System.Collections.Generic;
using System.Threading;
using TorteMex.Utility.Threading;
using Xunit;

namespace TorteMex.Tests.Utility
{
    public class AsyncCallerTests
    {
        [Fact]
        public void RunsInvocationsInOrderAndAbortDropsTheQueuedOnes()
        {
            List<string> ran = new List<string>();
            ManualResetEvent gate = new ManualResetEvent(false);
            ManualResetEvent started = new ManualResetEvent(false);
            ManualResetEvent last = new ManualResetEvent(false);
            AsyncCaller caller = new AsyncCaller("test", null);

            caller.AddInvocation(ai => { ran.Add((string)ai[0]); started.Set(); gate.WaitOne(); }, new AsyncInput("first"));
            caller.AddInvocation(ai => ran.Add((string)ai[0]), new AsyncInput("dropped"));
            // Waiting for started makes sure "first" is already running, not queued, when Abort
            // runs, so only "dropped" is discarded.
            Assert.True(started.WaitOne(5000));
            caller.Abort();
            // Queued after Abort, this still runs; ai[0] is "last" and ai[1] is 1, so it records
            // "last1".
            caller.AddInvocation(ai => { ran.Add((string)ai[0] + ai[1]); last.Set(); }, new AsyncInput("last", 1));
            gate.Set();

            Assert.True(last.WaitOne(5000));
            caller.Close();
            // After Close this invocation is not expected to run, so "closed" must be missing from
            // the list.
            caller.AddInvocation(ai => ran.Add("closed"), new AsyncInput());
            Assert.Equal(new[] { "first", "last1" }, ran);
        }

        [Fact]
        public void ThrowingInvocationIsReportedAndTheNextStillRuns()
        {
            string fatality = null;
            ManualResetEvent next = new ManualResetEvent(false);
            // The callback gets the exception's message and stack text; only the message is kept
            // for the assert.
            AsyncCaller caller = new AsyncCaller("test", (message, stack) => fatality = message);

            caller.AddInvocation(ai => { throw new System.InvalidOperationException("broken"); }, new AsyncInput());
            caller.AddInvocation(ai => next.Set(), new AsyncInput());

            // Seeing next signalled shows the worker went on after the throwing invocation.
            Assert.True(next.WaitOne(5000));
            caller.Close();
            Assert.Equal("broken", fatality);
        }
    }
}
