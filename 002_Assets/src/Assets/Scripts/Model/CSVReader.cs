using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Reads CSV text: the first row holds the keys, a cell may be double-quoted (to hold commas or "" quotes),
/// empty lines are skipped, a cell that parses as an int comes back as int, as a float as float, else as string.
/// </summary>
public static class CSVReader
{
    public static List<Dictionary<string, object>> Read(string data)
    {
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        List<List<string>> lines = Split(data);
        if (lines.Count == 0)
        {
            return rows;
        }

        List<string> header = lines[0];
        for (int i = 1; i < lines.Count; i++)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            for (int j = 0; j < header.Count && j < lines[i].Count; j++)
            {
                row[header[j]] = ParseCell(lines[i][j]);
            }
            rows.Add(row);
        }
        return rows;
    }

    private static object ParseCell(string cell)
    {
        int i;
        if (int.TryParse(cell, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
        {
            return i;
        }
        float f;
        // (words such as "Infinity" and "NaN" stay text)
        if (float.TryParse(cell, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out f)
            && !float.IsNaN(f) && !float.IsInfinity(f))
        {
            return f;
        }
        return cell;
    }

    // Splits the text into lines of cells; a quoted cell may hold commas, line breaks and "" quotes.
    private static List<List<string>> Split(string data)
    {
        List<List<string>> lines = new List<List<string>>();
        List<string> line = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        bool lineEmpty = true;

        for (int i = 0; i <= data.Length; i++)
        {
            char c = i < data.Length ? data[i] : '\n';
            if (quoted)
            {
                if (c != '"')
                {
                    cell.Append(c);
                }
                else if (i + 1 < data.Length && data[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"')
            {
                quoted = true;
                lineEmpty = false;
            }
            else if (c == ',')
            {
                line.Add(cell.ToString());
                cell.Length = 0;
                lineEmpty = false;
            }
            else if (c == '\n')
            {
                if (!lineEmpty || cell.Length > 0)
                {
                    line.Add(cell.ToString());
                    lines.Add(line);
                }
                line = new List<string>();
                cell.Length = 0;
                lineEmpty = true;
            }
            else if (c != '\r')
            {
                cell.Append(c);
            }
        }
        return lines;
    }
}
