/*
 * Defines the serializable description of one level: grid size, per-cell type lists, a win target,
 * and lists of placed board objects by column and row. Save and Load both go through LitJson's
 * JsonMapper on the public fields, despite the XmlRoot attributes. GetLevelInfo reads a numbered
 * level from Resources, and UIEditor edits the target in memory and writes it back with Save.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using LitJson;

[XmlRoot("LevelTarget")]
public class LevelTarget
{
    // Target
    public LevelTargetType m_TargetType;
    /// <summary>
    /// Paired by position with m_Quantity: entry i of this list is the item type and m_Quantity[i]
    /// is how many are needed. UIEditor always adds to both lists together.
    /// </summary>
    public List<int> m_TypeNeed = new List<int>();
    public List<int> m_Quantity = new List<int>();
    public int m_Fairies;
    public int m_IceCream;
    public int m_Cookie;
    public int m_Moves;
    /// <summary>
    /// m_Star1 to m_Star3 are score thresholds; UIEditor.FixScore fills them as 1x, 2x and 5x a
    /// computed base score.
    /// </summary>
    public int m_Star1;
    public int m_Star2;
    public int m_Star3;
}

[XmlRoot("FishInfo")]
public class FishInfo
{
    public int col;
    public int row;
    public int width;
    public int height;
}

[XmlRoot("WayInfo")]
public class WayInfo
{
    public int col;
    public int row;
    public int id;
    public bool isout;
    public bool visible;
}

[XmlRoot("SpawnerInfo")]
public class SpawnerInfo
{
    public int col;
    public int row;
    public int id;
}

public class SaveZoneInfo
{
    public int col;
    public int row;
    public int id;
}

public class ConvayorInfo
{
    public int col;
    public int row;
    public int prev;
    public int next;
}

public class StartBoostInfo
{
    public int col;
    public int row;
    public int type;
    public int direction;
}

[XmlRoot("LevelInfo")]
public class LevelInfo
{
    // Id
    public int m_ID = 1;

    // row, col
    public int m_Width = 9;
    public int m_Height = 9;

    public List<CellType> m_CellType = new List<CellType>();
    public List<TileType> m_TileType = new List<TileType>();
    public List<UpperTileType> m_UpperTileType = new List<UpperTileType>();
    public List<int> m_TileColor = new List<int>();

    public LevelTarget m_LevelTarget = new LevelTarget();
    

    /// <summary>
    /// Each entry gives a rectangle on the grid by its top-left column and row plus a width and
    /// height.
    /// </summary>
    public List<FishInfo> m_FishLish = new List<FishInfo>();
    public List<WayInfo> m_WayList = new List<WayInfo>();
    public List<SpawnerInfo> m_SpawnerList = new List<SpawnerInfo>();
    public List<ConvayorInfo> m_ConvayorLIst = new List<ConvayorInfo>();
    public List<SaveZoneInfo> m_SaveZoneList = new List<SaveZoneInfo>();
    public List<StartBoostInfo> m_StartBoostList = new List<StartBoostInfo>();

    /// <summary>
    /// Saving always writes JSON; there is no other format in this class.
    /// </summary>
    public void Save(string path)
    {
        SaveToJson(path);
    }

    public void SaveToJson(string path)
    {
        // Overwrites any existing file at path with the JSON text of every public field, including
        // the nested target and lists.
        File.WriteAllText(path, JsonMapper.ToJson(this));
    }

    static public LevelInfo LoadFromJson(string text)
    {
        // JsonMapper fills public fields whose names match the JSON keys; fields missing from the
        // text keep their initializer values, such as the 9 by 9 size.
        return JsonMapper.ToObject<LevelInfo>(text);
    }

    static public LevelInfo Load(string path)
    {
        // path is a file system path, read whole before parsing.
        string text = File.ReadAllText(path);
        return LoadFromJson(text);
    }

    static public LevelInfo GetLevelInfo(int level)
    {
        // Resources paths have no extension, so level 3 loads the text asset "level/3", which a
        // file "Assets/Resources/level/3.json" provides.
        TextAsset asset = Resources.Load("level/" + level, typeof(TextAsset)) as TextAsset;
        if (asset != null)
        {
            return LevelInfo.LoadFromJson(asset.text);
        }
        // A missing asset gives null rather than an exception, so callers must check the result.
        return null;
    }
}
