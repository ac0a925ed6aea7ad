using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads a comma separated text file from Resources. The first row names the columns; each value
/// comes back as an int, a float or a string. Quoted fields may hold commas, line breaks and
/// doubled quotes, and always stay strings, so a text such as "5" is never read as a number.
/// </summary>
public static class CSVReader
{
    public static List<Dictionary<string, object>> Read(string path) {
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
        TextAsset data = Resources.Load(path) as TextAsset;
        if (data == null) {
            Helper.LogWarning("CSV file not found: " + path);
            return list;
        }

        List<List<object>> rows = Split(data.text);
        if (rows.Count == 0) {
            return list;
        }

        List<object> header = rows[0];
        for (int r = 1; r < rows.Count; r++) {
            Dictionary<string, object> entry = new Dictionary<string, object>();
            for (int c = 0; c < header.Count && c < rows[r].Count; c++) {
                // Empty values, and values under an empty column name, are left out of the row,
                // so the row helpers fall back to their defaults for them.
                if (header[c] == null || rows[r][c] == null) {
                    continue;
                }
                entry[header[c].ToString().Trim()] = rows[r][c];
            }
            // Rows without any value are skipped.
            if (entry.Count > 0) {
                list.Add(entry);
            }
        }
        return list;
    }

    static object Typed(string value) {
        int i;
        float f;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) {
            return i;
        }
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
            return f;
        }
        return value;
    }

    /// <summary>
    /// Splits the text into rows of values: null for an empty field, the text of a quoted field,
    /// otherwise the typed value.
    /// </summary>
    static List<List<object>> Split(string text) {
        List<List<object>> rows = new List<List<object>>();
        List<object> row = new List<object>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        bool wasQuoted = false;

        // A byte order mark at the start is not part of the first column's name.
        int start = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;
        for (int i = start; i < text.Length; i++) {
            char c = text[i];
            if (quoted) {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') {
                    field.Append('"');
                    i++;
                }
                else if (c == '"') {
                    quoted = false;
                }
                else {
                    field.Append(c);
                }
            }
            else if (c == '"') {
                quoted = true;
                wasQuoted = true;
            }
            else if (c == ',') {
                row.Add(Value(field, wasQuoted));
                wasQuoted = false;
            }
            else if (c == '\n' || c == '\r') {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') {
                    i++;
                }
                row.Add(Value(field, wasQuoted));
                wasQuoted = false;
                rows.Add(row);
                row = new List<object>();
            }
            else {
                field.Append(c);
            }
        }
        if (field.Length > 0 || row.Count > 0 || wasQuoted) {
            row.Add(Value(field, wasQuoted));
            rows.Add(row);
        }
        return rows;
    }

    static object Value(StringBuilder field, bool wasQuoted) {
        string value = field.ToString();
        field.Clear();
        if (value.Length == 0) {
            return null;
        }
        return wasQuoted ? value : Typed(value);
    }
}
