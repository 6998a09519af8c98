/*
 * Drives motors attached to hardware ports and keeps the settings for each port. A lazily created
 * MotorController singleton seeds every port with a copy of the default options. Each run or speed
 * request then merges its given fields over that port's stored options and stores the result, so
 * unspecified fields fall back to the last values used. A request without a port fans out to every
 * port, and only the first port receives the completion action. Stop notifications brake every
 * attached motor, and MotorOptions marks unset fields with sentinel values that the merge
 * recognises.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Hardware.Motors {

    public class MotorController
    {
        /// <summary>
        /// Filled in the constructor with one entry for each ByPort port. SetOptions stores Time as
        /// not specified, so the stored options carry no duration.
        /// </summary>
        private Dictionary<HardwarePort, MotorOptions> sharedMotorOptionsDictionary;

        private static MotorController instance;

        public static MotorController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MotorController();
                }
                return instance;
            }
        }

        private MotorController()
        {
            sharedMotorOptionsDictionary = new Dictionary<HardwarePort, MotorOptions>();

            MotorOptions options = MotorOptions.DefaultOptions();
            foreach (HardwarePort port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
            {
                SetOptions(MotorOptions.OptionsFromOptions(options), port);
            }

            // Subscribed once by the singleton, so every execution stop brakes all motors.
            Messaging.NotificationCenter.Instance.ExecutionWasStopped += StopAllMotors;
        }

        public void RunMotorWithOptions(MotorOptions options, Model.IInstruction instruction, Action completionAction)
        {
            if (options.Port == null)
            {
                bool firstMotor = true;
                foreach (HardwarePort port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
                {
                    MotorOptions newOptions = MotorOptions.OptionsFromOptions(options);
                    newOptions.Port = port;

                    // Only the first port gets completionAction, so it is called at most once for
                    // the whole fan-out rather than once per port; with no ports it is never
                    // called.
                    if (firstMotor)
                    {
                        RunMotorWithOptions(newOptions, instruction, completionAction);
                        firstMotor = false;
                    }
                    else
                    {
                        RunMotorWithOptions(newOptions, instruction,  null);
                    }
                }
            }
            else
            {
                HardwarePort port = options.Port;
                ZenvaRio.LEGOMotor attachedMotor = port.AttachedMotor();
                MotorOptions motorOptions = OptionsFromPort(port);
                MotorOptions mergedOptions = MotorOptions.OptionsFromMerging(options, motorOptions);
                // Stored before the motor runs, so later requests on this port inherit this
                // direction and speed.
                SetOptions(mergedOptions, port);

                if (attachedMotor != null)
                {
                    // Any direction other than Left maps to Right, including not specified.
                    ZenvaRio.LEGOMotor.MotorDirection direction = mergedOptions.Direction == MotorOptions.MotorOptionsDirection.MotorOptionsDirectionLeft ? ZenvaRio.LEGOMotor.MotorDirection.LEMotorDirectionLeft : ZenvaRio.LEGOMotor.MotorDirection.LEMotorDirectionRight;
                    // RawSpeed is Speed times ten, so the default speed 8 runs at 80, and a
                    // negative speed runs at 0.
                    attachedMotor.Run(direction, mergedOptions.RawSpeed);
                }

                // Time comes only from the request, because stored options hold no duration.
                // Example: with Time 2, WaitForController receives "2", and when the wait ends it
                // brakes this port and completes. Without a Time the motor keeps running and
                // completion is immediate.
                if (mergedOptions.Time != MotorOptions.MotorTimeNotSpecified)
                {
                    Model.WaitForController.Instance.InitWithInstruction(instruction, mergedOptions.Time.ToString(), () =>
                    {
                        StopMotorOnPort(port);
                        if (completionAction != null)
                        {
                            completionAction();
                        }
                    });
                }
                else if (completionAction != null)
                {
                    completionAction();
                }
            }
        }

        /// <summary>
        /// A null port brakes every port; a port with no attached motor is skipped.
        /// </summary>
        public void StopMotorOnPort(HardwarePort port)
        {
            if (port == null)
            {
                StopAllMotors(this, EventArgs.Empty);
            }
            else
            {
                ZenvaRio.LEGOMotor attachedMotor = port.AttachedMotor();
                if (attachedMotor != null)
                {
                    attachedMotor.Brake();
                }
            }
        }

        private void StopAllMotors(object sender, EventArgs e)
        {
            foreach(HardwarePort port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
            {
                StopMotorOnPort(port);
            }
        }

        private void MotorTimeOut(HardwarePort port, Action completionAction)
        {
            StopMotorOnPort(port);

            if (completionAction != null)
            {
                completionAction();
            }
        }

        public MotorOptions OptionsFromPort(HardwarePort port)
        {
            // The indexer throws KeyNotFoundException for a port that was never stored, while a
            // stored null is only logged and returned.
            MotorOptions options = sharedMotorOptionsDictionary [port];

            if (options == null)
            {
                Debug.LogError($"MotorOptions for port {port} equals null!");
            }

            return options;
        }

        /// <summary>
        /// Merges and stores options the same way as RunMotorWithOptions but never drives a motor,
        /// so the new speed or direction applies from the next run on that port.
        /// </summary>
        public void SetSpeed(MotorOptions options, Action completionAction)
        {
            if (options.Port == null)
            {
                bool firstMotor = true;
                foreach (HardwarePort port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
                {
                    MotorOptions newOptions = MotorOptions.OptionsFromOptions(options);
                    newOptions.Port = port;

                    if (firstMotor)
                    {
                        SetSpeed(newOptions, completionAction);
                        firstMotor = false;
                    }
                    else
                    {
                        SetSpeed(newOptions, null); 
                    }
                }
            }
            else
            {
                HardwarePort port = options.Port;
                ZenvaRio.LEGOMotor attachedMotor = port.AttachedMotor();
                MotorOptions motorOptions = OptionsFromPort(port);
                MotorOptions mergedOptions = MotorOptions.OptionsFromMerging(options, motorOptions);
                SetOptions(mergedOptions, port);

                if (completionAction != null)
                {
                    completionAction();
                }
            }
        }

        private void SetOptions(MotorOptions options, HardwarePort hardwarePort)
        {
            // Stores a copy with the port forced to the key and Time cleared, so later changes to
            // the caller's object don't affect the stored options.
            MotorOptions mergedOptions = MotorOptions.OptionsFromOptions(options);
            mergedOptions.Port = hardwarePort;
            mergedOptions.Time = MotorOptions.MotorTimeNotSpecified;

            sharedMotorOptionsDictionary [hardwarePort] = mergedOptions;
        }
    }

    public class MotorOptions
    {
        /// <summary>
        /// Sentinel values that OptionsFromMerging treats as unset.
        /// </summary>
        public const int MotorSpeedNotSpecified = -1;
        public const int MotorTimeNotSpecified = -1;

        const MotorOptionsDirection DefaultMotorDirection = MotorOptionsDirection.MotorOptionsDirectionLeft;
        const int DefaultMotorSpeed = 8;

        public MotorOptionsDirection Direction { get; set;}

        public HardwarePort Port { get; set;}

        public int Speed { get; set;}

        public int RawSpeed
        {
            get
            {
                // Negative speeds, including the unset sentinel, give a raw speed of 0.
                if (Speed < 0)
                {
                    return 0;
                }
                else
                {
                    return Speed * 10;
                }
            }
            set
            {
                // Integer division truncates: raw 85 sets Speed 8, which reads back as raw 80.
                this.Speed = SpeedFromRawSpeed(value);
            }
        }

        public float Time { get; set;}

        public MotorOptions()
        {
            this.Direction = MotorOptionsDirection.MotorOptionsDirectionNotSpecified;
            this.Port = null;
            this.Speed = MotorSpeedNotSpecified;
            this.Time = MotorTimeNotSpecified;
        }

        public static MotorOptions DefaultOptions()
        {
            return new MotorOptions { Direction = DefaultMotorDirection, Speed = DefaultMotorSpeed };
        }

        public static MotorOptions OptionsFromOptions(MotorOptions options)
        {
            return new MotorOptions
            {
                Direction = options.Direction,
                Port = options.Port,
                Speed = options.Speed,
                Time = options.Time
            };
        }

        /// <summary>
        /// Each field comes from newOptions unless it holds its unset value, in which case it comes
        /// from originOptions. Example: new {Speed 5, everything else unset} merged over stored
        /// {Left, port A, Speed 8} gives {Left, port A, Speed 5}.
        /// </summary>
        public static MotorOptions OptionsFromMerging(MotorOptions newOptions, MotorOptions originOptions)
        {
            return new MotorOptions
            {
                Direction = newOptions.Direction == MotorOptionsDirection.MotorOptionsDirectionNotSpecified ? originOptions.Direction : newOptions.Direction,
                Port = newOptions.Port == null ? originOptions.Port : newOptions.Port,
                Speed = newOptions.Speed == MotorSpeedNotSpecified ? originOptions.Speed : newOptions.Speed,
                Time = newOptions.Time == MotorTimeNotSpecified ? originOptions.Time : newOptions.Time
            };
        }

        public static int SpeedFromRawSpeed(int rawSpeed)
        {
            return rawSpeed / 10;
        }
        public enum MotorOptionsDirection
        {
            /// <summary>
            /// NotSpecified is the first member, so it is also the enum's default value.
            /// </summary>
            MotorOptionsDirectionNotSpecified,
            MotorOptionsDirectionLeft,
            MotorOptionsDirectionRight
        }
    }
}
