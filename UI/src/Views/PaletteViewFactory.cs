/*
 * Builds the editor's palette by cloning one prefab per instruction type and parameter type, plus
 * one comment-block entry, and dressing each clone with sprites loaded by name from
 * ApplicationSpriteManager. CreateViews is the entry point. Each CreateView overload instantiates
 * the prefab and names the GameObject after the enum value. It then fetches the PaletteView
 * component and initializes it with a type definition from InstructionFactory or ParameterFactory.
 * ConfigureIcons then picks a background from the definition's category and an icon from its type.
 * The factory keeps no state beyond the prefab reference, so every call builds brand-new
 * GameObjects.
 */
using Managers;
using Model;
using System.Collections.Generic;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// Builds the palette entries; the list order is the order they appear in the palette.
    /// </summary>
    public class PaletteViewFactory : Manager
    {
        /// <summary>
        /// Template cloned for every entry. It must carry a PaletteView component, because each
        /// CreateView calls methods on the result of GetComponent straight away.
        /// </summary>
        public GameObject PaletteViewPrefab;

        /// <summary>
        /// Nothing to prepare; all work happens when CreateViews is called.
        /// </summary>
        public override void Initialize()
        {
        }

        /// <summary>
        /// The comment block has no type definition and is built last via its own path.
        /// </summary>
        public List<PaletteView> CreateViews()
        {
            // Entries are built and fully configured while the list initializer runs, giving 25
            // entries: 17 instructions, 7 parameters and the comment block. Each CreateView call
            // instantiates a new GameObject, so calling CreateViews twice yields two independent
            // sets.
            var result = new List<PaletteView>
            {
                CreateView(InstructionType.MotorPower),
                CreateView(InstructionType.MotorOnFor),
                CreateView(InstructionType.MotorOff),
                CreateView(InstructionType.MotorThisWay),
                CreateView(InstructionType.MotorThatWay),
                CreateView(InstructionType.Light),
                CreateView(InstructionType.PlaySound),
                CreateView(InstructionType.DisplayBackground),
                CreateView(InstructionType.Display),
                CreateView(InstructionType.DisplayAdd),
                CreateView(InstructionType.DisplayResize),
                CreateView(InstructionType.Start),
                CreateView(InstructionType.StartOnKeyPress),
                CreateView(InstructionType.StartOnMessage),
                CreateView(InstructionType.SendMessage),
                CreateView(InstructionType.WaitFor),
                CreateView(InstructionType.Repeat),
                CreateView(ParameterType.TiltSensorNeutral),
                CreateView(ParameterType.MotionSensor),
                CreateView(ParameterType.SoundSensorInput),
                CreateView(ParameterType.NumberInput),
                CreateView(ParameterType.TextInput),
                CreateView(ParameterType.DisplayInput),
                CreateView(ParameterType.RandomInput),
                CreateCommentBlockView()
            };

            // The list is new on every call and is not cached here, so the caller owns the
            // returned views.
            return result;
        }

        /// <summary>
        /// Builds one instruction entry. The GameObject is named after the enum value, for example
        /// "MotorOff". The definition is passed both to the view and to ConfigureIcons, so the view
        /// and its sprites come from the same data.
        /// </summary>
        private PaletteView CreateView(InstructionType instructionType)
        {
            var prefab = Instantiate(PaletteViewPrefab);
            prefab.name = instructionType.ToString();
            var view = prefab.GetComponent<PaletteView>();
            // A fresh definition is requested per entry. Its InstructionCategory, MayHaveParameter
            // result and DefaultInstructionMode drive the sprite names chosen below.
            var instructionTypeDefinition = InstructionFactory.Instance.CreateInstructionTypeDefinition(instructionType);
            view.Initialize(instructionTypeDefinition);
            ConfigureIcons(view, instructionTypeDefinition);
            return view;
        }

        /// <summary>
        /// Builds one parameter entry with the same steps as the instruction overload, plus a
        /// SetSizes call once the sprites are set.
        /// </summary>
        private PaletteView CreateView(ParameterType parameterType)
        {
            var prefab = Instantiate(PaletteViewPrefab);
            prefab.name = parameterType.ToString();
            var view = prefab.GetComponent<PaletteView>();
            // The definition's ParameterCategory picks the background, and its ParameterType and
            // DefaultParameterMode pick the icon.
            var parameterTypeDefinition = ParameterFactory.Instance.CreateParameterTypeDefinition(parameterType);
            view.Initialize(parameterTypeDefinition);
            ConfigureIcons(view, parameterTypeDefinition);
            // Only parameter entries size the icon to the whole entry.
            view.SetSizes();

            return view;
        }

        /// <summary>
        /// Builds the comment entry through the parameterless Initialize because it has no type
        /// definition. The GameObject name is the fixed string "CommentBlock".
        /// </summary>
        private PaletteView CreateCommentBlockView()
        {
            var prefab = Instantiate(PaletteViewPrefab);
            prefab.name = "CommentBlock";
            var view = prefab.GetComponent<PaletteView>();
            view.Initialize();
            // The speech-bubble background alone identifies this entry.
            view.SetBackgroundSprite(ApplicationSpriteManager.Instance.Load("BubbleCommentPalette"));
            // Passing null leaves no icon, so only the background shows.
            view.SetIconSprite(null);
            return view;
        }

        /// <summary>
        /// Sets the background first, then the icon. The Text component is removed for every
        /// instruction type, including unknown ones, because it is destroyed before the switch.
        /// </summary>
        private void ConfigureIcons(PaletteView view, InstructionTypeDefinition instructionTypeDefinition)
        {
            view.SetBackgroundSprite(DetermineInstructionBackgroundSprite(instructionTypeDefinition));
            // Destroy takes effect at frame end, so view.Text is still non-null right after this
            // call.
            Destroy(view.Text); // no text used for instruction at the moment

            // Start, MotorPower, MotorOnFor and Repeat go through SetIconSprite. The remaining
            // known types assign IconImage.sprite directly.
            switch (instructionTypeDefinition.InstructionType)
            {
                case InstructionType.Start:
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load("PlayPalette"));
                    break;
                case InstructionType.MotorPower:
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load("MotorSpeedPalette"));
                    break;
                case InstructionType.MotorOnFor:
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load("MotorTimePalette"));
                    break;
                case InstructionType.MotorOff:
                    // These types set the sprite directly and leave the icon enabled as the prefab
                    // has it, unlike SetIconSprite which enables it only for a non-null sprite.
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("MotorStopPalette");
                    break;
                case InstructionType.MotorThisWay:
                    // Icon name comes from the definition's default mode, so each mode needs a
                    // matching "<mode>Palette" sprite.
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
                    break;
                case InstructionType.MotorThatWay:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
                    break;
                case InstructionType.Light:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("RGBLightPalette");
                    break;
                case InstructionType.PlaySound:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("NodePalette");
                    break;
                case InstructionType.DisplayBackground:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("DisplayBackgroundPalette");
                    break;
                case InstructionType.Display:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("DisplayPalette");
                    break;
                case InstructionType.DisplayAdd:
                    // DisplayAdd and DisplayResize, like the two motor-direction types, derive the
                    // icon name from the default mode plus "Palette".
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
                    break;
                case InstructionType.DisplayResize:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load(instructionTypeDefinition.DefaultInstructionMode + "Palette");
                    break;
                case InstructionType.StartOnMessage:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("MailboxPalette");
                    break;
                case InstructionType.StartOnKeyPress:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("KeyboardKeyPalette");
                    break;
                case InstructionType.SendMessage:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("EnvelopePalette");
                    break;
                case InstructionType.WaitFor:
                    view.IconImage.sprite = ApplicationSpriteManager.Instance.Load("HourglassPalette");
                    break;
                case InstructionType.Repeat:
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load("LoopWithoutParameterPalette"));
                    break;
                default:
                    // For an unknown type only a warning is logged. The entry keeps its
                    // background, loses its Text, and shows whatever icon the prefab had.
                    Debug.LogWarning("Cannot cofigure palette block for unknown type: " + instructionTypeDefinition.InstructionType);
                    break;
            }
        }

        /// <summary>
        /// Unlike the instruction overload, the Text component is not destroyed up front. Each case
        /// decides whether to keep it, because text inputs reuse it as a placeholder.
        /// </summary>
        private void ConfigureIcons(PaletteView view, ParameterTypeDefinition parameterTypeDefinition)
        {
            view.SetBackgroundSprite(DetermineParameterBackgroundSprite(parameterTypeDefinition));

            switch (parameterTypeDefinition.ParameterType)
            {
                case ParameterType.TiltSensorNeutral:
                    // Only text-based inputs keep the Text component; every other parameter entry,
                    // including unknown types, removes it.
                    Destroy(view.Text);
                    // For example, a tilt-sensor definition whose default mode is M loads the
                    // sprite "MPalette". A missing sprite of that name therefore shows up as an
                    // empty icon only for this type.
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load(parameterTypeDefinition.DefaultParameterMode + "Palette"));
                    break;
                case ParameterType.MotionSensor:
                    Destroy(view.Text);
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load(parameterTypeDefinition.DefaultParameterMode + "Palette"));
                    break;
                case ParameterType.SoundSensorInput:
                    Destroy(view.Text);
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load("SoundSensorPalette"));
                    break;
                case ParameterType.TextInput:
                    // Number and text inputs show placeholder text instead of an icon.
                    view.Text.text = "abc";
                    view.SetIconSprite(null);
                    break;
                case ParameterType.NumberInput:
                    // Number input keeps the Text and shows "123". Its background is the
                    // blue-white variant chosen in DetermineParameterBackgroundSprite.
                    view.Text.text = "123";
                    view.SetIconSprite(null);
                    break;
                case ParameterType.DisplayInput:
                    Destroy(view.Text);
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load("DisplayInputPalette"));
                    break;
                case ParameterType.RandomInput:
                    Destroy(view.Text);
                    view.SetIconSprite(ApplicationSpriteManager.Instance.Load("DicePalette"));
                    break;
                default:
                    // Unknown parameter types still lose their Text, matching the sensor cases,
                    // and keep the prefab's icon.
                    Destroy(view.Text);
                    Debug.LogWarning("Cannot configure palette block for unknown type: " + parameterTypeDefinition.ParameterType);
                    break;
            }
        }

        /// <summary>
        /// Picks the instruction background by testing category checks in sequence, so the first
        /// match wins.
        /// </summary>
        private Sprite DetermineInstructionBackgroundSprite(InstructionTypeDefinition instructionTypeDefinition)
        {
            Sprite backgroundSprite = null;
            // Background names are built as colour/kind + "WithPar" or "WithoutPar" + "Palette",
            // based on whether the instruction may take a parameter.
            var hasParameter = instructionTypeDefinition.MayHaveParameter() ? "WithPar" : "WithoutPar";

            // Example: a HardwareOutput instruction whose definition may take a parameter loads
            // "BlockGreenWithParPalette"; one that cannot loads "BlockGreenWithoutParPalette".
            if (instructionTypeDefinition.InstructionCategory == InstructionCategory.HardwareOutput)
            {
                backgroundSprite = ApplicationSpriteManager.Instance.Load("BlockGreen" + hasParameter + "Palette");
            }
            else if (instructionTypeDefinition.InstructionCategory == InstructionCategory.SmartDeviceOutput)
            {
                backgroundSprite = ApplicationSpriteManager.Instance.Load("BlockRed" + hasParameter + "Palette");
            }
            else if (instructionTypeDefinition.InstructionType == InstructionType.Repeat)
            {
                // Repeat is tested by type before the FlowControl category check. Whatever
                // category Repeat has outside HardwareOutput and SmartDeviceOutput, it gets the
                // loop background rather than "BlockYellow...Palette". Moving this branch below
                // FlowControl would change its look if Repeat is flow control.
                backgroundSprite = ApplicationSpriteManager.Instance.Load("LoopPalette");
            }
            else if (instructionTypeDefinition.InstructionCategory == InstructionCategory.FlowControl)
            {
                backgroundSprite = ApplicationSpriteManager.Instance.Load("BlockYellow" + hasParameter + "Palette");
            }
            else if (instructionTypeDefinition.InstructionCategory == InstructionCategory.Start)
            {
                // Start-category instructions use a name without a colour prefix, for example
                // "StartWithoutParPalette".
                backgroundSprite = ApplicationSpriteManager.Instance.Load("Start" + hasParameter + "Palette");
            }

            // Null for any unmatched category; SetBackgroundSprite then leaves the layout sizes
            // untouched.
            return backgroundSprite;
        }

        /// <summary>
        /// Chooses the parameter background from the category alone, except inside
        /// SmartDeviceInput, where two specific types get a variant.
        /// </summary>
        private Sprite DetermineParameterBackgroundSprite(ParameterTypeDefinition parameterTypeDefinition)
        {
            Sprite backgroundSprite = null;

            // Example: a SmartDeviceInput type other than NumberInput or SoundSensorInput falls
            // into the else branch and gets "ParameterBluePalette".
            switch (parameterTypeDefinition.ParameterCategory)
            {
                case ParameterCategory.HardwareInput:
                    backgroundSprite = ApplicationSpriteManager.Instance.Load("ParameterOrangePalette");
                    break;
                case ParameterCategory.SmartDeviceInput:
                    // Number and sound inputs use the blue-white background within the
                    // smart-device category.
                    if (parameterTypeDefinition.ParameterType == ParameterType.NumberInput 
                        || parameterTypeDefinition.ParameterType == ParameterType.SoundSensorInput)
                    {
                        backgroundSprite = ApplicationSpriteManager.Instance.Load("ParameterBlueWhitePalette");
                    }
                    else
                    {
                        backgroundSprite = ApplicationSpriteManager.Instance.Load("ParameterBluePalette");
                    }
                    break;
            }
            // Categories other than HardwareInput and SmartDeviceInput have no case, so the result
            // stays null and the entry is left without a loaded background.
            return backgroundSprite;
        }
    }
}
