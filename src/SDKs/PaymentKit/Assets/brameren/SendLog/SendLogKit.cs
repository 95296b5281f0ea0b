/*
 * Writes key-value log entries to Unity's log, one line per entry: the level in brackets, then the
 * tag, then every pair as key=value separated by spaces.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace brameren.SendLog
{
/// ログの内容 (キーと値)
public class LogData : Dictionary<string, string>
{
}

/// ログの重要度
public enum LOGLEVEL
{
    INFO,
}

/// ログ送信
public static class SendLogKit
{
    /// ログを 1 件、その重要度・タグ・キーと値で Unity のログに書く
    public static void
    PostLog(LogData data, string tag, LOGLEVEL level)
    {
        Debug.Log("[" + level + "] " + tag + " " + string.Join(" ", data.Select(p => p.Key + "=" + p.Value)));
    }

    /// キーと値 1 組のログ
    public static void
    PostLog(string key, string value, string tag, LOGLEVEL level)
    {
        PostLog(new LogData { [key] = value }, tag, level);
    }
}
}
