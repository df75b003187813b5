/*
 * Tests that CaseProxy, LevelDetailProxy and ResultRecordProxy turn parsed Boomlagoon JSON into
 * models. The tests check that string and number fields are mapped, backslashes are removed,
 * gender codes become text, fractional scores are truncated and optional nested objects are
 * handled. Each test builds its JSON inline and checks the resulting fields.
 */
using Boomlagoon.JSON;
using Xunit;

// The proxies on the JSON shapes the case-history server sends.
public class ProxyTests
{
    /// <summary>
    /// Four backslashes in the C# literal leave an escaped backslash in the JSON, so the parsed
    /// blood value is 110, a backslash, a slash, then 70; the test expects 110/70, so the proxy
    /// must strip backslashes, and past_illness loses its backslash the same way.
    /// </summary>
    const string CaseFields = "\"id\":\"782671c0019800ea\",\"bn\":\"2014060000250\",\"blood\":\"110\\\\/70\"," +
        "\"temperature\":36.8,\"heartrate\":80,\"heartrate_describe\":\"齐\",\"respiratory_rate\":20," +
        "\"respiratory_rate_describe\":\"\",\"pulse\":78,\"gender\":1,\"age\":36,\"complaint\":\"胸部不适一年\"," +
        "\"present_illness\":\"活动后胸闷\",\"past_illness\":\"无\\\\特殊\",\"personal_history\":\"吸烟\"," +
        "\"marriage_history\":\"已婚\",\"family_history\":\"无\",\"obsterical_history\":\"\",\"summary\":\"男\\\\r\\\\n36岁\"," +
        "\"postHash\":\"abc\",\"buy_score\":\"10\",\"star\":3";

    static Case ParseCase(string json)
    {
        // Parses the text and hands the root object straight to a new CaseProxy, so each test gets
        // its own proxy.
        return new CaseProxy().InsertCase(JSONObject.Parse(json));
    }

    [Fact]
    public void CaseWithoutLevelInfo()
    {
        // There is no level_info key here, so the asserts below expect a null level_id and a score
        // of 0.
        Case c = ParseCase("{" + CaseFields + "}");
        Assert.Equal("782671c0019800ea", c.Id);
        Assert.Equal("110/70", c.blood);
        // The JSON sends 36.8 and the test expects 36, so the temperature is truncated, not
        // rounded.
        Assert.Equal(36, c.temperature);
        Assert.Equal(80, c.heartrate);
        // Gender code 1 maps to 男; the next test shows that code 2 maps to 女.
        Assert.Equal("男", c.sex);
        Assert.Equal(36, c.age);
        Assert.Equal("胸部不适一年", c.complaint);
        Assert.Equal("无特殊", c.past_illness);
        // buy_score arrives as the string "10" but is read as a number.
        Assert.Equal(10, c.buy_score);
        Assert.Equal(3, c.star);
        Assert.Null(c.level_id);
        Assert.Equal(0, c.score);
    }

    [Fact]
    public void CaseWithLevelInfo()
    {
        // Changes only the gender value and adds a nested level_info object with a string id and a
        // numeric score.
        Case c = ParseCase("{" + CaseFields.Replace("\"gender\":1", "\"gender\":2") +
            ",\"level_info\":{\"id\":\"17\",\"score\":85}}");
        Assert.Equal("女", c.sex);
        Assert.Equal("17", c.level_id);
        Assert.Equal(85, c.score);
    }

    [Fact]
    public void CommentNicknameSentAsNumber()
    {
        // The first nickname is a JSON number and the second is a string.
        JSONArray list = JSONObject.Parse("{\"result\":[{\"nickname\":12345,\"comment\":\"好\"},{\"nickname\":\"张三\"}]}").GetArray("result");
        // GetString returns null for a numeric value, so a reader must fall back to GetNumber,
        // whose double prints as 12345.
        Assert.Null(list[0].Obj.GetString("nickname"));
        Assert.Equal("12345", list[0].Obj.GetNumber("nickname").ToString());
        Assert.Equal("张三", list[1].Obj.GetString("nickname"));
    }

    [Fact]
    public void LevelDetailsKeepOrderAndPhysicalType()
    {
        JSONArray rows = JSONArray.Parse("[" +
            "{\"event\":\"physical\",\"value\":\"xiongbu\",\"exam_name\":\"胸部\",\"score\":5,\"type\":2,\"created_at\":\"2020-01-01 10:00:00\"}," +
            "{\"event\":\"lab_exam\",\"value\":\"dbx001\",\"exam_name\":\"血常规\",\"score\":10,\"type\":1,\"created_at\":\"2020-01-01 10:01:00\"}," +
            "{\"event\":\"diagnosis\",\"value\":\"9\",\"exam_name\":\"冠心病\",\"score\":0,\"created_at\":\"2020-01-01 10:02:00\"}]");
        // The constructor argument is the maximum count; here it equals the row count, so all
        // three rows are kept.
        var proxy = new LevelDetailProxy(rows.Length);
        proxy.InsertLevelDetail(rows);
        var list = proxy.GetModelList();
        Assert.Equal(new[] { "physical", "lab_exam", "diagnosis" }, list.ConvertAll(d => d._event).ToArray());
        // Only the physical row keeps its type: the lab_exam row sends type 1 but is expected to
        // read 0.
        Assert.Equal(2, list[0].type);
        Assert.Equal(0, list[1].type);
        Assert.Equal(10, list[1].score);
        Assert.Equal("dbx001", list[1].value);
        Assert.Equal("血常规", list[1].exam_name);
        Assert.Equal("2020-01-01 10:01:00", list[1].created_at);
    }

    [Fact]
    public void LevelDetailsStopAtMaxCount()
    {
        // With a cap of 1, the second row is ignored and only the first is stored.
        var proxy = new LevelDetailProxy(1);
        proxy.InsertLevelDetail(JSONArray.Parse("[{\"event\":\"treatment\",\"value\":\"1\"},{\"event\":\"treatment\",\"value\":\"2\"}]"));
        Assert.Single(proxy.GetModelList());
    }

    [Fact]
    public void ResultRecordScores()
    {
        JSONObject result = JSONObject.Parse("{\"list\":[]," +
            "\"score\":{\"physical\":21,\"lab_exam\":360,\"diagnosis\":300,\"treatment\":70}," +
            "\"module_score\":{\"physical_score\":264,\"all_lab_exam_score\":1418,\"all_diagnosis_score\":200,\"all_treatment_score\":300}," +
            "\"level_info\":{\"max_score\":4142,\"score\":85.6}}");
        // Expected mapping: score.physical and module_score.physical_score fill the tige pair,
        // lab_exam fills the fujian pair and diagnosis the zhenduan pair; level_info.score 85.6 is
        // truncated to 85.
        ResultRecordModel m = new ResultRecordProxy().InsertResultScore(result);
        Assert.Equal(21f, m.tigeScore);
        Assert.Equal(264f, m.tigeTotalScore);
        Assert.Equal(360f, m.fujianScore);
        Assert.Equal(1418f, m.fujianTotalScore);
        Assert.Equal(300f, m.zhenduanScore);
        Assert.Equal(200f, m.zhenduanTotalScore);
        Assert.Equal(85, m.score);
    }
}
