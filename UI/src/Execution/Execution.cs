/*
 * Runs chains of program instructions one after another. Each Execution turns its instruction into
 * an action once, through InstructionInterpreter. When that action reports completion, the
 * execution hands its continuation to the dispatcher, so the next step starts no sooner than the
 * dispatcher's minimum delay after the instruction was created. ExecutionEngine builds these
 * executions and links each to its NextInstruction; inside loops it re-runs the loop execution
 * when the body's chain ends. Stop notifications mark executions stopped so that their
 * continuations do nothing, and the engine counts started and stopped instructions to signal,
 * through a one-shot timer, when the whole program has stopped.
 */
using System;
using Model;
using Messaging;
using Utils;
using Managers;
using UnityEngine;
using ZenvaRio;
using System.Threading;

namespace Execution
{
    // Execution has:
    // 1) methods for starting and stopping execution
    // 2) a property being the corresponding instruction
    public class Execution
    {
        /// <summary>
        /// Number of executions currently subscribed to stop notifications. The first subscriber
        /// also attaches LogExecutionStopped and the last one to unsubscribe detaches it, so a stop
        /// is logged once per notification however many executions listen.
        /// </summary>
        private static int numClassInstances;
        public int Iterations { get; set; }
        public bool IsStopped { get; set; }
        public float SensorValueOnInstructionEntry = float.NaN;

        private IInstruction Instruction { get; set; }

        // the Execute action takes an optional string arg
        private Action<string> ExecutionAction { get; set; }

        public Execution(Action nextAction, IInstruction instruction, IDispatcher dispatcher)
        {
            this.Iterations = 0;
            this.IsStopped = false;
            this.Instruction = instruction;
            // Taken once here and passed to the dispatcher as the timestamp, so the dispatcher's
            // delay counts from creation, not from completion; an instruction that already took
            // longer than the delay continues on the next frame.
            DateTime instructionCreationTime = DateTime.Now;

            // we use the instruction interpreter once, when initializing the execution, 
            // to store a corresponding private instruction block 
            this.ExecutionAction = InstructionInterpreter.Instance.InterpretInstruction(instruction, this, delegate()
            {
                dispatcher.DispatchAction(delegate()
                {
                    // A stopped execution has already removed itself and its listeners in
                    // ExecutionWasStopped, so this skips both and does not start nextAction, which
                    // ends the chain.
                    if (!this.IsStopped)
                    {
                        this.Instruction.RemoveExecutor(this);
                        this.RemoveListeners();
                        nextAction();
                    }
                }, instructionCreationTime);
            });
            this.AddListeners();
        }

        /// <summary>
        /// Static, so it can be attached once to the shared notification no matter which execution
        /// subscribes it.
        /// </summary>
        private static void LogExecutionStopped(object sender, EventArgs e)
        {
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() => {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ProgramStop();
            });
            AnalyticsLogger.Instance.LogApplicationEvent("Execution Stopped", LoggerTarget.All);
        }

        public static Execution ExecutionWithNextAction(Action nextAction, IInstruction instruction, IDispatcher dispatcher)
        {
            return new Execution(nextAction, instruction, dispatcher);
        }

        public void Execute()
        {
            // Once stopped, an execution never runs its action again.
            if (this.IsStopped)
            {
                return;
            }

            string param = InstructionInterpreter.Instance.InterpretParameter(this.Instruction.Parameter);
            // Registered as an executor before the action runs; either the dispatched completion
            // or a stop notification removes it again.
            this.Instruction.AddExecutor(this);
            this.ExecutionAction(param);
        }

        private void ExecutionWasStopped()
        {
            this.IsStopped = true;
            this.Instruction.RemoveExecutor(this);
            this.RemoveListeners();
        }

        #region event handling

        private void ExecutionWasStopped(object sender, EventArgs args)
        {
            this.ExecutionWasStopped();
        }

        private void ExecutionWasStoppedForStrip(object sender, NotificationCenter.ExecutionStoppedForStripEventArgs args)
        {
            IInstruction stoppedStripStartingInstruction = args.InstructionForStoppedStrip;
            // Only the execution whose own instruction equals the stopped strip's starting
            // instruction stops here; other executions keep running.
            if(this.Instruction.Equals(stoppedStripStartingInstruction))
            {
                this.ExecutionWasStopped();
            }
        }

        private void AddListeners()
        {
            NotificationCenter.Instance.ExecutionWasStopped += this.ExecutionWasStopped;
            NotificationCenter.Instance.ExecutionWasStoppedForStrip += this.ExecutionWasStoppedForStrip;
            numClassInstances++;
            if (numClassInstances == 1)
            {
                NotificationCenter.Instance.ExecutionWasStopped += LogExecutionStopped;
            }
        }

        private void RemoveListeners()
        {
            NotificationCenter.Instance.ExecutionWasStopped -= this.ExecutionWasStopped;
            NotificationCenter.Instance.ExecutionWasStoppedForStrip -= this.ExecutionWasStoppedForStrip;
            numClassInstances--;

            if (numClassInstances == 0)
            {
                NotificationCenter.Instance.ExecutionWasStopped -= LogExecutionStopped;
            }
        }

        #endregion

        /// <summary>
        /// True only when this execution runs a Repeat instruction and the given instruction is
        /// either that loop instruction itself or one on the body chain reached from
        /// LeftMostInstructionInsideLoop through NextInstruction; a null instruction gives false.
        /// </summary>
        public bool ContainedInLoop(Model.Instruction instruction)
        {
            if (Instruction.InstructionTypeDefinition.InstructionType != Model.InstructionType.Repeat)
            {
                return false;
            }

            if(instruction == null)
            {
                return false;
            }

            if(instruction == this.Instruction)
            {
                return true;
            }

            if(((Instruction)this.Instruction).IsLoop())
            {
                // The walk ends at the first NextInstruction that is null or not an Instruction.
                for (Model.Instruction loopInstruction = (this.Instruction as LoopInstruction).LeftMostInstructionInsideLoop; loopInstruction != null; loopInstruction = loopInstruction.NextInstruction as Instruction)
                {
                    if(loopInstruction == instruction)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    ///Execution Engine
    public class ExecutionEngine
    {
        public const int TimeIntervalToWaitBeforeSignallingExecutionStopped = 1;

        private readonly IDispatcher Dispatcher;

        public int numberOfCurrentlyExecutingInstructions = 0;

        private ITimer waitForAllExecutionsToEnd;

        private bool executionInProgress;

        public ExecutionEngine(IDispatcher dispatcher, ITimer timer)
        {
            this.Dispatcher = dispatcher;

            NotificationCenter.Instance.InstructionExecutionWasStarted += OnDidStartExecutingInstruction;
            NotificationCenter.Instance.InstructionExecutionWasStopped += OnDidStopExecutingInstruction;

            waitForAllExecutionsToEnd = timer;

            // The timer callback only enqueues the check on DoOnMainThread's queue; the check
            // itself runs later from that queue.
            waitForAllExecutionsToEnd.RegisterElapsedAction(() => DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                // An instruction that started after the count reached zero sets this flag again,
                // so the stop signal is dropped.
                if (executionInProgress)
                {
                    return;
                }
                else
                {
                    NotificationCenter.Instance.OnProgramDidStopRunning(EventArgs.Empty);
                }
            }));
            
        }

        private void OnDidStartExecutingInstruction(object sender, EventArgs e)
        {
            executionInProgress = true;
            // Cancels any pending stop signal that was armed when the count last reached zero.
            waitForAllExecutionsToEnd.Enable(false);
            this.numberOfCurrentlyExecutingInstructions++;
        }

        private void OnDidStopExecutingInstruction(object sender, EventArgs e)
        {
            // The guard keeps the count at zero when stop events outnumber starts.
            if (this.numberOfCurrentlyExecutingInstructions > 0)
            {
                this.numberOfCurrentlyExecutingInstructions--;
            }

			// Example: two instructions start, giving a count of 2. After two stops the count is
			// 0, so the timer is armed, with AutoReset off so that it fires a single time.
			if (this.numberOfCurrentlyExecutingInstructions == 0)
			{
				executionInProgress = false;
				waitForAllExecutionsToEnd.AutoReset(false);
				waitForAllExecutionsToEnd.Enable(true);
			}
        }

        public void StartStripExecution(IInstruction instruction)
        {
            // Hands the analytics logger an action that records the strip's instruction count,
            // then runs the strip from the given instruction.
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() => {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ProgramExecute(instruction.GetAllInstructionsInStrip().Count);
            });
            this.ExecInstruction(instruction);
        }

        /// <summary>
        /// Without a containing loop execution, the continuation just follows NextInstruction and
        /// the chain ends at the last instruction. With one, nothing runs once that loop is
        /// stopped, and the end of the chain decides whether the loop runs again.
        /// </summary>
        public void ExecInstruction(IInstruction instruction, Execution containingLoopExecution = null)
        {
            // create the execution block, i.e. the execution for this instruction with a block for successful execution
            Execution execution = null;
            if (containingLoopExecution != null)
            {
                if (containingLoopExecution.IsStopped)
                {
                    return;
                }
                else
                {
                    execution = Execution.ExecutionWithNextAction(delegate ()
                    {
                        if (instruction.NextInstruction != null)
                        {
                            this.ExecInstruction(instruction.NextInstruction, containingLoopExecution);
                        }
                        else
                        {
                            // The chain ended on the loop instruction or inside its body, so the
                            // loop execution runs again through Execute, which does nothing if the
                            // loop was stopped in the meantime.
                            if (containingLoopExecution.ContainedInLoop(instruction as Instruction))
                            {
                                containingLoopExecution.Execute();
                            }
                            else if ((instruction as Instruction).IsInsideLoop())
                            {
                                // Otherwise the instruction sits in some other loop, and the
                                // nearest enclosing one found by walking back is restarted as a
                                // fresh execution with no containing loop execution.
                                Instruction containingLoop = this.FindContainingLoopFromInstruction(instruction as Instruction);
                                if (containingLoop != null)
                                {
                                    this.ExecInstruction(containingLoop);
                                }
                            }
                        }
                    }, instruction, this.Dispatcher);
                }
            }
            else
            {
                execution = Execution.ExecutionWithNextAction(delegate ()
                {
                    if (instruction.NextInstruction != null)
                    {
                        this.ExecInstruction(instruction.NextInstruction);
                    }
                }, instruction, this.Dispatcher);
            }

            // execute the execution block
            execution.Execute();
        }

        /// <summary>
        /// Walks back through PreviousInstruction until an instruction names its
        /// ContainingLoopInstruction, and returns null at the start of the chain. Example: for A
        /// then B, where only A records loop L, starting from B returns L.
        /// </summary>
        private Instruction FindContainingLoopFromInstruction(Instruction instruction)
        {
            if(instruction == null)
            {
                return null;
            }

            if (instruction.ContainingLoopInstruction != null)
            {
                return instruction.ContainingLoopInstruction;
            }
            
            return FindContainingLoopFromInstruction(instruction.PreviousInstruction as Instruction);
        } 
    }
}
