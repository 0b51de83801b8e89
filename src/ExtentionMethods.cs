/*
 * Gathers extension helpers used across the game: rupee-formatted amounts, reflection property
 * lookup, Base64 encoding, clearing a Transform's children, component lookups that report success,
 * JSON reformatting, string checks, table lookup by socket ID and setting a Graphic's color. Each
 * is a stateless static method; the only shared member is the compiled NumberRegex.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class ExtentionMethods
{
    #region Currency

    /// <summary>
    /// Puts the rupee sign before the number formatted with format; the default keeps two decimals,
    /// so 5 becomes "₹ 5.00".
    /// </summary>
    public static string ConvertToAmount(this float amount, string format = "0.00")
    {
        return "₹ " + amount.ToString(format);
    }
    public static string ConvertToAmount(this string amount, string format = "0.00")
    {
        // float.Parse throws on text that isn't a number and uses the current culture.
        return "₹ " + float.Parse(amount).ToString(format);
    }
    public static string ConvertToAmount(this double amount, string format = "0.00")
    {
        return "₹ " + amount.ToString(format);
    }
    #endregion

    #region Reflection
    public static object GetValObjDy(this object obj, string propertyName)
    {
        // Throws if the type has no public instance property of that name, since GetProperty then
        // returns null.
        return obj.GetType().GetProperty(propertyName).GetValue(obj, null);
    }
    #endregion

    #region String

    public static string Base64Encode(this string plainText)
    {
        System.Text.UTF8Encoding utf8 = new();
        var toBase64 = Convert.ToBase64String(utf8.GetBytes(plainText));
        return toBase64;
    }

    #endregion

    #region Transform

    public static void EmptyContainer(this Transform container)
    {
        // Destroy is deferred to the end of the frame, so childCount and the indexes stay stable
        // while the loop runs.
        for (int i = 0; i < container.childCount; i++)
        {
            UnityEngine.Object.Destroy(container.GetChild(i).gameObject);
        }
    }
    #endregion

    #region Component

    public static bool TryGetComponent<T>(this UnityEngine.Component obj, out T compType)
    {
        compType = obj.GetComponent<T>();
        return compType != null;
    }

    public static bool TryGetComponent<T>(this GameObject obj, out T compType)
    {
        compType = obj.GetComponent<T>();
        return compType != null;
    }

    #endregion

    #region JSon String
    public static string ConvertToJsonString(this string str)
    {
        // Parses and re-serializes the text, which gives indented JSON; invalid JSON throws.
        return JToken.Parse(str).ToString();
    }
    #endregion

    #region For Checking Strings

    /// <summary>
    /// Matches one or more digits and nothing else, so an empty string fails.
    /// </summary>
    private static readonly Regex NumberRegex = new Regex(@"^\d+$");
    public static bool ContainsAnyLetters(this string str)
    {
        // Only ASCII letters count.
        return Regex.Matches(str, "[a-zA-Z]").Count > 0;
    }

    public static bool IsNumericString(this string str)
    {
        return NumberRegex.IsMatch(str);
    }

    public static bool IsValidTableID(this string str)
    {
        // Checked for null first, since IsMatch throws on null.
        return !string.IsNullOrEmpty(str) && NumberRegex.IsMatch(str);
    }
    #endregion

    #region Active Tables

    public static bool Contains(this List<GamePlayManager.SerializableData> tables, string tableId)
    {
        // Tables match by socketTableID only.
        return tables.Exists(t => t.socketTableID == tableId);
    }

    #endregion

    #region UI

    public static void ApplyColor(this Graphic graphic, Color color)
    {
        graphic.color = color;
    }

    public static void ApplyColor(this Graphic graphic, string hexCode)
    {
        // An unparsable code leaves the color unchanged.
        if (ColorUtility.TryParseHtmlString(hexCode, out Color color))
        {
            graphic.color = color;
        }
    }

    #endregion
}
