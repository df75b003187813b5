/// <summary>
/// 病例模块(主表).
/// </summary>
///
/// {
///    "memo_of_diagnosisode": "",
///    "title": "医幻境案例开发-1-1",
///    "doctorId": "2",
///    "bn": "2014060000250",
///    "temperature": "1",
///    "heartrate": "2",
///    "heartrate_describe": "",
///    "respiratory_rate": "3",
///    "respiratory_rate_describe": "",
///    "pulse": "4",
///    "blood": "5",
///    "gender": "1",
///    "age": "20",
///    "level_id":xx,
///    "score":0,
///    "complaint": "5",
///    "present_illness": "6",
///    "past_illness": "7",
///    "personal_history": "9",
///    "marriage_history": "8",
///    "family_history": "10",
///    "obsterical_history": "11",
///    "flag": 0,
///    "star": 3
///    "buy_score": 10
///    "postHash": // 临床模块用到的对比数据
/// }
/// 
/// from:
/// 
///  visitedcase
/// 
/// {
/// "code": 0,
/// "data":
/// [{
/// "bn": "201305130055",
/// "complaint": "胸部不适一年",
/// "created_at": "2014-07-21 09:18:56",
/// "doctorId": 1,
/// "id": 1,
/// "memo_of_diagnosisode": "临床资料：患者,男，36岁，公务员。 因「活动后胸部不适一年」入院。体格检查：体温：36.2℃，脉搏：106次/分，呼吸：20次/分，血压：110/70毫米汞柱（mmHg）。发育正常，营养中等，自动体位，查体合作。皮肤黏膜无苍白，黄染、紫绀及出血点。全身浅表淋巴结未触及肿大。 物理诊断：双肺叩诊清音，双肺底呼吸音粗，未闻及干湿性啰音。心率108次/分，律齐，各瓣膜听诊区未闻及杂音。",
/// "memo_of_diagnosisode_en": "",
/// "memo_of_diagnosisode_ko": "",
/// "module_markers": "男,公务员,39岁",
/// "module_markers_en": "Male,Government,39 years",
/// "module_markers_ko": "木,政府,39 년",
/// "patient_name": "",
/// "sex": "男",
/// "star": 0,
/// "status": 1,
/// "title": "肺病",
/// "updated_at": "2014-07-21 09:18:56"
/// }]
/// }
/// 
public class Case : BaseModel
{
    // 生命特征
    public string bn;
    /// <summary>
    /// Holds the blood pressure text after CaseProxy has turned "\/" into "/".
    /// </summary>
    public string blood;
    /// <summary>
    /// Vitals are whole numbers; CaseProxy truncates fractional server values.
    /// </summary>
    public int temperature;
    public int heartrate;
    public string heartrate_describe;
    public int respiratory_rate;
    public string respiratory_rate_describe;
    public int pulse;

    // 标志信息
    public int gender;
    public int age;
    public string sex;
    public string patient_name;
    
    // 主要模块
    public string complaint;
    public string present_illness;
    public string past_illness;

    // 以下残留
    public string memo_of_diagnosisode;
    public string personal_history;
    public string marriage_history;
    public string family_history;
    public string obsterical_history;

    public string summary;
    public int flag;
    public int star;
    /// <summary>
    /// Read from a string field and converted with Convert.ToInt32.
    /// </summary>
    public int buy_score; //购买的积分

    /// <summary>
    /// Filled as-is from "postHash".
    /// </summary>
    public string postHash; // MD5 Hash used by 临床结果分析模块的取数据

    /// <summary>
    /// score and level_id come from the nested level_info object, and both keep their defaults when
    /// it is absent.
    /// </summary>
    public int score; // 完成场景的个人成绩
    public string level_id;
    public bool isUseAnalysis; // HashMD5下发时为True
}
