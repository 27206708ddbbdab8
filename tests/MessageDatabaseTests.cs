/*
 * Checks how BunibuniMessageDatabase picks lines for a context of 季節, 時間 and 状態. Every condition
 * must hold, values are comma lists, ALL matches anything and blank text is dropped. The assembly
 * attribute makes every test class run serially, since they share static state such as PlayerPrefs
 * and Screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MessageDatabaseTests
{
    /// <summary>
    /// Single quotes in the inline entries become double quotes, and the entries are wrapped as the
    /// messages array.
    /// </summary>
    static BunibuniMessageDatabase Parse(string entries) =>
        JsonUtility.FromJson<BunibuniMessageDatabase>("{\"messages\":[" + entries.Replace('\'', '"') + "]}");

    static Dictionary<string, string> Context(string season, string time, string state) =>
        new Dictionary<string, string> { { "季節", season }, { "時間", time }, { "状態", state } };

    [Fact]
    public void ShippedMessagesAreChosenByStateSeasonAndTime()
    {
        BunibuniMessageDatabase database = BunibuniMessageDatabase.LoadFromResources("messages");

        List<string> summerMorning = database.FindMessages(Context("夏1", "朝", "通常"));
        Assert.Contains("いい朝ﾜﾖｰ", summerMorning);
        Assert.Contains("暑いﾜﾖｰ", summerMorning);
        Assert.DoesNotContain("雪ﾜﾖｰ", summerMorning);
        Assert.DoesNotContain("おさんぽﾜﾖｰ", summerMorning);
        Assert.All(database.FindMessages(Context("冬2", "夜2", "ごろん")), line => Assert.Contains(line, new[] { "ごろごろﾜﾖｰ", "まだ起きないﾜﾖｰ" }));
    }

    [Fact]
    public void ConditionsAreAndedAndListsSplitOnBothCommas()
    {
        BunibuniMessageDatabase database = Parse(
            "{'conditions':[{'key':'状態','value':'通常'},{'key':'時間','value':'朝、夜1, 夜2'}],'text':'list'}," +
            "{'conditions':[{'key':'状態','value':'通常'},{'key':'季節','value':' all '}],'text':'all'}," +
            "{'conditions':[{'key':'状態','value':'通常, ALL'},{'key':'季節','value':'冬1'}],'text':'winter'}");

        // Trace: 夜2 is found after splitting on both comma forms, ' all ' matches once trimmed and
        // case-folded, and 'winter' fails on 冬1. For ごろん only 'winter' matches, through its ALL,
        // and 夜 equals no list item.
        Assert.Equal(new[] { "list", "all" }, database.FindMessages(Context("夏1", "夜2", "通常")));
        Assert.Equal(new[] { "winter" }, database.FindMessages(Context("冬1", "昼", "ごろん")));
        Assert.Equal(new[] { "all" }, database.FindMessages(Context("夏1", "夜", "通常")));
    }

    [Fact]
    public void MissingKeyFailsBlankTextIsSkippedAndMissingResourceIsEmpty()
    {
        BunibuniMessageDatabase database = Parse(
            "{'conditions':[{'key':'天気','value':'雨'}],'text':'rain'}," +
            "{'conditions':[{'key':'天気','value':'ALL'},{'key':'','value':'x'}],'text':'any'}," +
            "{'conditions':[],'text':'  '},{'text':'free'}");

        // 'rain' fails because the context has no 天気, 'any' passes through ALL despite its empty
        // key, blank text is skipped and an entry without conditions matches.
        Assert.Equal(new[] { "any", "free" }, database.FindMessages(Context("春1", "朝", "通常")));
        Assert.Empty(BunibuniMessageDatabase.LoadFromResources("no_such_messages").messages);
    }
}
