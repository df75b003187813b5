/*
 * Turns one case JSON object into a new Case. InsertCase only delegates to DataProcess, which
 * copies each field by key and returns the model without adding it to the proxy's list. Numbers
 * are cast to int, some strings get small cleanups, sex is derived from gender, and the optional
 * nested level_info object supplies level_id and score.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

public class CaseProxy : BaseProxy <Case>
{
    public CaseProxy()
    {
    }

    private Case DataProcess(JSONObject resultJson)
    {
        Case tempModel = new Case();

        tempModel.Id = resultJson.GetString("id");
        tempModel.bn = resultJson.GetString("bn");
        // Undoes escaped slashes in the blood pressure text, e.g. 110\/70 becomes 110/70.
        tempModel.blood = resultJson.GetString("blood").Replace("\\/", "/");
        // The int cast truncates toward zero, so a temperature of 36.8 is stored as 36.
        tempModel.temperature = (int)(resultJson.GetNumber("temperature"));
        tempModel.heartrate = (int)(resultJson.GetNumber("heartrate"));
        tempModel.heartrate_describe = resultJson.GetString("heartrate_describe");
        tempModel.respiratory_rate = (int)(resultJson.GetNumber("respiratory_rate"));
        tempModel.respiratory_rate_describe = resultJson.GetString("respiratory_rate_describe");
        tempModel.pulse = (int)(resultJson.GetNumber("pulse"));
        tempModel.gender = (int)(resultJson.GetNumber("gender"));
        // Only gender 1 maps to 男; every other value maps to 女.
        tempModel.sex = (tempModel.gender == 1) ? "男" : "女";
        tempModel.age = (int)(resultJson.GetNumber("age"));

        tempModel.complaint = resultJson.GetString("complaint");
        tempModel.present_illness = resultJson.GetString("present_illness");
        // Strips every backslash, unlike blood, which only unescapes slashes.
        tempModel.past_illness = resultJson.GetString("past_illness").Replace("\\", string.Empty);
        tempModel.personal_history = resultJson.GetString("personal_history").Replace("\\", string.Empty);
        tempModel.marriage_history = resultJson.GetString("marriage_history");
        tempModel.family_history = resultJson.GetString("family_history");
        tempModel.obsterical_history = resultJson.GetString("obsterical_history");

        tempModel.summary = resultJson.GetString("summary");

        tempModel.postHash = resultJson.GetString("postHash"); // MD5 HASH

        // buy_score is read as text and then converted, and text that is not an integer makes
        // Convert.ToInt32 throw FormatException.
        tempModel.buy_score = Convert.ToInt32(resultJson.GetString("buy_score"));
       
        tempModel.star = (int)resultJson.GetNumber("star");

        // level info
        JSONObject level_info = resultJson.GetObject("level_info");
        // Without level_info, level_id stays null and score stays 0.
        if (null != level_info) {
            tempModel.level_id = level_info.GetString("id");
            tempModel.score = (int)(level_info.GetNumber("score"));
        }
        return tempModel;
    }

    public Case InsertCase(JSONObject resultJson)
    {
        return DataProcess(resultJson);
    }


}
