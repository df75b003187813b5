/// <summary>
/// Level datail.
/// </summary>
/// 
/// {"items":[
/// {"id":"10","log_id":"314","event":"examinate","value":"胸片","score":"18","created_at":"14096666617"}],
/// "create_at":"1409666896",
/// "level_id":"1"}
public class LevelDetail : BaseModel
{
  public string _event;
  public string value;
  public int score;
  /// <summary>
  /// Kept as the server's string and not parsed.
  /// </summary>
  public string created_at; // 现实中的创建时间
  public string exam_name;
  /// <summary>
  /// Set by LevelDetailProxy only for "physical" events; otherwise 0.
  /// </summary>
  public int type; // 触动类型，如(1, 2, 3)
}
