/*
 * Adds a Pop extension for List and routes JSON library log and error messages to Unity's log and
 * the project's error logger.
 */
using System.Collections.Generic;

namespace Boomlagoon.JSON
{
    public static class Extensions
    {
        /// <summary>
        /// Removes and returns the last element; an empty list throws because index Count-1 is -1.
        /// </summary>
        public static T Pop<T>(this List<T> list)
        {
            T last = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return last;
        }
    }

    internal static class JSONLogger
    {
        public static void Log(string str)
        {
            UnityEngine.Debug.Log(str);
        }

        public static void Error(string str)
        {
            GlobalMethods.Debug_LogError(str);
        }
    }
}
