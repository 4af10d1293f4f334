/*
 * Loads an image stored as a Resources TextAsset into this object's SpriteRenderer or UI Image,
 * and shares each decoded texture among all loaders through a static, reference-counted list keyed
 * by path. Every successful GetTextureFromCache call adds one reference to that list. OnDestroy
 * gives back one reference through RemoveTexture, and a texture is destroyed when its count
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MyImageLoader : MonoBehaviour
{
	public LoaderType m_Type;
	public string m_Path;
	public bool m_NativeSize;

	/// <summary>
	/// Shared by every instance, so loaders of the same path get the same texture.
	/// </summary>
	private static List<ExternalTexture> m_TextureList = new List<ExternalTexture>();

	bool m_Loaded = false;
	// The path whose cached texture this loader holds, which m_Path may no longer name.
	string m_LoadedPath;

	void Awake()
    {

    }

	void Start()
	{
		if(m_Loaded)
		{
            OnDestroy();
		}

		LoadTextureFromBytesFile(m_Path);
	}

	public void Refresh()
	{
		// Releasing the old reference first keeps a reload of the same path at an unchanged count.
		if (m_Loaded)
		{
			OnDestroy();
		}

		LoadTextureFromBytesFile(m_Path);
	}

	public Texture2D GetTextureFromCache(string path)
	{
		for (int i=0; i<m_TextureList.Count; ++i)
		{
			if (m_TextureList[i].path.Equals(path))
			{
				m_TextureList[i].refCount++;
				return m_TextureList[i].texture;
			}
		}

		// For example, path "ui/icon" reads "Textures/ui/icon"; a missing asset returns null and
		// caches nothing.
		TextAsset ta = Resources.Load<TextAsset>("Textures/" + path);

		if (ta != null)
		{
			Texture2D temp = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			temp.wrapMode = TextureWrapMode.Clamp;
			temp.LoadImage(ta.bytes);

			if (path.Contains("/"))
			{
				string[] pathParts = path.Split('/');
				// The name is the last path segment, so "ui/icon" gives "icon".
				temp.name = pathParts[pathParts.Length - 1];
			}
			else
			{
				temp.name = path;
			}

			Texture2D sticher = new Texture2D(temp.width, temp.height, TextureFormat.ARGB32, false);
			sticher.wrapMode = TextureWrapMode.Clamp;
			sticher.SetPixels(temp.GetPixels());
			// Passing true as the second argument drops the CPU-side pixel copy after upload.
			sticher.Apply(false, true);

			if (path.Contains("/"))
			{
				string[] pathParts = path.Split('/');
				sticher.name = pathParts[pathParts.Length - 1];
			}
			else
			{
				sticher.name = path;
			}
			GameObject.DestroyImmediate(temp);
			ExternalTexture et = new ExternalTexture();
			et.texture = sticher;
			et.path = path;
			et.refCount = 1;

			m_TextureList.Add(et);

			return sticher;
		}
		else
		{
			return null;
		}
	}

	public void RemoveTexture(string path)
	{
		for (int i=0; i<m_TextureList.Count; ++i)
		{
			if (m_TextureList[i].path.Equals(path))
			{
				m_TextureList[i].refCount--;
				// The entry is removed only once no holder remains.
				if (m_TextureList[i].refCount <= 0)
				{
					GameObject.Destroy(m_TextureList[i].texture);
					m_TextureList.RemoveAt(i);
				}

				break;
			}
		}
	}

	public void LoadTextureFromBytesFile(string path)
	{
		Texture2D texture = GetTextureFromCache(path);

		if (texture != null)
		{
			if(m_Type == LoaderType.SPRITE)
			{
				Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				GetComponent<SpriteRenderer >().sprite = sprite;
			} 
			else
			if (m_Type == LoaderType.IMAGE)
			{
				Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				GetComponent<Image>().sprite = sprite;

				if (m_NativeSize)
				{
					GetComponent<Image>().SetNativeSize();
				}
			}

			// This is set only when a texture was found, so a failed load leaves OnDestroy with
			// nothing to release.
			m_Loaded = true;
			m_LoadedPath = path;
		}
	}

	public void Clear()
	{
		if (m_Type == LoaderType.SPRITE)
		{
			GetComponent<SpriteRenderer>().sprite = null;
		} 
		else
		if (m_Type == LoaderType.IMAGE)
		{
			GetComponent<Image>().sprite = null;
		}
	}

    public void OnDestroy()
    {
        // Releases only the texture this loader holds, once, so other holders keep theirs.
        if (m_Loaded)
        {
            RemoveTexture(m_LoadedPath);
            m_Loaded = false;
        }
    }
}
