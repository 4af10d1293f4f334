/*
 * Pairs a Texture2D with its path string and an integer count.
 */
using UnityEngine;

public class ExternalTexture
{
    public Texture2D texture;
    public string path;
    public int refCount;
}
