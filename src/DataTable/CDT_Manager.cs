using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

/// <summary>
/// The rows of one data table, in file order, read from Resources/xmlData/DT_&lt;Name&gt;.xml.
/// </summary>
public class CDT_Manager<TInfo> where TInfo : class, new()
{
    string tableName;
    List<TInfo> listInfo = new List<TInfo>();
    Dictionary<string, TInfo> dicInfo = new Dictionary<string, TInfo>();

    public CDT_Manager(string _tableName)
    {
        tableName = _tableName;
    }

    /// <summary>
    /// The file holds a root Data element with one element per row. Each attribute fills the row
    /// field named m_ plus the attribute name, compared without case ("maxfuel" fills m_MaxFuel,
    /// "name_eng" fills m_Name_ENG), parsed in the invariant culture; an attribute with no such
    /// field is skipped. The id attribute is the key GetInfo looks up. Loading again replaces the
    /// rows; a missing file leaves the table empty.
    /// </summary>
    public void Load()
    {
        listInfo.Clear();
        dicInfo.Clear();

        string filePath = "xmlData/" + tableName;
        TextAsset xmlAsset = Resources.Load(filePath, typeof(TextAsset)) as TextAsset;
        if (xmlAsset == null || string.IsNullOrEmpty(xmlAsset.text))
        {
            Debug.LogError("Failed to load data table xml file: " + filePath);
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlAsset.text);

        Dictionary<string, FieldInfo> dicField = new Dictionary<string, FieldInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (FieldInfo field in typeof(TInfo).GetFields())
        {
            if (field.Name.StartsWith("m_"))
            {
                dicField.Add(field.Name.Substring(2), field);
            }
        }

        foreach (XmlNode rowNode in xmlDoc.DocumentElement.ChildNodes)
        {
            if (rowNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            TInfo info = new TInfo();
            foreach (XmlAttribute attr in rowNode.Attributes)
            {
                FieldInfo field;
                if (dicField.TryGetValue(attr.Name, out field))
                {
                    field.SetValue(info, Convert.ChangeType(attr.Value, field.FieldType, CultureInfo.InvariantCulture));
                }
            }
            listInfo.Add(info);

            // A duplicate id throws from Dictionary.Add.
            XmlAttribute idAttr = rowNode.Attributes["id"];
            if (idAttr != null)
            {
                dicInfo.Add(idAttr.Value, info);
            }
        }
    }

    public int GetInfoSize()
    {
        return listInfo.Count;
    }

    /// <summary>
    /// Returns null for an index outside the table; callers read a null next level as the top
    /// level.
    /// </summary>
    public TInfo GetInfoByIndex(int _indx)
    {
        if (_indx < 0 || _indx >= listInfo.Count)
        {
            return null;
        }
        return listInfo[_indx];
    }

    /// <summary>
    /// Returns null for an id that is not in the table.
    /// </summary>
    public TInfo GetInfo(string _id)
    {
        TInfo info;
        dicInfo.TryGetValue(_id, out info);
        return info;
    }
}
