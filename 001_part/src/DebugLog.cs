using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class D {
    public static string Filter = null;
    public static int Level = 0;

    /// <summary>
    /// The compiler drops every call to warn unless one of these symbols is defined, so a build
    /// with only DEBUG_LEVEL_ERROR keeps error calls but not warn calls.
    /// </summary>
    [Conditional("DEBUG_LEVEL_LOG")]
    [Conditional("DEBUG_LEVEL_TRACE")]
    [Conditional("DEBUG_LEVEL_WARN")]
    public static void warn(object format, params object[] paramList) {
        // Format is applied only when arguments are given and format is a string, so braces in a
        // lone message are logged as written.
        if (paramList != null && paramList.Length > 0 && format is string) {
            Debug.LogWarning(string.Format(format as string, paramList));
        } else {
            Debug.LogWarning(format);
        }
    }

    /// <summary>
    /// error also compiles under DEBUG_LEVEL_ERROR, the one level that removes warn.
    /// </summary>
    [Conditional("DEBUG_LEVEL_LOG")]
    [Conditional("DEBUG_LEVEL_TRACE")]
    [Conditional("DEBUG_LEVEL_WARN")]
    [Conditional("DEBUG_LEVEL_ERROR")]
    public static void error(object format, params object[] paramList) {
        if (paramList != null && paramList.Length > 0 && format is string) {
            Debug.LogError(string.Format(format as string, paramList));
        } else {
            Debug.LogError(format);
        }
    }
}
