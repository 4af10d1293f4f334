/*
 * Caches Texture2D objects decoded from image files in a static dictionary keyed by path, so each
 * path is read and decoded once and later calls share that texture.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AvatarTextureManager
{
    private static Dictionary<string, Texture2D> m_AvatarDict = new Dictionary<string, Texture2D>();

    public static Texture2D LoadTexture(string path)
    {
        if (m_AvatarDict.ContainsKey(path))
        {
            return m_AvatarDict[path];
        }

        byte[] bytes = File.ReadAllBytes(path);
        Texture2D myTexture = new Texture2D(0,0);
        myTexture.LoadImage(bytes);
        m_AvatarDict[path] = myTexture;

        return myTexture;
    }
}
