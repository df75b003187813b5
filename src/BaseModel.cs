using UnityEngine;
/* 基础Model类 */
public class BaseModel {
	
	/// <summary>
	/// 数据ID
	/// </summary>
	public string Id { get; set; }
}
