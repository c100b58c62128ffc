/*
 * Drives a small PPC_StateMachine subclass through its inputs. It checks that queued inputs fire
 * transitions in order, that an automatic state keeps looping while its guard holds, and that an
 * input matching no transition changes nothing. Host records each action in Steps and signals
 * Finished from Done; Machine wires two states to those host methods. Async inputs go through the
 * base class's asyncCaller, so a read queued behind them sees the settled state.
 */
using System.Collections.Generic;
using System.Threading;
using TorteMex.Utility.StateMachine;
using Xunit;

namespace TorteMex.Tests.Utility
{
    public class StateMachineTests
    {
        public class Host
        {
            public int Work;
            public readonly List<string> Steps = new List<string>();
            public readonly ManualResetEvent Finished = new ManualResetEvent(false);

            public bool HasWork() { return Work > 0; }
            /// <summary>
            /// The post-decrement records the count before lowering it: with Work at 2 this adds
            /// "work2" and leaves 1.
            /// </summary>
            public void DoWork() { Steps.Add("work" + Work--); }
            public void Ping() { Steps.Add("ping"); }
            public void Done() { Steps.Add("done"); Finished.Set(); }
        }

        // Idle --Start--> auto Check: while work is left it works and checks again, then Done and back to Idle.
        // Idle --Ping--> runs Ping and stays in Idle.
        public class Machine : PPC_StateMachine<Host>
        {
            public const int Start = 0, Ping = 1;
            private StateBase idle, check;

            public Machine(Host host) : base(host, "TEST_SM") { }

            /// <summary>
            /// Reads the state directly without queueing, so it is only reliable when no async
            /// input is pending, as in the sync test.
            /// </summary>
            public string Current { get { return m_currentState.Name; } }

            /// <summary>
            /// The state once the inputs queued before have run (the last action of a transition runs before
            /// its next state is entered).
            /// </summary>
            public string CurrentAfterQueuedInputs()
            {
                string current = null;
                ManualResetEvent read = new ManualResetEvent(false);
                // Queued on the same asyncCaller as the inputs, this read runs only after them.
                asyncCaller.AddInvocation(delegate { current = Current; read.Set(); }, null);
                Assert.True(read.WaitOne(5000));
                return current;
            }

            protected override void InitializeActionLists() { }

            protected override void InitializeStates()
            {
                idle = new StateBase("IDLE");
                check = new StateBase("CHECK");
                // Start has no guard or action; it only moves to CHECK, where the automatic
                // transition takes over.
                idle.AddTransition(new Transition(Start, "IDLE__START", null, null, check, null));
                idle.AddTransition(new Transition(Ping, "IDLE__PING", null, m_stateMachineHost.Ping, null));
                // HasWork is the guard: while it returns true, DoWork runs and CHECK is
                // re-entered; once it returns false, Done runs and the machine goes to idle.
                check.AddTransition(new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "CHECK",
                    m_stateMachineHost.HasWork, m_stateMachineHost.DoWork, check, m_stateMachineHost.Done, idle));
                m_currentState = idle;
            }

            protected override void DisposeActionLists() { }

            protected override void DisposeStates()
            {
                idle.Dispose();
                check.Dispose();
            }
        }

        [Fact]
        public void QueuedInputsRunTransitionsAndAutoStates()
        {
            // With Work at 2 the loop runs twice: work2, work1, then done.
            Host host = new Host { Work = 2 };
            Machine machine = new Machine(host);

            // Ping is queued before Start, so "ping" must come first in Steps.
            machine.AsyncStateInput(Machine.Ping, null);
            machine.AsyncStateInput(Machine.Start, null);
            Assert.True(host.Finished.WaitOne(5000));

            Assert.Equal(new[] { "ping", "work2", "work1", "done" }, host.Steps);
            // Finished is set inside Done, before IDLE is entered, so reading Current right away
            // could still give CHECK.
            Assert.Equal("IDLE", machine.CurrentAfterQueuedInputs());
            machine.Dispose();
        }

        [Fact]
        public void InputWithoutTransitionLeavesStateAlone()
        {
            Host host = new Host();
            Machine machine = new Machine(host);

            // Steps is checked right after these calls, so SyncStateInput is expected to have run
            // before it returns.
            machine.SyncStateInput(42, null);
            machine.SyncStateInput(Machine.Ping, null);

            Assert.Equal(new[] { "ping" }, host.Steps);
            Assert.Equal("IDLE", machine.Current);
            machine.Dispose();
        }
    }
}
