/*
 * Parses a JSON array of level event records into LevelDetail models and adds each one to the
 * proxy's list through InsertList, in array order. InsertLevelDetail is the public entry, and the
 * constructor sets MaxCount.
 */
using System;
using Boomlagoon.JSON;

public class LevelDetailProxy : BaseProxy <LevelDetail>
{

  //Constructor
  public LevelDetailProxy (int _max) {
      MaxCount = _max;
  }


	private void DataProcess(JSONArray listJson)
	{
      for (int i = 0; i < listJson.Length; i++) {
          JSONObject subJson = listJson[i].Obj;
          LevelDetail tempModel = new LevelDetail();

          tempModel._event = subJson.GetString("event");
          // type is read only for physical events; other events keep 0.
          if (tempModel._event.Equals("physical")) {
            tempModel.type = (int)subJson.GetNumber("type");
          }


          tempModel.value = subJson.GetString("value");
          tempModel.score = (int)subJson.GetNumber("score");
          tempModel.created_at = subJson.GetString("created_at");
          tempModel.exam_name = subJson.GetString("exam_name");
          
          InsertList(tempModel);

      }
	}
	
	public void InsertLevelDetail(JSONArray resultJson)
	{
		DataProcess(resultJson);
	}

}
