/*
 * Defines one handler method that acts on a notifier passed to it.
 */
using UnityEngine;

using Mono.Data.Sqlite;

using Debug = UnityEngine.Debug;

public interface ICommand
{
    void Excute(INotifier _inotifier);
}
