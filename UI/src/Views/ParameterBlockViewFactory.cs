/*
 * Builds parameter block views from the Parameter's type. CreateParameterBlockWithParameter picks
 * a per-type builder. Each builder instantiates and initializes the prefab through CreateView,
 * then sets one of three background sprite sets and an icon. PostFactoryInitialize runs last, once
 * the view is fully decorated.
 */
using Model;
using UnityEngine;

namespace Views
{
	public class ParameterBlockViewFactory : Managers.Manager
	{
		public GameObject ParameterBlockViewPrefab;

		public override void Initialize()
		{
		}

		public ParameterBlockView CreateParameterBlockView(Parameter parameter)
		{
			return CreateParameterBlockWithParameter(parameter);
		}

		public ParameterBlockView CreateParameterBlockWithParameter(Parameter parameter)
		{
			ParameterBlockView parameterBlockView = null;
			// Each known type has a builder; an unknown type is logged and returns null without
			// PostFactoryInitialize.
			switch (parameter.ParameterTypeDefinition.ParameterType)
			{
				case ParameterType.TiltSensorNeutral:
				parameterBlockView = CreateTiltSensorBlock(parameter);
				break;

				case ParameterType.MotionSensor:
				parameterBlockView = CreateMotionSensorBlock(parameter);
				break;

				case ParameterType.NumberInput:
				parameterBlockView = CreateNumberInputBlock(parameter);
				break;

				case ParameterType.TextInput:
				parameterBlockView = CreateTextInputBlock(parameter);
				break;

				case ParameterType.RandomInput:
				parameterBlockView = CreateRandomInputBlock(parameter);
				break;

				case ParameterType.DisplayInput:
				parameterBlockView = CreateDisplayInputBlock(parameter);
				break;

				case ParameterType.SoundSensorInput:
				parameterBlockView = CreateSoundSensorBlock(parameter);
				break;
	
				default:
				Debug.LogError("Unknown Type");
				break;
			}

			// Post-initialization runs only after the background and icon are set.
			if (parameterBlockView != null)
			{
				parameterBlockView.PostFactoryInitialize();
			}

			return parameterBlockView;
		}

		ParameterBlockView CreateSoundSensorBlock(Parameter parameter)
		{
			var parameterBlock = CreateView(parameter);
			DecorateParameterSmartDeviceInputBlock(parameterBlock);
			DecorateBlockIcon(parameterBlock, "SoundSensor");

			return parameterBlock;
		}

		ParameterBlockView CreateDisplayInputBlock(Parameter parameter)
		{
			var parameterBlock = CreateView(parameter);
			DecorateParameterSmartDeviceInputBlock(parameterBlock);
			DecorateBlockIcon(parameterBlock, "DisplayInput");
			return parameterBlock;
		}

		ParameterBlockView CreateMotionSensorBlock(Parameter parameter)
		{
			var parameterBlock = CreateView(parameter);
			DecorateParameterHardwareInputBlock(parameterBlock);
            // Motion and tilt sensors take their icon from the type's default mode, and
            // DidChangeMode later swaps it per mode.
            DecorateBlockIcon(parameterBlock, parameter.ParameterTypeDefinition.DefaultParameterMode);
			return parameterBlock;
		}

		ParameterBlockView CreateTiltSensorBlock(Parameter parameter)
		{
			var parameterBlock = CreateView(parameter);
            DecorateParameterHardwareInputBlock(parameterBlock);
            DecorateBlockIcon(parameterBlock, parameter.ParameterTypeDefinition.DefaultParameterMode);
			return parameterBlock;
		}

		ParameterBlockView CreateRandomInputBlock(Parameter parameter)
		{
			var parameterBlock = CreateView(parameter);
			DecorateParameterSmartDeviceInputBlock(parameterBlock);
			DecorateBlockIcon(parameterBlock, "Dice");
			return parameterBlock;
		}

		ParameterBlockView CreateNumberInputBlock(Parameter parameter)
		{
			var parameterBlock = CreateView(parameter);
			DecorateParameterUserInputBlock(parameterBlock);
            // Text and number inputs show no icon, only the value text.
            DecorateBlockIcon(parameterBlock, null);
			return parameterBlock;
		}

		ParameterBlockView CreateTextInputBlock(Parameter parameter)
		{
			var parameterBlock = CreateView(parameter);
			DecorateParameterUserInputBlock(parameterBlock);
            DecorateBlockIcon(parameterBlock, null);
			return parameterBlock;
		}

        /// <summary>
        /// A null name hides the icon image. Otherwise the sprite is loaded and the icon rect is
        /// stretched to fill its parent with zero margins.
        /// </summary>
        public void DecorateBlockIcon(BlockView block, string iconName)
        {
            if (iconName != null)
            {
                block.IconImage.sprite = ApplicationSpriteManager.Instance.Load(iconName);

                var rect = block.IconImage.GetComponent<RectTransform>();
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
            else
            {
                block.IconImage.enabled = false;
            }
        }

		void DecorateParameterSmartDeviceInputBlock(BlockView block)
		{
			DecorateParameterBlock(block, "ParameterBlue");
		}

		void DecorateParameterUserInputBlock(BlockView block)
		{
			DecorateParameterBlock(block, "ParameterBlueWhite");
		}

		void DecorateParameterHardwareInputBlock(BlockView block)
		{
			DecorateParameterBlock(block, "ParameterOrange");	
		}

		/// <summary>
		/// Loads the base, highlight and lift-up sprites from one prefix and starts on the base
		/// one. The ghost sprite is the same for every parameter block. The size is set only after
		/// the sprites are assigned.
		/// </summary>
		void DecorateParameterBlock(BlockView block, string withNamePrefix)
		{
			block.BackgroundImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix);
			block.BackgroundHighlightImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + "HighLight");
			block.BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + "Liftup");			
			block.CurrentBackgroundSprite = block.BackgroundImageSprite;
			block.GhostSprite = ApplicationSpriteManager.Instance.Load("ParameterGhost");

			block.SetBackgroundSize();
		}

		public ParameterBlockView CreateView(Parameter parameter)
		{
			// The object is named after the parameter type, for example "TextInput PBV".
			var parameterBlockViewGO = Instantiate(ParameterBlockViewPrefab);
			parameterBlockViewGO.name = parameter.ParameterTypeDefinition.ParameterType + " PBV";

			var parameterBlockView = parameterBlockViewGO.GetComponent<ParameterBlockView>();

            // Setup input blocks depending on type
    
			if(parameter.ParameterTypeDefinition.ParameterType != ParameterType.NumberInput &&
               parameter.ParameterTypeDefinition.ParameterType != ParameterType.TextInput)
            {

                // Text from InputText should be disabled

                DestroyImmediate(parameterBlockView.Text.gameObject);

            }		

			// The parameter is linked to the view before Initialize, which notifies and wires the
			// listener.
			parameter.View = parameterBlockView;
			parameterBlockView.Initialize(parameter);

			// One sprite per mode name is loaded for DidChangeMode; parameters without modes keep
			// an empty map.
			if(parameterBlockView.Parameter.Modes != null)
			{
				foreach (string mode in parameterBlockView.Parameter.Modes)
				{
					parameterBlockView.ModeImages.Add(mode, ApplicationSpriteManager.Instance.Load(mode));					
				}
			}

			return parameterBlockView;
		}
	}
}
