/*
 * A BaseModel holding a list of event parameters, created empty.
 */
using System.Collections.Generic;
/* 线程模型 */
public class ThreadModel : BaseModel
{
    public List<object> evParams=new List<object>();
}
