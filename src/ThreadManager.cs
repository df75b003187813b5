using UnityEngine;

/// <summary>
/// Thread manager the facade hands out through Base.threadManager; nothing calls into it yet.
/// </summary>
public class ThreadManager : Base {
}
