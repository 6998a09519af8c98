/*
 * Builds instruction blocks for an InstructionType. The model instruction comes from
 * InstructionFactory, then the loop prefab or the ordinary prefab is instantiated. View,
 * InstructionView and model are wired to each other, and the block is initialized. Background,
 * ghost and icon sprites are loaded by name, the background is sized, and the block is parented
 * under its InstructionView. PostFactoryInitialize runs last. Sprite names are assembled from the
 * category prefix, a WithPar/WithoutPar suffix, and a state suffix.
 */
using Managers;
using Model;
using UnityEngine;

namespace Views
{
    public class InstructionBlockViewFactory : Manager
    {
        public GameObject InstructionBlockViewPrefab;
        public GameObject LoopInstructionBlockViewPrefab;

        public override void Initialize()
        {
            // Do nothing
        }

        /// <summary>
        /// The order matters: initialization and decoration happen inside
        /// CreateInstructionBlockWithInstruction, then parenting keeps the world position.
        /// PostFactoryInitialize runs last because it reads the block's initial size and world
        /// corners after sizing and parenting.
        /// </summary>
        public InstructionBlockView CreateInstructionBlockView(InstructionView instructionView, InstructionType instructionType, bool attachDefaultParameter = true)
        {
            Instruction instruction = InstructionFactory.Instance.CreateInstruction(instructionType, attachDefaultParameter);
            InstructionBlockView instructionBlockView = CreateInstructionBlockWithInstruction(instructionView, instruction);
            instructionBlockView.transform.SetParent(instructionView.transform, true);
            instructionBlockView.PostFactoryInitialize();
            return instructionBlockView;
        }

        /// <summary>
        /// The parameter view is placed on the canvas content with worldPositionStays false,
        /// keeping its local layout. The instruction then switches to the Parameter held by that
        /// view.
        /// </summary>
        public void AttachDefaultParameterView(Instruction instruction, Parameter parameter)
        {
            ParameterBlockView newParameterView = AppManager.Instance.ParameterBlockViewFactory.CreateParameterBlockView(parameter);
            newParameterView.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
            instruction.ChangeParameter(newParameterView.Parameter);
        }

        private InstructionBlockView CreateInstructionBlockWithInstruction(InstructionView view, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = null;
            // Every InstructionType that can reach this switch needs a case. Otherwise
            // instructionBlockView stays null and SetBackgroundSize below throws a
            // NullReferenceException.
            switch (instruction.InstructionTypeDefinition.InstructionType)
            {
                case InstructionType.Start:
                    instructionBlockView = CreateRunBlock(view, instruction);
                    break;
                case InstructionType.MotorPower:
                    instructionBlockView = CreateMotorPowerBlock(view, instruction);
                    break;
                case InstructionType.MotorOnFor:
                    instructionBlockView = CreateMotorOnForBlock(view, instruction);
                    break;
                case InstructionType.MotorOff:
                    instructionBlockView = CreateMotorStopBlock(view, instruction);
                    break;
                // Both direction types share one builder; their icon follows the instruction's
                // current mode.
                case InstructionType.MotorThisWay:
                    instructionBlockView = CreateMotorDirectionBlock(view, instruction);
                    break;
                case InstructionType.MotorThatWay:
                    instructionBlockView = CreateMotorDirectionBlock(view, instruction);
                    break;
                case InstructionType.Light:
                    instructionBlockView = CreateRGBBlock(view, instruction);
                    break;
                case InstructionType.PlaySound:
                    instructionBlockView = CreatePlaySoundBlock(view, instruction);
                    break;
                case InstructionType.Display:
                    instructionBlockView = CreateDisplayBlock(view, instruction);
                    break;
                case InstructionType.WaitFor:
                    instructionBlockView = CreateWaitForBlock(view, instruction);
                    break;
                case InstructionType.SendMessage:
                    instructionBlockView = CreateSendMessageBlock(view, instruction);
                    break;
                case InstructionType.StartOnMessage:
                    instructionBlockView = CreateStartOnMessageBlock(view, instruction);
                    break;
                case InstructionType.StartOnKeyPress:
                    // StartOnKeyPress blocks are built by CreateStartAsGroupMessageBlock, which
                    // adds the keyboard icon and its highlight variant.
                    instructionBlockView = CreateStartAsGroupMessageBlock(view, instruction);
                    break;
                case InstructionType.DisplayBackground:
                    instructionBlockView = CreateDisplayBackground(view, instruction);
                    break;
                case InstructionType.DisplayAdd:
                    instructionBlockView = CreateDisplayAdd(view, instruction);
                    break;
                case InstructionType.DisplayResize:
                    instructionBlockView = CreateDisplayResize(view, instruction);
                    break;
                case InstructionType.Repeat:
                    instructionBlockView = CreateLoopBlock(view, instruction);
                    break;
            }
            instructionBlockView.SetBackgroundSize();
            return instructionBlockView;
        }

        /// <summary>
        /// Each builder below instantiates and initializes the block, then calls DecorateBlock with
        /// the category background and two flags: whether the block takes a parameter and whether
        /// its left side is rounded. It finishes with an icon.
        /// </summary>
        private InstructionBlockView CreateDisplayAdd(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            // Mode-driven blocks start with the icon named after their current mode;
            // UpdateIconImageFromMode later swaps it from ModeImages.
            DecorateBlockIcon(instructionBlockView, instruction.Mode);
            return instructionBlockView;
        }

        private InstructionBlockView CreateDisplayResize(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            // Unlike DisplayAdd, DisplayResize uses the background without a parameter slot.
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, false);
            DecorateBlockIcon(instructionBlockView, instruction.Mode);
            return instructionBlockView;
        }

        private InstructionBlockView CreateDisplayBackground(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "DisplayBackground");
            return instructionBlockView;
        }

        private InstructionBlockView CreateRunBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            // Start is rounded on the left and takes no parameter, so its sprites are
            // "StartWithoutPar", "StartWithoutParHighLight" and "StartWithoutParLiftup". Its ghost
            // is "StartWithoutParGhost".
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, true);
            DecorateBlockIcon(instructionBlockView, "Play");
            return instructionBlockView;
        }

        private InstructionBlockView CreateMotorPowerBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "MotorSpeed");
            return instructionBlockView;
        }

        private InstructionBlockView CreateMotorOnForBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "MotorTime");
            return instructionBlockView;
        }

        private InstructionBlockView CreateMotorStopBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            // Motor-off uses the background without a parameter slot, while motor power and timed
            // motor blocks use the one with a slot.
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, false);
            DecorateBlockIcon(instructionBlockView, "MotorStop");
            return instructionBlockView;
        }

        private InstructionBlockView CreateMotorDirectionBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, false);
            DecorateBlockIcon(instructionBlockView, instruction.Mode);
            return instructionBlockView;
        }

        private InstructionBlockView CreateRGBBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "RGBLight");
            return instructionBlockView;
        }

        private InstructionBlockView CreateSendMessageBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "Envelope");
            return instructionBlockView;
        }

        private InstructionBlockView CreateStartOnMessageBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            // StartOnMessage is the only start block here built with a parameter slot, so its
            // ghost becomes "StartWithParGhost".
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, true);
            DecorateBlockIcon(instructionBlockView, "Mailbox");
            return instructionBlockView;
        }

        private InstructionBlockView CreateStartAsGroupMessageBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            // The key-press block is rounded and takes no parameter. Its key character lives in
            // the input field rather than a parameter block.
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, true);
            DecorateBlockIcon(instructionBlockView, "KeyboardKey");
            // Only the key-press block gets a separate highlight icon.
            DecorateBlockIconHighlight(instructionBlockView, "KeyboardKeyPressed");
            return instructionBlockView;
        }

        private InstructionBlockView CreatePlaySoundBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "Node");
            return instructionBlockView;
        }

        private InstructionBlockView CreateWaitForBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "Hourglass");
            return instructionBlockView;
        }

        private InstructionBlockView CreateDisplayBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(instructionBlockView, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(instructionBlockView, "Display");
            return instructionBlockView;
        }

        private InstructionBlockView CreateLoopBlock(InstructionView instructionView, Instruction instruction)
        {
            // The cast relies on LoopInstructionBlockViewPrefab carrying a LoopBlockView. Loop
            // blocks skip DecorateBlock, add their icon themselves and refuse snapping on their
            // right side.
            LoopBlockView instructionBlockView = CreateInstructionBlockView(instructionView, instruction) as LoopBlockView;
            instructionBlockView.AddIcon();
            instructionBlockView.SetAllowRightSideSnap(false);
            return instructionBlockView;
        }

        private void DecorateBlockIcon(BlockView block, string iconName)
        {
            // CurrentIconImageSprite is set as well, so the block shows its default icon right
            // away.
            block.IconImageSprite = ApplicationSpriteManager.Instance.Load(iconName);
            block.CurrentIconImageSprite = block.IconImageSprite;
        }

        private void DecorateBlockIconHighlight(BlockView block, string iconName)
        {
            block.HighlightIconImageSprite = ApplicationSpriteManager.Instance.Load(iconName);
        }

        /// <summary>
        /// The prefix is the start of every background sprite name. A FlowControl block with a
        /// parameter loads "BlockYellowWithPar", "BlockYellowWithParHighLight" and
        /// "BlockYellowWithParLiftup".
        /// </summary>
        private string GetBackgroundNameBasedOnType(InstructionTypeDefinition instructionTypeDefinition)
        {
            switch (instructionTypeDefinition.InstructionCategory)
            {
                case InstructionCategory.Start:
                    return "Start";
                case InstructionCategory.HardwareOutput:
                    return "BlockGreen";
                case InstructionCategory.SmartDeviceOutput:
                    return "BlockRed";
                case InstructionCategory.FlowControl:
                    return "BlockYellow";
            }
            // Any other category yields an empty prefix, so the names reduce to the suffixes
            // alone, such as "WithPar".
            return "";
        }

        private InstructionBlockView CreateInstructionBlockView(InstructionView instructionView, Instruction instruction)
        {
            GameObject instructionBlockPrefab;
            if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Repeat)
            {
                // Only Repeat instructions use the loop prefab; every other type shares the
                // ordinary block prefab.
                instructionBlockPrefab = Object.Instantiate(this.LoopInstructionBlockViewPrefab);
            }
            else
            {
                instructionBlockPrefab = Object.Instantiate(this.InstructionBlockViewPrefab);
            }
            // Objects are named after their type, e.g. "WaitFor IBV".
            instructionBlockPrefab.name = instruction.InstructionTypeDefinition.InstructionType + " IBV";
            InstructionBlockView instructionBlockView = instructionBlockPrefab.GetComponent<InstructionBlockView>();
            // instruction.View is set before Initialize and InstructionView.InstructionBlockView
            // after it. That way the InstructionView's setter registers its listener on an
            // Instruction the block already holds.
            instruction.View = instructionBlockView;
            instructionBlockView.Initialize(instructionView, instruction);
            instructionView.InstructionBlockView = instructionBlockView;

            // If the instruction block has mode images, load them
            if (instructionBlockView.Instruction.Modes != null)
            {
                foreach (var mode in instructionBlockView.Instruction.Modes)
                {
                    // Each mode name is used both as the dictionary key and as the sprite name, so
                    // every mode needs a matching sprite.
                    instructionBlockView.ModeImages.Add(mode, ApplicationSpriteManager.Instance.Load(mode));
                }
            }

            return instructionBlockView;
        }

        private void DecorateBlock(BlockView block, string withNamePrefix, bool takesParameter, bool isRoundedAtLeftSide)
        {
            // takesParameter only picks the suffix; "BlockGreen" with true becomes
            // "BlockGreenWithPar".
            string parameterSuffix = (takesParameter) ? "WithPar" : "WithoutPar";
            block.BackgroundImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + parameterSuffix);
            block.BackgroundHighlightImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + parameterSuffix + "HighLight");
            block.BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + parameterSuffix + "Liftup");
            block.CurrentBackgroundSprite = block.BackgroundImageSprite;

            // The ghost ignores the category colour. Rounded blocks take the "Start..." ghost and
            // the rest take the "Block..." ghost, e.g. "BlockWithoutParGhost".
            if (isRoundedAtLeftSide)
            {
                block.GhostSprite = ApplicationSpriteManager.Instance.Load("Start" + parameterSuffix + "Ghost");
            }
            else
            {
                block.GhostSprite = ApplicationSpriteManager.Instance.Load("Block" + parameterSuffix + "Ghost");
            }
        }
    }
}
