/*
 * Turns program blocks into runnable steps. InterpretParameter resolves a block's parameter to a
 * string taken from a random number, a sensor, the microphone, the display label or the literal
 * value. InterpretInstruction returns an Action<string> that takes that resolved string and drives
 * the display, motors, lights, network, sound or wait controllers. Every path ends by calling
 * completionAction, either directly or by handing it to a controller that calls it later, so the
 * executor can move on. Repeat blocks keep their pass count and entry sensor reading on the shared
 * Execution object and re-enter the execution engine for the loop body.
 */
using System;
using ZenvaRio;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Model;
using Messaging;
using Managers;
using Hardware.Motors;
using Hardware.Sensors;

namespace Execution
{
    /// Instruction Interpreter
    public class InstructionInterpreter
    {
        /// <summary>
        /// Backing field for the lazily created single instance returned by Instance.
        /// </summary>
        private static InstructionInterpreter instance;

        /// <summary>
        /// One generator is shared by every random parameter rather than a new one being created
        /// per call.
        /// </summary>
        private System.Random randomInstance = new System.Random();


        public static InstructionInterpreter Instance
        {
            get
            {
                // Created on first access. Every later call returns the same object, and with it
                // the same generator.
                if (instance == null)
                {
                    instance = new InstructionInterpreter();
                }
                return instance;
            }
        }

        // interprets instructions with parameters
        public string InterpretParameter(IParameter parameter)
        {
            // A null result reaches the instruction actions as no value. Light and the motor
            // blocks then fail to parse it and complete without acting, SendMessage skips the
            // broadcast, and PlaySound completes at once.
            if (parameter == null)
            {
                return null;
            }

            // Every branch returns a string or null. Sensor and volume readings are turned into
            // text here, and the instruction actions parse them back.
            switch (parameter.Type)
            {
                // The range depends on which instruction owns the parameter: background and sound
                // get an index, and anything else gets a small number.
                case ParameterType.RandomInput:
                    if (parameter.Instruction != null && parameter.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.DisplayBackground)
                    {
                        // Upper bound is exclusive, so indexes run 0 to 28. Other random inputs
                        // give 1 to 9.
                        var randomBackgroundIndex = this.randomInstance.Next(0, 29);
                        return randomBackgroundIndex.ToString();
                    }
                    else if (parameter.Instruction != null && parameter.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.PlaySound)
                    {
                        // Same range as backgrounds, 0 to 28.
                        var randomSoundIndex = this.randomInstance.Next(0, 29);
                        return randomSoundIndex.ToString();
                    }
                    else
                    {
                        // The upper bound is exclusive, so Next(1, 10) yields 1 through 9.
                        var randomValue = this.randomInstance.Next(1, 10);
                        return randomValue.ToString();
                    }
                    
                // The reading for the parameter's port is taken at the moment of the call. Repeat
                // later compares it against the mode codes.
                case ParameterType.TiltSensorNeutral:
                    //return the current tilt SensorMode
                    int tiltSensorMode = SensorController.Instance.CurrentTiltSensorValue(parameter.Port);
                    return tiltSensorMode.ToString();
                case ParameterType.MotionSensor:
                    // The distance for the parameter's port is read now, so each loop pass sees a
                    // fresh value.
                    return SensorController.Instance.CurrentDistanceSensorValue(parameter.Port).ToString();
                case ParameterType.NumberInput:
                    // The user's literal value is returned unparsed. Each instruction decides
                    // whether it must be numeric.
                    return parameter.Value;
                case ParameterType.TextInput:
                    return parameter.Value;
                case ParameterType.DisplayInput:
                    // Lets a block take whatever the display currently shows as its input.
                    return DisplayPaneModel.Instance.Label;
                case ParameterType.SoundSensorInput:
                    // The volume is computed now from the microphone model as an int and passed on
                    // as text.
                    int volume = UI.MicrophoneController.Instance.MicrophoneModel.CalculateVolume();
                    return volume.ToString();
                case ParameterType.Unknown:
                default:
                    // Unknown and unmatched types both log and yield null.
                    Debug.LogWarning(string.Format("Unknown parameter instruction block type {0}", parameter.Type));
                    return null;
            }
        }

        /// <summary>
        /// Used only by Repeat for tilt modes other than TiltSensorChange. For example, mode
        /// TiltSensorLeft with value "7" returns true, and the same mode with "5" returns false.
        /// </summary>
        private bool CurrentModeOfTiltParameterMatchesCurrenParamValue(IParameter parameter, string paramValue)
        {
            int paramValueNumber = 0;
            // When parsing fails, paramValueNumber stays 0.
            int.TryParse(paramValue, out paramValueNumber);
            // Each tilt mode matches one sensor reading. A value that doesn't parse counts as 0
            // and matches only TiltSensorNeutral.
            if ((parameter.Mode == "TiltSensorNeutral") && (paramValueNumber == 0) 
                || ( parameter.Mode == "TiltSensorLeft") && (paramValueNumber == 7)
                || ( parameter.Mode == "TiltSensorRight") && (paramValueNumber == 5) 
                || ( parameter.Mode == "TiltSensorBackward") && (paramValueNumber == 3) 
                || ( parameter.Mode == "TiltSensorForward") &&(paramValueNumber == 9) )
            {
                return true;
            }

            // Any mode not listed, including TiltSensorChange, never matches.
            return false;

        }

        //interprets instruction blocks
        public Action<string> InterpretInstruction(IInstruction instruction, Execution execution, Action completionAction)
        {
            // Only logged. The returned actions still call completionAction and throw if it is
            // null.
            if (completionAction == null)
            {
                Debug.LogWarning("DispatchInstruction called without completionBlock");
            }

            // Each case builds a closure that captures instruction, execution and
            // completionAction. Nothing runs until the caller invokes it with the resolved
            // parameter string.
            switch (instruction.InstructionTypeDefinition.InstructionType)
            {
                case InstructionType.Display:
                    return ((string param) =>
                    {
                        // The label is replaced with the parameter text as it is, without parsing.
                        DisplayPaneModel.Instance.SetLabel(param);
                        completionAction();
                    });

                case InstructionType.DisplayBackground:
                    return ((string param) =>
                    {
                        // The background is chosen by the parameter string, such as a random index
                        // like "12".
                        DisplayPaneModel.Instance.SetBackground(param);
                        completionAction();
                    });

                case InstructionType.DisplayAdd:
                    return ((string param) =>
                    {
                        // One action serves the four arithmetic modes, chosen by instruction.Mode
                        // at invocation time.
                        DisplayPaneModel displayPaneModel = DisplayPaneModel.Instance;

                        // Without a parameter or a mode the label isn't changed. The whole-number
                        // tidy below still runs.
                        if (instruction.Parameter != null && instruction.Mode != null)
                        {
                            if (instruction.Mode == "DisplayAdd")
                            {
                                float displayLabelValue;
                                float paramValue;
                                // For example, label "2" and param "3" give "5.00", which the tidy
                                // step then turns into "5".
                                if (displayPaneModel.IsNumeric(displayPaneModel.Label, out displayLabelValue)
                                    && displayPaneModel.IsNumeric(param, out paramValue))
                                {
                                    // A result is shown with two decimals. Whole numbers are cut
                                    // to "0" format below, so 2 + 3 shows "5" and 1 / 4 shows
                                    // "0.25".
                                    displayPaneModel.SetLabel((displayLabelValue + paramValue).ToString("0.00"));
                                }
                                else if (displayPaneModel.IsNumeric (param, out paramValue))
                                {
                                    // A non-numeric label counts as 0 for add and subtract.
                                    displayPaneModel.SetLabel((0 + paramValue).ToString("0.00"));
                                }
                            }
                            else if (instruction.Mode == "DisplaySubtract")
                            {
                                float displayLabelValue;
                                float paramValue;
                                if (displayPaneModel.IsNumeric(displayPaneModel.Label, out displayLabelValue)
                                    && displayPaneModel.IsNumeric(param, out paramValue))
                                {
                                    // For example, label "10" and param "2.5" give "7.50", which
                                    // stays because it isn't whole.
                                    displayPaneModel.SetLabel((displayLabelValue - paramValue).ToString("0.00"));
                                }
                                else if (displayPaneModel.IsNumeric(param, out paramValue))
                                {
                                    // With a non-numeric label the result is the negated
                                    // parameter, so "4" becomes "-4.00" and then "-4".
                                    displayPaneModel.SetLabel((0 - paramValue).ToString("0.00"));
                                }
                            }
                            else if (instruction.Mode == "DisplayMultiplication")
                            {
                                float displayLabelValue;
                                float paramValue;
                                if (displayPaneModel.IsNumeric(displayPaneModel.Label, out displayLabelValue)
                                    && displayPaneModel.IsNumeric(param, out paramValue))
                                {
                                    // For example, label "1.5" and param "4" give "6.00", which is
                                    // shown as "6".
                                    displayPaneModel.SetLabel((displayLabelValue * paramValue).ToString("0.00"));
                                }
                                else if (displayPaneModel.IsNumeric (param, out paramValue))
                                {
                                    // A non-numeric label counts as 1 for multiply.
                                    displayPaneModel.SetLabel((1 * paramValue).ToString("0.00"));
                                }
                            }
                            else if (instruction.Mode == "DisplayDivide")
                            {
                                float displayLabelValue;
                                float paramValue;
                                if (displayPaneModel.IsNumeric(displayPaneModel.Label, out displayLabelValue)
                                    && displayPaneModel.IsNumeric(param, out paramValue))
                                {
                                    // For example, label "1" and param "4" give "0.25". If the
                                    // parameter isn't numeric, no branch runs and the label is
                                    // left as it was.
                                    displayPaneModel.SetLabel((displayLabelValue / paramValue).ToString("0.00"));
                                }
                                else if (displayPaneModel.IsNumeric(param, out paramValue))
                                {
                                    // A non-numeric label also shows the parameter itself for
                                    // divide.
                                    displayPaneModel.SetLabel((1 * paramValue).ToString("0.00"));
                                }
                            }
                        }

                        // This runs for every mode, so a numeric label that no branch changed,
                        // such as "5.00", is still shortened to "5".
                        float resultingNumber;
                        if (displayPaneModel.IsNumeric(displayPaneModel.Label, out resultingNumber))
                        {
                            // Strips ".00" from whole results, for example 6.00 becomes "6".
                            if(Math.Abs(resultingNumber % 1) < Mathf.Epsilon)
                            {
                                // The remainder test has already shown the value is whole, so the
                                // "0" format only drops the decimals.
                                displayPaneModel.SetLabel(resultingNumber.ToString("0"));
                            }
                        }

                        // Completes whether or not the label changed.
                        completionAction();
                    });

                case InstructionType.DisplayResize:
                    return ((string param) =>
                    {
                        // A null mode leaves the display size as it was.
                        if (instruction.Mode != null)
                        {
                            DisplayPaneModel.Instance.SetMode(instruction.Mode);
                        }
                        completionAction();
                    });

                case InstructionType.MotorOnFor:
                    return ((string param) =>
                    {
                        // The duration comes from the parameter, for example "2.5".
                        float time = 0f;

                        if (float.TryParse(param, out time))
                        {
                            // Only Port and Time are set. Other options keep whatever MotorOptions
                            // starts with.
                            MotorOptions options = new MotorOptions();
                            options.Port = instruction.Port;
                            options.Time = time;
                            // Time makes the motor stop and complete after the wait. A non-numeric
                            // time completes at once without touching the motor.
                            MotorController.Instance.RunMotorWithOptions(options, instruction, completionAction: completionAction);
                        }
                        else
                        {
                            completionAction();
                        }
                    });

                case InstructionType.MotorPower:
                    return ((string param) =>
                    {
                        // The speed must parse as an int, so a value like "50.5" fails and the
                        // block completes with no change to the motor.
                        int speed = 0;

                        if (int.TryParse(param, out speed))
                        {
                            MotorOptions options = new MotorOptions();
                            options.Port = instruction.Port;
                            options.Speed = speed;
                            // The whole strip is searched, not only the blocks that come before
                            // this one.
                            List<IInstruction> stripInstructions = instruction.GetAllInstructionsInStrip();

                            // Direction comes from the first direction block found in the strip,
                            // not the nearest one. With none, the port's stored direction is kept.
                            if (stripInstructions != null && stripInstructions.Count > 0)
                            {
                                IInstruction directionInstruction = stripInstructions.FirstOrDefault(x => x.InstructionTypeDefinition.InstructionType == Model.InstructionType.MotorThatWay 
                                                                                                          || x.InstructionTypeDefinition.InstructionType == Model.InstructionType.MotorThisWay);
                                
                                if (directionInstruction != null)
                                {
                                    // Uses the same mapping as the direction blocks:
                                    // MotorCounterClockwise means Left and any other mode means
                                    // Right.
                                    options.Direction = directionInstruction.Mode.Equals("MotorCounterClockwise") ? MotorOptions.MotorOptionsDirection.MotorOptionsDirectionLeft : MotorOptions.MotorOptionsDirection.MotorOptionsDirectionRight;
                                }
                            }
                            // completionAction goes to the controller, and this action doesn't
                            // call it itself.
                            MotorController.Instance.RunMotorWithOptions(options, instruction, completionAction: completionAction);
                        }
                        else
                        {
                            completionAction();
                        }
                    });

                case InstructionType.MotorThisWay:
                case InstructionType.MotorThatWay:
                    return ((string param) =>
                    {
                        // Only Port and Direction are set, so the controller decides what happens
                        // to the speed.
                        MotorOptions options = new MotorOptions();
                        options.Port = instruction.Port;
                        
                        // Any mode other than MotorCounterClockwise means Right. Speed stays
                        // whatever the port last had.
                        if(instruction.Mode.Equals("MotorCounterClockwise"))
                        {
                            options.Direction = MotorOptions.MotorOptionsDirection.MotorOptionsDirectionLeft;
                        }
                        else
                        {
                            options.Direction = MotorOptions.MotorOptionsDirection.MotorOptionsDirectionRight;
                        }
                        // Completion is left to the motor controller, as with the other motor
                        // blocks.
                        MotorController.Instance.RunMotorWithOptions(options, instruction, completionAction: completionAction);
                    });

                case InstructionType.MotorOff:
                    return ((string param) =>
                    {
                        // A null port stops all motors.
                        MotorController.Instance.StopMotorOnPort(instruction.Port);
                        // Completes right after the stop request, without waiting.
                        completionAction();
                    });

                case InstructionType.Light:
                    return ((string param) =>
                    {
                        int colorNumber;
                        // A value that isn't an integer leaves the light unchanged, but the block
                        // still completes.
                        if (int.TryParse(param, out colorNumber))
                        {
                            RGBLightController.Instance.SetColorNumber(colorNumber, instruction.Port);
                        }
                        completionAction();
                    });

                case InstructionType.SendMessage:
                    return ((string param) =>
                    {
                        // Empty messages aren't broadcast, but the block still completes.
                        if(!string.IsNullOrEmpty(param))
                        {
                            // The parameter text is broadcast as it is through the LAN controller.
                            LANController.Instance.SendBroadcastMessage(param);
                        }
                        completionAction();
                    });

                case InstructionType.StartOnKeyPress:
                    return ((string param) =>
                    {
                        // Needs no work at run time. Completing at once lets the program go on to
                        // the next block.
                        completionAction();
                    });

                case InstructionType.PlaySound:
                    return ((string param) =>
                    {
                        //play sound and wait
                        if (!string.IsNullOrEmpty(param))
                        {
                            // The sound is chosen by the parameter string, for example a random
                            // index from InterpretParameter.
                            AppManager.Instance.AudioManager.PlaySound(param);
                            // Waits on the parameter value already passed in.
                            WaitForController.Instance.InitWithInstruction(instruction, param, completionAction);
                        }
                        else
                        {
                            completionAction();
                        }
                    });

                case InstructionType.WaitFor:
                    return ((string param) =>
                    {
                        // The incoming param is ignored. The block's own parameter is resolved
                        // again at invocation time and handed to the wait controller with
                        // completionAction.
                        WaitForController.Instance.InitWithInstruction(instruction, this.InterpretParameter(instruction.Parameter), completionAction);
                    });
                case InstructionType.Repeat:
                    // The cast happens once, when the action is built, and the closure captures
                    // the result for every pass.
                    LoopInstruction loopInstruction = instruction as LoopInstruction;
                    return ((string param) =>
                    {
                        // The loop re-runs itself on each pass. Dropping the executor here keeps
                        // each pass from adding it again.
                        loopInstruction.RemoveExecutor(execution);
                        // With no parameter the loop repeats forever until stopped. An empty body
                        // completes at once rather than spinning.
                        if (loopInstruction.Parameter == null)
                        {
                            if (!loopInstruction.IsEmpty())
                            {
                                // The body starts from its leftmost block. completionAction isn't
                                // called here, so this loop has no end inside this action.
                                AppManager.Instance.ExecutionEngine.ExecInstruction(loopInstruction.LeftMostInstructionInsideLoop, execution);
                            }
                            else
                            {
                                completionAction();
                            }
                        }
                        else
                        {
                            // Counted before the test, so a count of 3 finishes when Iterations
                            // reaches 4, after three passes.
                            execution.Iterations = execution.Iterations + 1;
                            bool executionFinished = false;

                            // The parameter type chooses the end condition. param holds this
                            // pass's resolved reading or count.
                            if (instruction.Parameter.Type == ParameterType.SoundSensorInput)
                            {
                                int level = 0;
                                int.TryParse(param, out level);
                                // A sound level of 8 or more ends the loop.
                                executionFinished = level >= UI.Consts.VolumeTriggerThreshold;
                            }
                            else if (instruction.Parameter.Type == ParameterType.TiltSensorNeutral)
                            {
                                if (instruction.Parameter.Mode == "TiltSensorChange")
                                {
                                    int tiltValue = 0;
                                    int.TryParse(param, out tiltValue);
                                    // A change ends the loop only after an entry value has been
                                    // stored, so the first pass never ends it.
                                    executionFinished = !float.IsNaN(execution.SensorValueOnInstructionEntry) && ((int)execution.SensorValueOnInstructionEntry != tiltValue);
                                }
                                else
                                {
                                    // For example, mode TiltSensorRight with a reading of "5" ends
                                    // the loop on that pass.
                                    executionFinished = this.CurrentModeOfTiltParameterMatchesCurrenParamValue(instruction.Parameter, param);
                                }
                                // The entry reading is stored once, on the first pass, and every
                                // later pass compares against it.
                                if (float.IsNaN(execution.SensorValueOnInstructionEntry))
                                {
                                    float paramResult = 0;
                                    float.TryParse(param, out paramResult);
                                    // NaN marks "not yet stored". Once a number is stored, later
                                    // passes skip this step.
                                    execution.SensorValueOnInstructionEntry = paramResult;
                                }
                            }
                            else if (instruction.Parameter.Type == ParameterType.MotionSensor && instruction.Parameter.Mode != "DistanceSensorDefault")
                            {
                                // The first pass only records the entry distance. Later passes
                                // compare against it by mode.
                                if (!float.IsNaN(execution.SensorValueOnInstructionEntry))
                                {
                                    int entrySensorValue = (int)execution.SensorValueOnInstructionEntry;
                                    int val = 0;
                                    int.TryParse(param, out val);

                                    // The mode decides how the current distance val is compared
                                    // with the stored entry distance.
                                    executionFinished = WaitForController.ValidateDistanceSensorMode(instruction.Parameter.Mode, val, entrySensorValue);
                                }
                                else
                                {
                                    float paramResult = 0;
                                    float.TryParse(param, out paramResult);
                                    // On this first pass executionFinished stays false, so the
                                    // body runs unless it is empty.
                                    execution.SensorValueOnInstructionEntry = paramResult;
                                }
                            }
                            else
                            {
                                int paramResult = 0;
                                // A count that doesn't parse ends the loop rather than looping
                                // without end.
                                if (int.TryParse(param, out paramResult))
                                {
                                    // A count of 0 ends on the first pass, because Iterations 1 is
                                    // already greater than 0, so the body never runs.
                                    executionFinished = execution.Iterations > paramResult;
                                }
                                else
                                {
                                    executionFinished = true;
                                    Debug.LogError("Loop Parameter Interpretation Critical Error : Cannot be parsed as Int");
                                }
                                
                            }

                            // An empty body completes even when the end condition isn't met, which
                            // avoids re-entering a loop with nothing to run.
                            if (executionFinished || loopInstruction.IsEmpty())
                            {
                                completionAction();
                            }
                            else
                            {
                                // Every pass re-enters the engine with the same execution, so
                                // Iterations and the entry reading carry over from one pass to the
                                // next.
                                AppManager.Instance.ExecutionEngine.ExecInstruction(loopInstruction.LeftMostInstructionInsideLoop, execution);
                            }
                        }

                    });

                default:
                    // Start blocks rightly have no action. Any other unknown type is logged but
                    // still lets the program continue.
                    if (!(instruction.InstructionTypeDefinition.InstructionType == InstructionType.Start || instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage))
                    {
                        Debug.LogWarning(string.Format("...did not find any interpretation for instruction with name: {0} Continuing anyway", instruction.InstructionTypeDefinition.InstructionType.ToString()));
                    }

                    // A fallback action that ignores its argument and only completes.
                    return delegate(string test)
                    {
                        completionAction();
                    };
            }
        }
    }
}
