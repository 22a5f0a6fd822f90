/*
 * Shared helpers: LitJson mappings for float, long and Vector3[], text loading from Resources, and
 * saved user files. There are also tolerant reads of JsonData fields and of string arguments, plus
 * UTC tick time helpers. User data is stored as base64 of its UTF-8 bytes XORed with secretKey.
 * Decrypt undoes this with the same XOR, so the key must be set before any save or load and stay
 * unchanged between them. Argument and JSON value conversions use the invariant culture, so
 * numbers read the same under any device locale.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;

public static class GameUtils
{
    // key that obscures the user data files
    public static byte[] secretKey;

    public static byte[] StringToBytes(string str)
    {
        // A null string gives an empty array instead of throwing.
        return Encoding.UTF8.GetBytes(str ?? string.Empty);
    }

    public static void RegisterUnityJsonMapper()
    {
        // LitJson reads JSON numbers as double or int, so these importers let float and long
        // fields accept them.
        JsonMapper.RegisterImporter<double, float>(input => (float)input);
        JsonMapper.RegisterImporter<int, float>(input => input);
        // Going through decimal writes a float such as 0.1f as 0.1, not as its widened double. A
        // NaN or infinite float throws OverflowException on this cast.
        JsonMapper.RegisterExporter<float>((value, writer) => writer.Write((double)(decimal)value));
        JsonMapper.RegisterImporter<int, long>(input => input);
        // Vector3[] as [{"x":0,"y":0,"z":0}, ...]
        JsonMapper.RegisterImporter<JsonData, Vector3[]>(input =>
        {
            Vector3[] points = new Vector3[input.Count];
            for (int i = 0; i < input.Count; i++)
            {
                JsonData p = input[i];
                // Convert.ToSingle accepts either an integer or a floating-point coordinate.
                points[i] = new Vector3(Convert.ToSingle(p["x"].GetNatural()), Convert.ToSingle(p["y"].GetNatural()),
                    Convert.ToSingle(p["z"].GetNatural()));
            }
            return points;
        });
    }

    #region Files

    // reads Resources/<path>.<ext>; encrypted data is obscured as the user data is
    public static string LoadDataFromFile(string path, string ext, bool encrypted)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            // Returns null when no text asset exists at that Resources path.
            return null;
        }
        // Encrypted text must be base64, or Decrypt throws a FormatException.
        return encrypted ? Decrypt(asset.text) : asset.text;
    }

    public static void SaveUserData(string key, string data)
    {
        // Saves to persistentDataPath/<key>.dat, replacing any earlier file of that key.
        File.WriteAllText(UserDataPath(key), Encrypt(data));
    }

    public static string LoadUserData(string key)
    {
        string path = UserDataPath(key);
        if (!File.Exists(path))
        {
            // Returns null when nothing has been saved under this key yet.
            return null;
        }
        return Decrypt(File.ReadAllText(path));
    }

    private static string UserDataPath(string key)
    {
        return Path.Combine(Application.persistentDataPath, key + ".dat");
    }

    // XOR with secretKey, then base64
    private static string Encrypt(string data)
    {
        // Null data is saved as empty text.
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(data ?? string.Empty)));
    }

    private static string Decrypt(string data)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(data)));
    }

    private static byte[] Xor(byte[] bytes)
    {
        if (secretKey != null && secretKey.Length > 0)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                // The key repeats along the data: with a 3-byte key, index 3 uses key byte 0
                // again. The array is changed in place and returned.
                bytes[i] ^= secretKey[i % secretKey.Length];
            }
        }
        return bytes;
    }

    #endregion

    #region JsonData

    // the value under key, or null when it is missing
    private static object GetValue(JsonData data, string key)
    {
        // A missing key and a JSON null both count as absent, so the callers return their default.
        if (!data.Contains(key) || data[key] == null)
        {
            return null;
        }
        return data[key].GetNatural();
    }

    public static int GetIntValue(JsonData data, string key, int defaultValue)
    {
        object value = GetValue(data, key);
        // If the stored value is a double, Convert.ToInt32 rounds it half to even (2.5 gives 2).
        // Text that is not a number throws instead of falling back to the default.
        return value == null ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    public static long GetLongValue(JsonData data, string key, long defaultValue)
    {
        object value = GetValue(data, key);
        return value == null ? defaultValue : Convert.ToInt64(value, CultureInfo.InvariantCulture);
    }

    public static string GetStringValue(JsonData data, string key, string defaultValue)
    {
        object value = GetValue(data, key);
        return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static bool GetBoolValue(JsonData data, string key, bool defaultValue = false)
    {
        object value = GetValue(data, key);
        // Convert.ToBoolean takes a bool, a number (non-zero is true) or the text "True"/"False"
        // in any case.
        return value == null ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
    }

    #endregion

    #region Args

    // args[i] when present and not empty, else null
    private static string GetArg(string[] args, int i)
    {
        // An empty argument counts as missing, so the parsers return their default.
        if (args == null || i < 0 || i >= args.Length || string.IsNullOrEmpty(args[i]))
        {
            return null;
        }
        return args[i];
    }

    public static int ParseIntArg(string[] args, int i, int defaultValue = 0)
    {
        int value;
        // TryParse fails on null, giving the default. NumberStyles.Integer allows surrounding
        // spaces and a sign but no decimal point, so "2.5" also gives the default.
        return int.TryParse(GetArg(args, i), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static float ParseFloatArg(string[] args, int i, float defaultValue = 0f)
    {
        float value;
        return float.TryParse(GetArg(args, i), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static long ParseLongArg(string[] args, int i, long defaultValue = 0)
    {
        long value;
        return long.TryParse(GetArg(args, i), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static string ParseStringArg(string[] args, int i, string defaultValue = "")
    {
        return GetArg(args, i) ?? defaultValue;
    }

    public static bool ParseLeftRightArg(string arg)
    {
        return ParseLeftRightArg(new string[] { arg }, 0);
    }

    // "left"/"l"/"0" is left (true), "right"/"r"/"1" is right (false); else defaultValue, or random when it is null
    public static bool ParseLeftRightArg(string[] args, int i, bool? defaultValue = true)
    {
        string arg = GetArg(args, i);
        // Trimmed and lower-cased first, so " Left " matches "left".
        arg = arg == null ? string.Empty : arg.Trim().ToLowerInvariant();
        if (arg == "left" || arg == "l" || arg == "0")
        {
            return true;
        }
        if (arg == "right" || arg == "r" || arg == "1")
        {
            return false;
        }
        // With a null default, Random.Range(0, 2) returns 0 or 1, so left and right are equally
        // likely.
        return defaultValue ?? UnityEngine.Random.Range(0, 2) == 0;
    }

    #endregion

    #region Time

    private static readonly long epochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

    // epoch seconds to UTC ticks; 0 (not set) stays 0
    public static long ConvertEpochTimeToTicks(long epochTime)
    {
        // Example: 60 seconds adds 60 × 10,000,000 = 600,000,000 ticks to the 1970 epoch.
        return epochTime == 0 ? 0 : epochTicks + epochTime * TimeSpan.TicksPerSecond;
    }

    // no interval means no limit
    public static bool IsNowInTimeInterval(TimeInterval time)
    {
        if (time == null)
        {
            return true;
        }
        long now = DateTime.UtcNow.Ticks;
        // beginTime counts as inside the interval; an endTime of 0 leaves it open-ended.
        return now >= time.beginTime && (time.endTime == 0 || now <= time.endTime);
    }

    public static string GetTimeRemaining(TimeInterval time)
    {
        if (time == null || time.endTime == 0)
        {
            return string.Empty;
        }
        // An interval that has already ended clamps to zero and shows "00:00:00".
        TimeSpan remaining = new TimeSpan(Math.Max(0, time.endTime - DateTime.UtcNow.Ticks));
        return GetTimeSpanDesc(remaining);
    }

    // "2d 03:04:05" or "03:04:05"
    public static string GetTimeSpanDesc(TimeSpan span)
    {
        if (span.Days > 0)
        {
            // Days are shown separately, so Hours stays 0–23; 1 day 2 h 3 min 4 s gives "1d
            // 02:03:04".
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", span.Days, span.Hours, span.Minutes, span.Seconds);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
    }

    // yyyymmdd
    public static int GetDateStamp(DateTime date)
    {
        // Stamps order the same way as their dates, so they can be compared as plain ints.
        return date.Year * 10000 + date.Month * 100 + date.Day;
    }

    public static int GetTodayDateStamp()
    {
        // Uses local time, unlike the UTC tick helpers above.
        return GetDateStamp(DateTime.Now);
    }

    #endregion
}
