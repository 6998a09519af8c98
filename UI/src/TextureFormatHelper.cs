using UnityEngine;

/// <summary>
/// The pixel format of the textures the app creates at run time.
/// </summary>
public static class TextureFormatHelper
{
    public static TextureFormat GetTextureFormat()
    {
        return TextureFormat.RGBA32;
    }
}
