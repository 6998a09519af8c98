/*
 * Sets the color of RGB lights on connected devices that have finished interrogation, through a
 * lazily created singleton. Creating it puts those lights into discrete mode and subscribes to the
 * program-stopped notification, which resets every light to its default color. SetColorNumber sets
 * the color index on all lights, or on the light of the hub attached to the given port.
 */
using Managers;
using Messaging;
using Hardware;
using ZenvaRio;
using System;
using System.Collections.Generic;

/// <summary>
/// Controller for managing RGB lights connected to LEGO devices.
/// Changes RGB light colors based on the programming context using the singleton pattern
/// </summary>
public class RGBLightController
{
    private static RGBLightController instance;
    // Returns singleton instance if it exists otherwise creates it
    public static RGBLightController Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first access. The constructor runs then, so lights are switched to
                // discrete mode only for devices already interrogated at that moment.
                instance = new RGBLightController();
            }
            return instance;
        }
    }

    // Set to Discrete to make sure we don't have oscillation
    private RGBLightController()
    {
        NotificationCenter.Instance.ProgramDidStopRunning += ProgramDidStopRunning;
        List<ILEGODevice> devices = AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished);
        foreach (LEGODevice device in devices)
        {
            LEGORGBLight light = RGBLightForDevice(device);
            if (light != null)
            {
                light.RGBMode = LEGORGBLight.LERGBLightMode.LERGBLightModeDiscrete;
            }
        }
    }

    private void ProgramDidStopRunning(object sender, EventArgs e)
    {
        // Each interrogated device that has an RGB light goes back to its default color when a
        // program stops.
        List<ILEGODevice> devices = AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished);
        foreach (LEGODevice device in devices)
        {
            LEGORGBLight light = RGBLightForDevice(device);
            if (light != null)
            {
                light.ChangeToDefaultColor();
            }
        }
    }

    public void SetColorNumber(int colorNumber, HardwarePort port)
    {
        // Values above 10 are capped at 10. Smaller values, including negatives, pass through
        // unchanged.
        if (colorNumber > 10)
        {
            colorNumber = 10;
        }
        List<ILEGODevice> devices = AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished);
        foreach (LEGODevice device in devices)
        {
            LEGORGBLight light = RGBLightForDevice(device);
            if (light != null)
            {
                // A null port sets every light. Otherwise only the device whose ID matches the
                // port's attached hub is changed.
                if (port == null)
                {
                    light.ColorIndex = colorNumber;
                }
                else if (port.AttachedHub() != null && port.AttachedHub().DeviceID == device.DeviceID)
                {
                    light.ColorIndex = colorNumber;
                }
            }
        }
    }

    private LEGORGBLight RGBLightForDevice(ILEGODevice device)
    {
        // The first service whose type is RGB light decides the result. The `as` cast gives null
        // if that service is not a LEGORGBLight.
        foreach (LEGOService service in device.Services)
        {
            if (service.ConnectInfo.Type == IOType.LEIOTypeRGBLight)
            {
                return service as LEGORGBLight;
            }
        }
        return null;
    }
}
