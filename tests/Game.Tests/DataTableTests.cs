using DefineBuddy;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DataTableTests
{
    static DataTableManager CreateManager()
    {
        EngineHost.Reset();
        return new GameObject("DataTableManager").AddComponent<DataTableManager>();
    }

    [Fact]
    public void AwakeLoadsTablesAndImportsToysAndLeagues()
    {
        DataTableManager mng = CreateManager();

        Assert.Same(mng, DataTableManager.Instance);
        Assert.Equal(10000, mng.GetCharacter(0).m_ID);
        Assert.Equal("Walter", mng.GetCharacter("10001").m_Name_ENG);
        Assert.Equal("Theme002", mng.GetMapData("60003").m_ThemeFile);
        Assert.Equal(3, mng.GetMapData("60003").m_MapFile);
        Assert.Equal("http://127.0.0.1:19000/", mng.GetServerAddressInfo(0).m_ServerURL);

        // The imports group each toy's parts under its part types, in shop sort order.
        PartsTypeInfo head = DefineCharacter.m_listCharacter[0].listPartsTypes[0];
        Assert.Equal("Head", head.name);
        Assert.Equal(new[] { 50003, 50000 }, head.listParts.ConvertAll(p => p.id).ToArray());
        Assert.Equal(1, DefineRank.m_dicLeagueLevel["210001"].level);
    }

    [Fact]
    public void MissingIdOrIndexGivesNull()
    {
        DataTableManager mng = CreateManager();

        // RequestRaceStartMessage keeps its map fields clear for an unknown map id.
        Assert.Null(mng.GetMapData("69999"));
        // ConvertToyRaceLevel reads a null row past the last level as the top level.
        Assert.Null(mng.GetPlayerLevelInfo(mng.GetPlayerLevelCount()));
        Assert.Null(mng.GetCharacter(-1));
    }

    // The game's JSON reader (story info, sign-in answers): plain string elements, exponents and
    // CR LF lines, with numbers read the same in a culture that writes 1,5.
    [Fact]
    public void JsonReadsStringArraysExponentsAndCrLfInAnyCulture()
    {
        System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        culture.NumberFormat.NumberDecimalSeparator = ",";
        culture.NumberFormat.NumberGroupSeparator = ".";
        System.Globalization.CultureInfo before = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = culture;
        JsonObjectCollection obj = BuddyRunJson.Parse("{\r\n\"ids\" : [\"a\", \"b\"],\r\n\"big\" : 1.5e2,\r\n\"half\" : 0.5\r\n}") as JsonObjectCollection;
        System.Globalization.CultureInfo.CurrentCulture = before;

        JsonArrayCollection ids = obj.GetObject("ids") as JsonArrayCollection;
        Assert.Equal(new object[] { "a", "b" }, ids.list.ConvertAll(o => o.GetValue()).ToArray());
        Assert.Equal(150.0, obj.GetObject("big").GetValue());
        Assert.Equal(0.5, obj.GetObject("half").GetValue());
    }

    [Fact]
    public void ExpMapsToPlayerLevelThroughTheLevelTable()
    {
        CreateManager();

        Assert.Equal(2, DefineRank.GetExpToLevel(150));
        Assert.Equal(3, DefineRank.GetExpToLevel(599));
        Assert.Equal(5, DefineRank.GetExpToLevel(5000));
    }
}
