/*
 * Builds a ResultRecordModel from a result response. Each earned score under score is paired with
 * its total under module_score for physical, lab exam and diagnosis, and the overall score comes
 * from level_info. InsertResultScore returns the model without storing it.
 */
using Boomlagoon.JSON;

public class ResultRecordProxy : BaseProxy <ResultRecordModel>
{
	private ResultRecordModel DataProcess(JSONObject resultJson)
	{
	    ResultRecordModel tempModel = new ResultRecordModel();

	    JSONObject scoreObj = resultJson.GetObject("score");
	    JSONObject module_scoreObj = resultJson.GetObject("module_score");

      // For example, physical 21 against physical_score 264 gives tigeScore 21 and tigeTotalScore
      // 264.
      tempModel.tigeScore = (float)scoreObj.GetNumber("physical");
      tempModel.tigeTotalScore = (float)module_scoreObj.GetNumber("physical_score");
      tempModel.fujianScore = (float)scoreObj.GetNumber("lab_exam");
      tempModel.fujianTotalScore = (float)module_scoreObj.GetNumber("all_lab_exam_score");
      tempModel.zhenduanScore =  (float)scoreObj.GetNumber("diagnosis");
      tempModel.zhenduanTotalScore = (float)module_scoreObj.GetNumber("all_diagnosis_score");

      // Only level_info's score is kept, and its max_score is not read.
      tempModel.score = (int)resultJson.GetObject("level_info").GetNumber("score");

	    return tempModel;
	}
	
	public ResultRecordModel InsertResultScore(JSONObject resultJson)
	{
		return DataProcess(resultJson);
		
	}
}
