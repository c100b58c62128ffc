using System;
using TorteMex.Utility.StateMachine;


namespace TorteMex.FillLoaderEngine {
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)] 
	public class ProgSessionStateMachine : PPC_StateMachine<ProgrammingSession>, IDisposable {
		/// <summary>
		/// Each member is cast to int and matched against the transition inputs registered in
		/// InitializeStates, and the rxdval numbers in the transition comments follow this order
		/// (INITIALIZE=0 through ENGINE_ACTIVE=10). Inserting or reordering members shifts every
		/// later value, so add new inputs only at the end.
		/// </summary>
		public enum PS_StateInput {
			/// <summary>
			/// Starts the engine initialisation chain only from NOT_INITIALIZED. In IDLE it just
			/// reports ready status again, so a repeated initialise does not rebuild the engines.
			/// </summary>
			PS_INITIALIZE = 0,
			/// <summary>
			/// In every busy state (INITIALIZING, ACTIVATING, DEACTIVATING, SENDING, AWAITING,
			/// SHUTTING_DOWN) START only reports completion and leaves the state unchanged. Only
			/// IDLE begins fetching requests.
			/// </summary>
			PS_START,
			/// <summary>
			/// From INITIALIZING, IDLE, ACTIVATING and DEACTIVATING this shuts the engine down and
			/// moves to SHUTTING_DOWN. From SENDING and AWAITING it first reports completion. From
			/// NOT_INITIALIZED it only reports shutdown.
			/// </summary>
			PS_SHUTDOWN,
			/// <summary>
			/// ABORT behaves like SHUTDOWN in INITIALIZING and IDLE. While a switch or request is
			/// in flight it only runs SettingAbortState and stays in the same state, so in-flight
			/// engine responses still arrive in the state that expects them.
			/// </summary>
			PS_ABORT,
			PS_ENGINE_READY,		// A child engine is ready to receive requests
			PS_ENGINE_NOT_READY,	// The child engine is unable to be initialized
			PS_REQUEST_RESULT,		// A child engine is sending responses
			PS_REQUEST_SENT_COMPLETE, // A child engine has transmitted its request successfully
			/// <summary>
			/// In SENDING_REQUEST and AWAITING_RESPONSE this reports lost communications and
			/// returns to IDLE rather than shutting down, so a multi-session run can retry. In IDLE
			/// it reports but stays put.
			/// </summary>
			PS_ENGINE_COMMS_LOST,	// Never received a response back from the child engine
			/// <summary>
			/// Handled as an input only in DEACTIVATING_ENGINE, where it triggers activation of the
			/// required engine.
			/// </summary>
			PS_ENGINE_NOT_ACTIVE,	// Tell a child engine that it is not a desired active state and should deactiavte
			/// <summary>
			/// Handled as an input only in ACTIVATING_ENGINE, where it submits the pending request.
			/// </summary>
			PS_ENGINE_ACTIVE,		// Tell a child engine it should activate itself
		};

		/// <summary>
		/// Guards Dispose so the base disposal, and with it DisposeStates, runs at most once.
		/// DisposeStates calls Dispose on fields it then nulls, so a second pass would hit null
		/// references.
		/// </summary>
		private bool isDisposed;

		#region STATE INPUT ACTIONS
		/// <summary>
		/// Each field is a multicast delegate built in InitializeActionLists. Its handlers run in
		/// the order they were added. The trailing notes name the event that triggers the list and
		/// the host methods it calls.
		/// </summary>
		private StateBase.SM_ActionFunction al_PS_1; // { NOT_INITIALIZED__INITIALIZE    :: CALLER: initialize()    :: output: ReportInitializationProgress(), InitializeEngine()			}
		private StateBase.SM_ActionFunction al_PS_2; // { NOT_INITIALIZED__START         :: CALLER: hostCmdReceived():: output: ReportCompletion()                                                }
		private StateBase.SM_ActionFunction al_PS_3; // { NOT_INITIALIZED__SHUTDOWN      :: CALLER: hostCmdReceived():: output: ReportShutdown()                                                  }
		private StateBase.SM_ActionFunction al_PS_4; // { INITIALIZING__ENGINE_READY     :: CALLER: engineResult()  :: output: ReportInitializationProgress(), InitNextEngine()                    }
		private StateBase.SM_ActionFunction al_PS_5; // { INITIALIZING__SHUTDOWN         :: CALLER: hostCmdReceived():: output: ShutdownEngine()                                                  }
		private StateBase.SM_ActionFunction al_PS_6; // { IDLE__START                    :: CALLER: hostCmdReceived():: output: GetNextRequest()                                                  }
		private StateBase.SM_ActionFunction al_PS_7; // { READY__INITIALIZE              :: CALLER: hostCmdReceived():: output: ReportReadyStatus()                                               }
		private StateBase.SM_ActionFunction al_PS_8; // { READY__REQUEST_READY           :: CALLER: engine model    :: output: SubmitCurrentRequest()                                             }
		private StateBase.SM_ActionFunction al_PS_9; // { CHECK_PRE__FAILED   :: CALLER: engine model		:: output: ReportPreconditionFailure(), GetConditionalNextRequest()									}
		private StateBase.SM_ActionFunction al_PS_10;// { PROCESSING_REQUEST__REQUEST_RESULT  :: CALLER: engine model    :: output: ReportCompletion(), ShutdownEngine()       }
		private StateBase.SM_ActionFunction al_PS_11; // { SENDING_REQUEST__REQUEST_SENT_COMPLETE    :: CALLER: ? engine model    :: output: ReportAdvance(), GetNextRequest() } 
		private StateBase.SM_ActionFunction al_PS_12; // {PS_INITIALIZING__ENGINE_NOT_READY       :: CALLER: engine model:: output: ReportSessionInitFaiulure()       }
		private StateBase.SM_ActionFunction al_PS_13; // { SETTING_ABORT_STATE                    :: CALLER: hostCmdReceived()
		private StateBase.SM_ActionFunction al_PS_14; // { ACTIVATING_ENGINE :: CALLER hostCmdReceived() :: output: ActivateEngine()
		private StateBase.SM_ActionFunction al_PS_15; // { DEACTIVATING_ENGINE :: CALLER :hostCmdReceived()  :: output: DeactivateEngine()}
		private StateBase.SM_ActionFunction al_PS_16; // { SHUTTING_DOWN__ENGINE_NOT_READY   :: output: UninitProgress()
		/// <summary>
		/// Runs UninitNextEngine when the shutdown check finds engines still up.
		/// </summary>
		private StateBase.SM_ActionFunction al_PS_17;
		/// <summary>
		/// Runs ReportSessionCommsLost. It is also used when WasSendSuccessful returns false.
		/// </summary>
		private StateBase.SM_ActionFunction al_PS_18;
		#endregion

		#region STATE DEFINITIONS
		/// <summary>
		/// Ordinary states stay put until an external input arrives. A transition with a null
		/// target leaves the current state unchanged.
		/// </summary>
		private StateBase state_PS_NOT_INITIALIZED = null;
		private StateBase state_PS_INITIALIZING	= null;
	
		private StateBase state_PS_IDLE				= null;
		private StateBase state_PS_SHUTTING_DOWN	= null;
		private StateBase state_PS_SENDING_REQUEST	= null;
		private StateBase state_PS_AWAITING_RESPONSE= null;

		private StateBase state_PS_DEACTIVATING_ENGINE = null;
		private StateBase state_PS_ACTIVATING_ENGINE = null;

		#endregion

		#region AUTOEVALUATE STATE DEFINITIONS
		/// <summary>
		/// Auto-evaluate states wait for no input. Entering one evaluates its host predicate
		/// straight away. True runs the first action list and moves to the first target; false runs
		/// the second list and moves to the second target.
		/// </summary>
		private StateBase auto_state_PS_INITIALIZING_ARE_ALL_DONE = null;

		private StateBase auto_state_PS_IDLE_IS_REQ_END = null;
		private StateBase auto_state_PS_IDLE_GET_NEXT_PRE = null;
		private StateBase auto_state_PS_IDLE_CHECK_PRE = null;
		private StateBase auto_state_PS_IDLE_NEED_ENG_SWITCH = null;
		private StateBase auto_state_PS_IDLE_IS_ENG_ACTIVE = null;
		private StateBase auto_state_PS_AWAITING_RESPONSE_IS_REQ_END = null;
		private StateBase auto_state_PS_AWAITING_RESPONSE_IS_MULTI_SESSION = null;
		private StateBase auto_state_PS_AWAITING_RESPONSE_GET_NEXT_PRE = null;
		private StateBase auto_state_PS_AWAITING_RESPONSE_CHECK_PRE = null;
		private StateBase auto_state_PS_AWAITING_RESPONSE_NEED_ENG_SWITCH = null;
		private StateBase auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE = null;
		#endregion

		/// <summary>
		/// InitializeStates wires transitions to the al_PS_ fields, so InitializeActionLists must
		/// already have run. A transition built from a null field would carry no actions.
		/// </summary>
		public ProgSessionStateMachine(ProgrammingSession host) 	: base(host, "PRG_SESS") { }

		// SECTION: Object Creation Methods
		protected override void InitializeActionLists() {
			m_applicationLog.AppendLineToLog("CProgSessionStateMachine.InitializeActionLists");

			// { NOT_INITIALIZED__INITIALIZE    :: CALLER: initialize()    :: output: ReportInitializationProgress(), InitializeEngine()			}
			al_PS_1 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportInitProgress);
			// Progress is reported before InitializeEngine runs, so the report describes the
			// engine about to start.
			al_PS_1 += new StateBase.SM_ActionFunction (m_stateMachineHost.InitializeEngine);

			// { NOT_INITIALIZED__START         :: CALLER: hostCmdReceived():: output: ReportCompletion()                                                }
			al_PS_2 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportCompletion);
			
			// { NOT_INITIALIZED__SHUTDOWN      :: CALLER: hostCmdReceived():: output: ReportShutdown()                                                  }
			al_PS_3 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportShutdown);

			// { INITIALIZING__ENGINE_READY     :: CALLER: engineResult()  :: output: ReportInitializationProgress(), InitNextEngine()                    }
			al_PS_4 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportInitProgress);
			// Progress is reported before the next engine is started. This list runs each time the
			// all-initialised check is still false.
			al_PS_4 += new StateBase.SM_ActionFunction (m_stateMachineHost.InitNextEngine);

			// { INITIALIZING__SHUTDOWN         :: CALLER: hostCmdReceived():: output: ShutdownEngine()                                                  }
			al_PS_5 = new StateBase.SM_ActionFunction (m_stateMachineHost.ShutdownEngine);



			// { IDLE__START                    :: CALLER: hostCmdReceived():: output: GetNextRequest()                                                  }
			al_PS_6 = new StateBase.SM_ActionFunction (m_stateMachineHost.GetNextRequest);




			// { READY__INITIALIZE              :: CALLER: hostCmdReceived():: output: ReportReadyStatus()                                               }
			al_PS_7 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportReadyStatus);
			
			// { READY__REQUEST_READY           :: CALLER: engine model    :: output: SubmitCurrentRequest()                                             }
			al_PS_8 = new StateBase.SM_ActionFunction (m_stateMachineHost.SubmitCurrentRequest);
			
			// { CHECK_PRE__FAILED   :: CALLER: engine model    :: output: ReportPreconditionFailure(), GetConditionalNextRequest()                                              }
			al_PS_9 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportPreconditionFailure);
			// The failure is reported before the conditional next request replaces the current
			// one. Otherwise the report would describe the wrong request.
			al_PS_9 += new StateBase.SM_ActionFunction (m_stateMachineHost.GetConditionalNextRequest);
			
			// { PROCESSING_REQUEST__REQUEST_RESULT  :: CALLER: engine model    :: output: ReportCompletion(), ShutdownEngine()       }
			al_PS_10 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportCompletion);
			// Completion is reported before ShutdownEngine begins the shutdown that SHUTTING_DOWN
			// then drives.
			al_PS_10 += new StateBase.SM_ActionFunction (m_stateMachineHost.ShutdownEngine);
			
			// { SENDING_REQUEST__REQUEST_SENT_COMPLETE    :: CALLER: ? engine model    :: output: ReportAdvance(), GetNextRequest() } 
			al_PS_11 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportAdvance);
			// The advance is reported for the request just answered. GetNextRequest must run last,
			// because the IS_REQ_END check that follows inspects the request it fetched.
			al_PS_11 += new StateBase.SM_ActionFunction (m_stateMachineHost.GetNextRequest);


			// { INITIALIZING__ENGINE_NOT_READY :: CALLER: ? engine model    :: output: ReportSessionInitFailure()       }
			al_PS_12 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportSessionInitFailure);

			// { SETTING_ABORT_STATE               :: CALLER: hostCmdReceived()}
			al_PS_13 = new StateBase.SM_ActionFunction (m_stateMachineHost.SettingAbortState);


			// { ACTIVATING_ENGINE :: CALLER hostCmdReceived() :: output: ActivateEngine()}
			al_PS_14 = new StateBase.SM_ActionFunction (m_stateMachineHost.ActivateEngine);

			// { DEACTIVATING_ENGINE :: CALLER :hostCmdReceived()  :: output: DeactivateEngine()}
			al_PS_15 = new StateBase.SM_ActionFunction (m_stateMachineHost.DeactivateEngine);


			// { SHUTTING_DOWN__ENGINE_NOT_READY ::               :: }   
			al_PS_16 = new StateBase.SM_ActionFunction (m_stateMachineHost.UninitProgress);

			// { SHUTTING_DOWN_ARE_ALL_DONE     :: output: UninitNextEngine()                                                  }
			al_PS_17 = new StateBase.SM_ActionFunction (m_stateMachineHost.UninitNextEngine);
			
			// { IDLE__ENGINE_COMMS_LOST       // Never received a response back from the host engine		}
			al_PS_18 = new StateBase.SM_ActionFunction (m_stateMachineHost.ReportSessionCommsLost);
			
		}
	
		/// <summary>
		/// Every state is created before any AddTransition call, because transitions hold
		/// references to their target states. A state created later would be linked as null.
		/// m_currentState is assigned at the end so the machine only starts once the graph is
		/// complete.
		/// </summary>
		protected override void InitializeStates() {
			m_applicationLog.AppendLineToLog("CProgSessionStateMachine.InitializeStates");


			// SECTION: Define all states
			state_PS_NOT_INITIALIZED	= new StateBase("PS_NOT_INITIALIZED");
			// INITIALIZING loops: each ENGINE_READY is checked against AreAllEnginesInitialized.
			// When it is false, the next engine is started and the auto state falls back here to
			// wait. When it is true, ready status is reported and the machine moves to IDLE.
			// ENGINE_NOT_READY drops back to NOT_INITIALIZED.
			state_PS_INITIALIZING		= new StateBase("PS_INITIALIZING");
			state_PS_IDLE				= new StateBase("PS_IDLE");
			// DEACTIVATING always precedes ACTIVATING when another engine is live. The request is
			// sent only after ENGINE_ACTIVE, so the old engine is confirmed inactive before the
			// new one receives data.
			state_PS_DEACTIVATING_ENGINE = new StateBase("PS_DEACTIVATING_ENGINE");
			state_PS_ACTIVATING_ENGINE = new StateBase("PS_ACTIVATING_ENGINE");
			state_PS_SHUTTING_DOWN		= new StateBase("PS_SHUTTING_DOWN");
			// When the send completes, WasSendSuccessful decides the next step. True waits in
			// AWAITING_RESPONSE; false reports lost communications and returns to IDLE. A
			// REQUEST_RESULT arriving here goes straight to completion and shutdown.
			state_PS_SENDING_REQUEST	= new StateBase("PS_SENDING_REQUEST");
			// On REQUEST_RESULT a fatal session state reports completion and shuts down. Otherwise
			// the advance is reported, the next request is fetched, and the end-marker chain
			// decides whether to continue, idle or shut down.
			state_PS_AWAITING_RESPONSE	= new StateBase("PS_AWAITING_RESPONSE");

			// SECTION: Define all autoEvalStates
			auto_state_PS_INITIALIZING_ARE_ALL_DONE = new StateBase("PS_INITIALIZING_ARE_ALL_DONE");

			// IDLE request chain. IS_REQ_END checks for the end marker first; if found, it reports
			// completion and stays in IDLE. Otherwise GET_NEXT_PRE and CHECK_PRE loop over the
			// request's preconditions until none remain, and then the engine check runs.
			auto_state_PS_IDLE_IS_REQ_END = new StateBase("PS_IDLE_IS_REQ_END");
			auto_state_PS_IDLE_GET_NEXT_PRE = new StateBase("PS_IDLE_GET_NEXT_PRE");
			// On a failed precondition, the failure is reported, a conditional next request is
			// fetched, and the chain restarts at IS_REQ_END with that request. On a pass it
			// returns to GET_NEXT_PRE for the next precondition.
			auto_state_PS_IDLE_CHECK_PRE = new StateBase("PS_IDLE_CHECK_PRE");
			auto_state_PS_IDLE_NEED_ENG_SWITCH = new StateBase("PS_IDLE_NEED_ENG_SWITCH");
			auto_state_PS_IDLE_IS_ENG_ACTIVE= new StateBase("PS_IDLE_IS_ENG_ACTIVE");
			
			// The end marker after a response goes to the multi-session check. Multi-session
			// reports completion and keeps the engines in IDLE; single-session reports completion
			// and shuts down.
			auto_state_PS_AWAITING_RESPONSE_IS_REQ_END = new StateBase("PS_AWAITING_RESPONSE_IS_REQ_END");
			auto_state_PS_AWAITING_RESPONSE_IS_MULTI_SESSION = new StateBase("PS_AWAITING_RESPONSE_IS_MULTI_SESSION");
			auto_state_PS_AWAITING_RESPONSE_GET_NEXT_PRE = new StateBase("PS_AWAITING_RESPONSE_GET_NEXT_PRE");
			auto_state_PS_AWAITING_RESPONSE_CHECK_PRE = new StateBase("PS_AWAITING_RESPONSE_CHECK_PRE");
			// Here a request whose engine is not active always goes through DEACTIVATING first,
			// because an engine was already in use for the previous request.
			auto_state_PS_AWAITING_RESPONSE_NEED_ENG_SWITCH = new StateBase("PS_AWAITING_RESPONSE_NEED_ENG_SWITCH");
			// Shutdown loop. Each ENGINE_NOT_READY in SHUTTING_DOWN reports progress and then
			// checks AreAllEnginesShutdown. When false, the next engine is uninitialised and the
			// machine waits again; when true, shutdown is reported and the machine returns to
			// NOT_INITIALIZED.
			auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE = new StateBase("PS_SHUTTING_DOWN_ARE_ALL_DONE");


			// NOT_INITIALIZED state transitions:
			// {NOT_INITIALIZED+INITIALIZE TRANS 					:rxdval=0		:output=al_PS_1       :action=(engine.ProcessTransition)                         :to_trans=state_PS_INITIALIZING          :autoEval=auto_INITIALIZING   }
			state_PS_NOT_INITIALIZED.AddTransition (new Transition((int)PS_StateInput.PS_INITIALIZE,	"NOT_INITIALIZED__INITIALIZE",	
				null, al_PS_1, state_PS_INITIALIZING, null));
			// { NOT_INITIALIZED+START TRANS							:rxdval=1		:output=al_PS_2       :action=(engine.ProcessTransition)                         :to_trans=state_PS_PS_NOT_INITIALIZED          :autoEval=         }
			state_PS_NOT_INITIALIZED.AddTransition (new Transition((int)PS_StateInput.PS_START,	"NOT_INITIALIZED__START",	
				null, al_PS_2, null, null));
			// { NOT_INITIALIZED+SHUTDOWN TRANS							:rxdval=2		:output=al_PS_3       :action=(engine.ProcessTransition)                         :to_trans=state_PS_PS_NOT_INITIALIZED          :autoEval=         }
			state_PS_NOT_INITIALIZED.AddTransition (new Transition((int)PS_StateInput.PS_SHUTDOWN,	"NOT_INITIALIZED__SHUTDOWN",	
				null, al_PS_3, null, null));
			// { NOT_INITIALIZED+ABORT TRANS							:rxdval=3		:output=al_PS_3       :action=(engine.ProcessTransition)                         :to_trans=state_PS_PS_NOT_INITIALIZED          :autoEval=         }
			state_PS_NOT_INITIALIZED.AddTransition (new Transition((int)PS_StateInput.PS_ABORT,	"NOT_INITIALIZED__ABORT",	
				null, al_PS_3, null, null));
		



			// INIT state transitions:
			//{ PS_INITIALIZING+ENGINE_READY TRANS			:rxdval=4		:output=al_PS_4       :action=(engine.ProcessTransition)   :to_trans=state_PS_IDLE      :autoEval=auto_state_PS_INITIALIZING_ARE_ALL_DONE        }
			state_PS_INITIALIZING.AddTransition (new Transition((int)PS_StateInput.PS_ENGINE_READY, "INITIALIZING__ENGINE_READY",	
				m_stateMachineHost.AreAllEnginesInitialized,	// NOTE:  we might already be initialized in multi-session systems
				al_PS_7, state_PS_IDLE, al_PS_4, auto_state_PS_INITIALIZING_ARE_ALL_DONE));
			// { PS_INITIALIZING+SHUTDOWN TRANS										:rxdval=2		:output=al_PS_5       :action=(engine.ProcessTransition)                         :to_trans=state_PS_SHUTTING          :autoEval=         }
			state_PS_INITIALIZING.AddTransition (new Transition((int)PS_StateInput.PS_SHUTDOWN,		"INITIALIZING__SHUTDOWN",	
				null, al_PS_5, state_PS_SHUTTING_DOWN, null));
			// { PS_INITIALIZING+ABORT TRANS										:rxdval=3		:output=al_PS_5       :action=(engine.ProcessTransition)                         :to_trans=state_PS_SHUTTING          :autoEval=         }
			state_PS_INITIALIZING.AddTransition (new Transition((int)PS_StateInput.PS_ABORT,		"INITIALIZING__ABORT",	
				null, al_PS_5, state_PS_SHUTTING_DOWN, null));
			// { PS_INITIALIZING+ENGINE_NOT_READY TRANS			:rxdval=5		:output=al_PS_12       :action=(engine.ProcessTransition)   :to_trans=state_NOT_INITIALIZED              :autoEval=         }
			state_PS_INITIALIZING.AddTransition (new Transition((int)PS_StateInput.PS_ENGINE_NOT_READY, "INITIALIZING__ENGINE_NOT_READY",	
				null,
				al_PS_12, state_PS_NOT_INITIALIZED, null));
			// { PS_INITIALIZING+START TRANS											:rxdval=1		:output=al_PS_2       :action=(engine.ProcessTransition)                         :to_trans=NPS_NONE          :autoEval=         }
			state_PS_INITIALIZING.AddTransition (new Transition((int)PS_StateInput.PS_START, "INITIALIZING__START",	
				null, al_PS_2, null, null));

			//{ PS_INITIALIZING :: conditional on initial engine status: required to make following state machine send right data }
			//{ AUTOEVAL0000_DEF :: SMNAME=PS_SM :: AUTOEVAL :: |if(CHECK)| :: transENG_READY :: else if(autoCHECK) ENG_READY  }
			auto_state_PS_INITIALIZING_ARE_ALL_DONE.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "INITIALIZING_ARE_ALL_DONE",
				m_stateMachineHost.AreAllEnginesInitialized,	// NOTE:  we might already be initialized in multi-session systems
				al_PS_7, state_PS_IDLE, null, this.state_PS_INITIALIZING));



			// IDLE : keep hostCmdReceived as default
			// { PS_IDLE+START TRANS          :rxdval=1		:output=al_PS_6       :action=(None)                         :to_trans=auto_IDLE_IS_REQ_END          :autoEval=         }
			state_PS_IDLE.AddTransition (new Transition((int)PS_StateInput.PS_START, "IDLE__START",	
				null, al_PS_6, this.auto_state_PS_IDLE_IS_REQ_END, null));		// GetNextRequest ==> way to see if Req was cancelled by user
			// { PS_IDLE+SHUTDOWN TRANS       :rxdval=2		:output=al_PS_5       :action=(None)                         :to_trans=auto_SHUTTING_DOWN          :autoEval=         }
			state_PS_IDLE.AddTransition (new Transition((int)PS_StateInput.PS_SHUTDOWN,	"IDLE__SHUTDOWN",	
				null, al_PS_5, state_PS_SHUTTING_DOWN, null));
			// { PS_IDLE+ABORT TRANS       :rxdval=3		:output=al_PS_5       :action=(None)                         :to_trans=auto_SHUTTING_DOWN          :autoEval=         }
			state_PS_IDLE.AddTransition (new Transition((int)PS_StateInput.PS_ABORT,	"IDLE__ABORT",	
				null, al_PS_5, state_PS_SHUTTING_DOWN, null));
			// { PS_IDLE :: engine doesn't return right result }
			state_PS_IDLE.AddTransition (new Transition((int)PS_StateInput.PS_ENGINE_COMMS_LOST, "IDLE__ENGINE_COMMS_LOST",	
				null, al_PS_18, null, null));

			// { PS_IDLE+INITIALIZE :rxdval=0		:output=al_PS_7			:action=(None)           :to_trans=NONE              :NA AUTO_EVAL       }
			state_PS_IDLE.AddTransition (new Transition((int)PS_StateInput.PS_INITIALIZE,	"IDLE__INITIALIZE",	
				null, al_PS_7, null, null));


			// IDLE_REQ_CHECK : normal req has ????_SUCC msg_type, control req is a responseless String req_end
			//= { PS_IDLE_IS_REQ_END+TRUE_ACT TRANS       :val=IN_PROG_REQ_ENDMARKER:output=NULL   :action=ReportSessionResult   :to_trans=PS_IDLE             :autoEval                                                }
			auto_state_PS_IDLE_IS_REQ_END.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "IDLE_IS_REQ_END",
				m_stateMachineHost.IsReqEndMarker,
				al_PS_2, state_PS_IDLE, null, this.auto_state_PS_IDLE_GET_NEXT_PRE));


			// IDLE_GET_NEXT_PRE 
			//= { PS_IDLE_GET_NEXT_PRE+TRUE_ACT TRANS   :val=IN_PROG_PRE_OK  :output=CheckPrecondition   :action=None       :to_trans=PS_IDLE             :autoEval=       }
			auto_state_PS_IDLE_GET_NEXT_PRE.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "IDLE_GET_NEXT_PRE",
				m_stateMachineHost.GetNextPreCondition,
				null, this.auto_state_PS_IDLE_CHECK_PRE, null, this.auto_state_PS_IDLE_NEED_ENG_SWITCH));



			// CHECK_PRECONDS ===============================================================================================
			// { IDLE_CHECK_PRE+TRUE_ACT TRANS   :val=TRUE  :output=NULL         :action=None       :to_trans=PS_IDLE    :autoEval=       }
			auto_state_PS_IDLE_CHECK_PRE.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "IDLE_CHECK_PRE",
				m_stateMachineHost.CheckPrecondition,
				null, this.auto_state_PS_IDLE_GET_NEXT_PRE, this.al_PS_9, this.auto_state_PS_IDLE_IS_REQ_END));

			// The request is submitted directly only when its engine is already active. Otherwise
			// the machine must change engines before sending.
			auto_state_PS_IDLE_NEED_ENG_SWITCH.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "IDLE_NEED_ENG_SWITCH",
				m_stateMachineHost.IsReqEngineActive,
				al_PS_8, state_PS_SENDING_REQUEST, null, this.auto_state_PS_IDLE_IS_ENG_ACTIVE));


			// If some other engine is active, it is deactivated first and activation follows on
			// ENGINE_NOT_ACTIVE. If none is active, the required engine is activated directly.
			// Either way, only one engine is active when the request is sent.
			auto_state_PS_IDLE_IS_ENG_ACTIVE.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "IDLE_IS_ENG_ACTIVE",
				m_stateMachineHost.IsAnEngineActive,
				al_PS_15, state_PS_DEACTIVATING_ENGINE, al_PS_14, state_PS_ACTIVATING_ENGINE));

			// for switching engines



			// ACTIVATING_ENGINE : need state? : this allows a timing edge case: when the control engine is being sent the end-marker but 
			// the hardware engine isn't deactivated yet.  This state ensures proper order of requests being sent
			// { DEACTIVATE_ENGINE+ENGINE_NOT_ACTIVE TRANS     :rxdval=9   :output=al_PS_14   :action=(engine.activate())   :to_trans=ACTIVATING_ENGINE  :autoEval=     }
			state_PS_DEACTIVATING_ENGINE.AddTransition (new Transition( (int)PS_StateInput.PS_ENGINE_NOT_ACTIVE,	"DEACTIVATING_ENGINE__ENGINE_NOT_ACTIVE",
				null, this.al_PS_14, state_PS_ACTIVATING_ENGINE, null));

			// { DEACTIVATING_ENGINE+SHUTDOWN TRANS					:rxdval=2		:output=al_PS_5       :action=NULL                         :to_trans=SHUTTING_DOWN          :autoEval=         }
			state_PS_DEACTIVATING_ENGINE.AddTransition (new Transition((int)PS_StateInput.PS_SHUTDOWN, "DEACTIVATING_ENGINE__SHUTDOWN",	
				null, al_PS_5, state_PS_SHUTTING_DOWN, null));
			// { DEACTIVATING_ENGINE+ABORT TRANS						:rxdval=3		:output=al_PS_13       :action=NULL            :to_trans=NULL          :autoEval=         }
			state_PS_DEACTIVATING_ENGINE.AddTransition (new Transition((int)PS_StateInput.PS_ABORT, "DEACTIVATING_ENGINE__ABORT",	
				null, al_PS_13, null, null));
			// { DEACTIVATING_ENGINE+START TRANS                       :rxdval=1		:output=al_PS_2         :action=(None)       :to_trans=NPS_NONE          :autoEval=         }
			state_PS_DEACTIVATING_ENGINE.AddTransition (new Transition((int)PS_StateInput.PS_START, "DEACTIVATING_ENGINE__START",	
				null, al_PS_2, null, null));

			// { ACTIVATING_ENGINE+ENGINE_ACTIVE TRANS     :rxdval=10   :output=al_PS_8   :action=(None)   :to_trans=SENDING_REQUEST  :autoEval=     }
			state_PS_ACTIVATING_ENGINE.AddTransition (new Transition((int)PS_StateInput.PS_ENGINE_ACTIVE, "ACTIVATING_ENGINE__ENGINE_ACTIVE",
				null, al_PS_8, state_PS_SENDING_REQUEST, null));
			// { ACTIVATING_ENGINE+SHUTDOWN TRANS					:rxdval=2		:output=al_PS_5       :action=NULL                         :to_trans=SHUTTING_DOWN          :autoEval=         }
			state_PS_ACTIVATING_ENGINE.AddTransition (new Transition((int)PS_StateInput.PS_SHUTDOWN, "ACTIVATING_ENGINE__SHUTDOWN",
				null, al_PS_5, state_PS_SHUTTING_DOWN, null));
			// { ACTIVATING_ENGINE+ABORT TRANS						:rxdval=3		:output=al_PS_13       :action=NULL            :to_trans=NULL          :autoEval=         }
			state_PS_ACTIVATING_ENGINE.AddTransition (new Transition((int)PS_StateInput.PS_ABORT, "ACTIVATING_ENGINE__ABORT",
				null, al_PS_13, null, null));
			// { ACTIVATING_ENGINE+START TRANS                       :rxdval=1		:output=al_PS_2         :action=(None)       :to_trans=NPS_NONE          :autoEval=         }
			state_PS_ACTIVATING_ENGINE.AddTransition (new Transition((int)PS_StateInput.PS_START, "ACTIVATING_ENGINE__START",
				null, al_PS_2, null, null));



			// { SENDING_REQUEST__REQUEST_SENT_COMPLETE    :rxdval=7		:output=NULL    :action=(if !WasSendSuccessful) al_PS_18       :to_trans=AWAITING_RESPONSE (else PS_IDLE)          :autoEval=         }
			state_PS_SENDING_REQUEST.AddTransition (new Transition( (int)PS_StateInput.PS_REQUEST_SENT_COMPLETE,	"SENDING_REQUEST__REQUEST_SENT_COMPLETE",
				m_stateMachineHost.WasSendSuccessful,
				null, state_PS_AWAITING_RESPONSE, al_PS_18, state_PS_IDLE));
			// { SENDING_REQUEST__ENGINE_COMMS_LOST : never got response back  :rxdval=8	   :output=al_PS_18   :action=(None)       :to_trans=PS_IDLE (for multi-session retrying)        :autoEval=         }
			state_PS_SENDING_REQUEST.AddTransition (new Transition((int)PS_StateInput.PS_ENGINE_COMMS_LOST, "SENDING_REQUEST__COMMS_LOST",
				null, al_PS_18, this.state_PS_IDLE, null));
			
			// { SENDING_REQUEST__REQUEST_RESULT    :rxdval=6		:output=al_PS_10    :action=(None)       :to_trans=SHTTING_DWN          :autoEval=         }
			state_PS_SENDING_REQUEST.AddTransition (new Transition((int)PS_StateInput.PS_REQUEST_RESULT,	"SENDING_REQUEST__REQUEST_RESULT",
				null, al_PS_10, state_PS_SHUTTING_DOWN, null));

			// { SENDING_REQUEST__SHUTDOWN          :rxdval=2		:output=al_PS_10    :action=(engine.Init())       :to_trans=SHTTING_DWN          :autoEval=         }
			state_PS_SENDING_REQUEST.AddTransition (new Transition((int)PS_StateInput.PS_SHUTDOWN,	"SENDING_REQUEST__SHUTDOWN",
				null, al_PS_10, state_PS_SHUTTING_DOWN, null));
			// { SENDING_REQUEST__START             :rxdval=1		:output=al_PS_2     :action=(engine.ProcessTransition())       :to_trans=NONE          :autoEval=         }
			state_PS_SENDING_REQUEST.AddTransition (new Transition((int)PS_StateInput.PS_START, "SENDING_REQUEST__START",	
				null, al_PS_2, null, null));
			// { SENDING_REQUEST+ABORT TRANS						:rxdval=3		:output=al_PS_13       :action=NULL			:to_trans=NULL          :autoEval=         }
			state_PS_SENDING_REQUEST.AddTransition (new Transition((int)PS_StateInput.PS_ABORT, "SENDING_REQUEST__ABORT",	
				null, this.al_PS_13, null, null));



			// AWAITING_RESPONSE
			// { AWAITING_RESPONSE__REQUEST_RESULT    :rxdval=6		:output=al_PS_10    :action=NULL       :to_trans=auto_state_PS_AWAITING_RESPONSE_HANDLE_SHUTDOWN          :autoEval=IS_REQ_END         }
			state_PS_AWAITING_RESPONSE.AddTransition (new Transition((int)PS_StateInput.PS_REQUEST_RESULT,	"AWAITING_RESPONSE__REQUEST_RESULT",
				m_stateMachineHost.IsSessionStateFatal,
				al_PS_10, state_PS_SHUTTING_DOWN, al_PS_11, this.auto_state_PS_AWAITING_RESPONSE_IS_REQ_END));

			// { AWAITING_RESPONSE__COMMS_LOST : wait for response timeout :rxdval=8   :output=al_PS_18   :action=(None)       :to_trans=PS_IDLE (for multi-session retrying)        :autoEval=         }
			state_PS_AWAITING_RESPONSE.AddTransition (new Transition((int)PS_StateInput.PS_ENGINE_COMMS_LOST, "AWAITING_RESPONSE__COMMS_LOST",
				null, al_PS_18, this.state_PS_IDLE, null));
			// { AWAITING_RESPONSE__SHUTDOWN          :rxdval=2		:output=al_PS_10    :action=(engine.Init())       :to_trans=SHUTTING_DOWN     :autoEval=  }
			state_PS_AWAITING_RESPONSE.AddTransition (new Transition((int)PS_StateInput.PS_SHUTDOWN,	"AWAITING_RESPONSE__SHUTDOWN",
				null, al_PS_10, state_PS_SHUTTING_DOWN, null));
			// { AWAITING_RESPONSE__START             :rxdval=1		:output=al_PS_2     :action=(engine.ProcessTransition())       :to_trans=NONE          :autoEval=         }
			state_PS_AWAITING_RESPONSE.AddTransition (new Transition((int)PS_StateInput.PS_START, "AWAITING_RESPONSE__START", 
				null, al_PS_2, null, null) );
			// { AWAITING_RESPONSE+ABORT TRANS						:rxdval=3		:output=al_PS_13       :action=NULL			:to_trans=NULL          :autoEval=         }
			state_PS_AWAITING_RESPONSE.AddTransition (new Transition((int)PS_StateInput.PS_ABORT, "AWAITING_RESPONSE__ABORT",	
				null , this.al_PS_13, null, null));


			// auto_state_PS_AWAITING_RESPONSE_IS_REQ_END : ==> keep scanner in complete state 
			// before going back to ready.  Multisession : don't destroy and re-create engines each tim => causes visual artifacts
			// { AWAITING_RESPONSE_IS_REQ_END+TRUE_ACT TRANS   :val=IN_PROG_REQ_ENDMARKER:output=null   :action=null					   		:to_trans=auto_state_PS_AWAITING_RESPONSE_IS_MULTI_SESSION          :autoEval=                                 }
			auto_state_PS_AWAITING_RESPONSE_IS_REQ_END.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "AWAITING_RESPONSE_IS_REQ_END",
				m_stateMachineHost.IsReqEndMarker,
				null, this.auto_state_PS_AWAITING_RESPONSE_IS_MULTI_SESSION, null, this.auto_state_PS_AWAITING_RESPONSE_GET_NEXT_PRE));
			
			// { AWAITING_RESPONSE_IS_MULTI_SESSION
			auto_state_PS_AWAITING_RESPONSE_IS_MULTI_SESSION.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "AWAITING_RESPONSE_IS_MULTI_SESSION",
				m_stateMachineHost.IsMultiSession,
				al_PS_2, state_PS_IDLE, al_PS_10, state_PS_SHUTTING_DOWN));




			// AWAITING_RESP_GET_NEXT_PRE 
			//= { AWAITING_RESPONSE_GET_NEXT_PRE+TRUE_ACT TRANS   :val=IN_PROG_PRE_OK  :output=CheckPrecondition   :action=None       :to_trans=PS_IDLE             :autoEval=       }
			auto_state_PS_AWAITING_RESPONSE_GET_NEXT_PRE.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "AWAITING_RESPONSE_GET_NEXT_PRE",
				m_stateMachineHost.GetNextPreCondition,
				null, this.auto_state_PS_IDLE_CHECK_PRE, null, this.auto_state_PS_AWAITING_RESPONSE_NEED_ENG_SWITCH));


			// see if the next Req_Ctrl is using an engine other than the currently active engine and switch....
			auto_state_PS_AWAITING_RESPONSE_NEED_ENG_SWITCH.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "AWAITING_RESPONSE_NEED_ENG_SWITCH",
				m_stateMachineHost.IsReqEngineActive,
				al_PS_8, state_PS_SENDING_REQUEST, al_PS_15, state_PS_DEACTIVATING_ENGINE));


			// Auto_State_PS_AWAITING_RESPONSE_CHECK_PRE ===============================================================================================
			// { Auto_State_PS_AWAITING_RESPONSE_CHECK_PRE+TRUE_ACT TRANS   :val=TRUE  :output=NULL         :action=None       :to_trans=PS_IDLE    :autoEval=       }
			auto_state_PS_AWAITING_RESPONSE_CHECK_PRE.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "AWAITING_RESPONSE_CHECK_PRE",
				m_stateMachineHost.CheckPrecondition,
				null, this.auto_state_PS_IDLE_GET_NEXT_PRE, this.al_PS_9, this.auto_state_PS_IDLE_IS_REQ_END));



			// SHUTTING_DOWN 
			// { SHUTTING_DOWN__ENGINE_NOT_READY   :rxdval=5		:output=al_PS_16    :action=ReportShutdownComplete          :to_trans=NONE          :autoEval=         }
			state_PS_SHUTTING_DOWN.AddTransition (new Transition((int)PS_StateInput.PS_ENGINE_NOT_READY, "SHUTTING_DOWN__ENGINE_NOT_READY",	
				null, al_PS_16, this.auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE, null));		// shut down another engine if present
			
			// { PS_SHUTTING_DOWN+START TRANS      :rxdval=1		:output=al_PS_2       :action=ReportShutdownComplete          :to_trans=PS_IDLE          :autoEval=         }
			state_PS_SHUTTING_DOWN.AddTransition (new Transition((int)PS_StateInput.PS_START, "SHUTTING_DOWN__START",	
				null, al_PS_2, null, null));

			// auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE : keep hostCmdReceived as default
			//= { auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE_TRUE_ACT TRANS   :val=-1  :output=AreAllEnginesShutdown   :action=NPS_SHUTTING_DOWN			:to_trans=state_PS_NOT_INITIALIZED             :autoEval=top_of_top_of_NOT_INIT     }
			auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE.AddTransition (new Transition((int)SM_BaseEval.TRANS_AUTO_VAL_TRUE, "SHUTTING_DOWN_ARE_ALL_DONE",
				m_stateMachineHost.AreAllEnginesShutdown,
				al_PS_3, state_PS_NOT_INITIALIZED, al_PS_17, this.state_PS_SHUTTING_DOWN));

			// Override Current/Initial CONVENTIONAL STATEs========================================================================================================
			m_currentState = state_PS_NOT_INITIALIZED; // always set as last step
		}

		/// <summary>
		/// Nulling the lists drops the delegates' references to the host's methods. After this, no
		/// transition action can reach the host.
		/// </summary>
		protected override void DisposeActionLists() {
			m_applicationLog.AppendLineToLog("CProgSessionStateMachine.DisposeActionLists"); 

			al_PS_1 = null;
			al_PS_2 = null;
			al_PS_3 = null;
			al_PS_4 = null;
			al_PS_5 = null;
			al_PS_6 = null;
			al_PS_7 = null;
			al_PS_8 = null;
			al_PS_9 = null;
			al_PS_10 = null;
			al_PS_11 = null;
			al_PS_12 = null;
			al_PS_13 = null;
			al_PS_14 = null;
			al_PS_15 = null;
			al_PS_16 = null;
			al_PS_17 = null;
			al_PS_18 = null;
	}

	// SECTION: Object Destruction Methods
	protected override void DisposeStates() {
			// Every state created in InitializeStates must be disposed and nulled here. A state
			// added there without a matching entry here is left undisposed.
			m_applicationLog.AppendLineToLog("CProgSessionStateMachine.DisposeStates");

			state_PS_NOT_INITIALIZED.Dispose();
			state_PS_NOT_INITIALIZED = null;
			state_PS_INITIALIZING.Dispose();
			state_PS_INITIALIZING = null;

			state_PS_DEACTIVATING_ENGINE.Dispose();
			state_PS_DEACTIVATING_ENGINE = null;
			state_PS_ACTIVATING_ENGINE.Dispose();
			state_PS_ACTIVATING_ENGINE = null;

			state_PS_IDLE.Dispose();
			state_PS_IDLE = null;
			state_PS_SHUTTING_DOWN.Dispose();
			state_PS_SHUTTING_DOWN = null;
			state_PS_SENDING_REQUEST.Dispose();
			state_PS_SENDING_REQUEST = null;
			state_PS_AWAITING_RESPONSE.Dispose();
			state_PS_AWAITING_RESPONSE = null;

			auto_state_PS_INITIALIZING_ARE_ALL_DONE.Dispose();
			auto_state_PS_INITIALIZING_ARE_ALL_DONE = null;
			auto_state_PS_IDLE_IS_REQ_END.Dispose();
			auto_state_PS_IDLE_IS_REQ_END = null;
			auto_state_PS_IDLE_GET_NEXT_PRE.Dispose();
			auto_state_PS_IDLE_GET_NEXT_PRE = null;
			auto_state_PS_IDLE_CHECK_PRE.Dispose();
			auto_state_PS_IDLE_CHECK_PRE = null;
			auto_state_PS_IDLE_NEED_ENG_SWITCH.Dispose();
			auto_state_PS_IDLE_NEED_ENG_SWITCH = null;
			auto_state_PS_IDLE_IS_ENG_ACTIVE.Dispose();
			auto_state_PS_IDLE_IS_ENG_ACTIVE = null;


			auto_state_PS_AWAITING_RESPONSE_IS_REQ_END.Dispose();
			auto_state_PS_AWAITING_RESPONSE_IS_REQ_END = null;
			auto_state_PS_AWAITING_RESPONSE_IS_MULTI_SESSION.Dispose();
			auto_state_PS_AWAITING_RESPONSE_IS_MULTI_SESSION = null;
			auto_state_PS_AWAITING_RESPONSE_GET_NEXT_PRE.Dispose();
			auto_state_PS_AWAITING_RESPONSE_GET_NEXT_PRE = null;
			auto_state_PS_AWAITING_RESPONSE_CHECK_PRE.Dispose();
			auto_state_PS_AWAITING_RESPONSE_CHECK_PRE = null;
			auto_state_PS_AWAITING_RESPONSE_NEED_ENG_SWITCH.Dispose();
			auto_state_PS_AWAITING_RESPONSE_NEED_ENG_SWITCH = null;
			auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE.Dispose();
			auto_state_PS_SHUTTING_DOWN_ARE_ALL_DONE = null;

		}

		/// <summary>
		/// The flag is set only after base.Dispose returns, so an exception during disposal leaves
		/// the machine marked not disposed.
		/// </summary>
		public void Dispose() {

			if (!isDisposed) {
				base.Dispose();
				isDisposed = true;
			}
		}
	}
}
