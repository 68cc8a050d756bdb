using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Splits CSV text into a grid indexed [column, row]. Quoted cells may hold commas, line breaks and
/// doubled quotes. Short rows are padded with "" to the widest row, and one extra row of nulls
/// follows the last, so a look-ahead one row past the end reads null instead of throwing.
/// </summary>
public static class CSVReader
{
    public static string[,] SplitCsvGrid(string csvText, bool ignoreHeader)
    {
        List<List<string>> rows = SplitCsvRows(csvText ?? "");
        if (ignoreHeader && rows.Count > 0)
        {
            rows.RemoveAt(0);
        }

        int width = 0;
        foreach (List<string> row in rows)
        {
            width = Mathf.Max(width, row.Count);
        }

        string[,] grid = new string[width, rows.Count + 1];
        for (int y = 0; y < rows.Count; y++)
        {
            for (int x = 0; x < width; x++)
            {
                grid[x, y] = x < rows[y].Count ? rows[y][x] : "";
            }
        }
        return grid;
    }

    public static void DebugOutputGrid(string[,] grid)
    {
        StringBuilder output = new StringBuilder();
        for (int y = 0; y < grid.GetLength(1); y++)
        {
            for (int x = 0; x < grid.GetLength(0); x++)
            {
                output.Append(grid[x, y]);
                output.Append('|');
            }
            output.Append('\n');
        }
        Debug.Log(output.ToString());
    }

    /// <summary>
    /// A trailing line break does not make an empty last row.
    /// </summary>
    static List<List<string>> SplitCsvRows(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        bool rowStarted = false;

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else
                {
                    cell.Append(c);
                }
                continue;
            }

            switch (c)
            {
                case '"':
                    quoted = true;
                    rowStarted = true;
                    break;
                case ',':
                    row.Add(cell.ToString());
                    cell.Clear();
                    rowStarted = true;
                    break;
                case '\r':
                    break;
                case '\n':
                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row);
                    row = new List<string>();
                    rowStarted = false;
                    break;
                default:
                    cell.Append(c);
                    rowStarted = true;
                    break;
            }
        }

        if (rowStarted)
        {
            row.Add(cell.ToString());
            rows.Add(row);
        }
        return rows;
    }
}
