/*
 * Reads a file URL, such as a jar: path inside an Android package, through Unity's WWW loader,
 * blocking until the request finishes.
 */
using UnityEngine;

namespace Utils
{
    public static class AndroidAssetHelper
    {
        static public string ReadFile(string file)
        {
            Debug.Log("AndroidAssetHelper.ReadFile(" + file + ")");
            WWW reader = new WWW(file);
            while (!reader.isDone){ }
            return reader.text;
        }

        static public byte[] ReadFileBytes(string file)
        {
            Debug.Log("AndroidAssetHelper.ReadFileBytes(" + file + ")");
            WWW reader = new WWW(file);
            while (!reader.isDone){ }

            if (!string.IsNullOrEmpty(reader.error))
            {
                Debug.LogError("Failed reading " + file + " - error: " + reader.error);
                // On a load error this returns an empty array instead of null, so
                // IOFileWrapper.ReadAllText sees zero bytes and falls back to System.IO.
                return new byte[0];
            }

            return reader.bytes;
        }
    }
}
