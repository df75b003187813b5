/// <summary>
/// 得分记录
/// {"score":
/// {"physical":21,
/// "lab_exam":360,
/// "image_check":157,
/// "diagnosis":300,
/// "treatment":70},
/// "module_score":
/// {"physical_score":264,
/// "all_lab_exam_score":1418,
/// "all_imagecheck_score":770,
/// "all_diagnosis_score":200,
/// "all_treatment_score":300},
/// "level_info":
/// {"max_score":4142,
/// "score":944},
/// "summary":"本次病例你的诊疗的正确率度不高。"}
/// </summary>
///
public class ResultRecordModel : BaseModel
{
  /// <summary>
  /// Earned and module-total pairs per module, e.g. physical 21 of 264; image check and treatment
  /// are not kept.
  /// </summary>
  public float tigeScore;
  public float tigeTotalScore;
  public float fujianScore;
  public float fujianTotalScore;
  public float zhenduanScore;
  public float zhenduanTotalScore;
  /// <summary>
  /// Taken from level_info.score, e.g. 944.
  /// </summary>
  public int score;
}
