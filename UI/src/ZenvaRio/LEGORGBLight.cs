using System.Collections.Generic;
using UnityEngine;

namespace ZenvaRio
{
    /// <summary>
    /// The hub's built-in light. Colours travel as R, G, B and A from 0 to 1, as the host writes
    /// them.
    /// </summary>
    public class LEGORGBLight : LEGOService
    {
        private static void LEGOService_setRGBLightMode(string legoDeviceID, string connectID, string rgbLightMode)
        {
            LEGOPlatformUtils.Windows.SDK.ServiceWrapper.SetRGBLightMode(legoDeviceID, connectID, rgbLightMode);
        }

        private static void LEGOService_changeColorIndex(string legoDeviceID, string connectID, string colorIndex)
        {
            LEGOPlatformUtils.Windows.SDK.ServiceWrapper.ChangeColorIndex(legoDeviceID, connectID, colorIndex);
        }

        private static void LEGOService_changeColorToDefault(string legoDeviceID, string connectID)
        {
            LEGOPlatformUtils.Windows.SDK.ServiceWrapper.ChangeColorToDefault(legoDeviceID, connectID);
        }

        LERGBLightMode _rgbMode;
        int _colorIndex;

        public LEGORGBLight(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
        }

        /// <summary>
        /// The host reports no mode changes, so the mode set here is kept as the current one.
        /// </summary>
        public LERGBLightMode RGBMode
        {
            get { return _rgbMode; }
            set
            {
                _rgbMode = value;
                LEGOService_setRGBLightMode(Device.DeviceID, ConnectInfo.ConnectID, ((int)value).ToString());
            }
        }

        public Color Color { get; private set; }

        /// <summary>
        /// Setting sends the index to the hub; the value read back changes when the host reports
        /// it through DidUpdateColorIndex.
        /// </summary>
        public int ColorIndex
        {
            get { return _colorIndex; }
            set { LEGOService_changeColorIndex(Device.DeviceID, ConnectInfo.ConnectID, value.ToString()); }
        }

        public void ChangeToDefaultColor()
        {
            LEGOService_changeColorToDefault(Device.DeviceID, ConnectInfo.ConnectID);
        }

        public override void UpdateServiceData(JSONNode jsonData)
        {
            base.UpdateServiceData(jsonData);

            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();
            if (jsonDictionary.ContainsKey("ServiceData"))
            {
                Dictionary<string, JSONNode> serviceData = jsonDictionary["ServiceData"].GetDictionary();
                _rgbMode = (LERGBLightMode)JSONNodeUtil.GetNode("RGBLightMode", serviceData).GetInt();
                Color = ColorFromJSON(JSONNodeUtil.GetNode("Color", serviceData));
                _colorIndex = JSONNodeUtil.GetNode("ColorIndex", serviceData).GetInt();
            }
        }

        internal void DidUpdateColor(JSONNode jsonData)
        {
            Color newColor = ColorFromJSON(JSONNodeUtil.GetNode("NewColor", jsonData.GetDictionary()));
            Color oldColor = Color;
            Color = newColor;

            _delegates.OfType<ILEGORGBLightDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateColor(this, oldColor, newColor);
            });
        }

        internal void DidUpdateColorIndex(JSONNode jsonData)
        {
            int newColorIndex = JSONNodeUtil.GetNode("NewColorIndex", jsonData.GetDictionary()).GetInt();
            int oldColorIndex = _colorIndex;
            _colorIndex = newColorIndex;

            _delegates.OfType<ILEGORGBLightDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateColorIndex(this, oldColorIndex, newColorIndex);
            });
        }

        static Color ColorFromJSON(JSONNode jsonColor)
        {
            Dictionary<string, JSONNode> channels = jsonColor.GetDictionary();
            return new Color(
                JSONNodeUtil.GetNode("R", channels).GetFloat(),
                JSONNodeUtil.GetNode("G", channels).GetFloat(),
                JSONNodeUtil.GetNode("B", channels).GetFloat(),
                JSONNodeUtil.GetNode("A", channels).GetFloat());
        }

        /// <summary>
        /// In the order of the SDK's RgbLightMode, sent to the host as its number: Discrete picks
        /// colours by index, Absolute by RGB value.
        /// </summary>
        public enum LERGBLightMode
        {
            LERGBLightModeDiscrete = 0,
            LERGBLightModeAbsolute = 1
        }
    }
}
