// Stand-in for ES3Spreadsheet (Easy Save 3): a grid of cells read from and written to a CSV file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

public class ES3Spreadsheet
{
    private readonly Dictionary<(int col, int row), string> cells = new Dictionary<(int col, int row), string>();
    private int cols;
    private int rows;

    public void SetCell<T>(int col, int row, T value)
    {
        cells[(col, row)] = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        cols = Math.Max(cols, col + 1);
        rows = Math.Max(rows, row + 1);
    }

    public T GetCell<T>(int col, int row)
    {
        if (!cells.TryGetValue((col, row), out string text))
            return default(T);
        Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type.IsEnum)
            return (T)Enum.Parse(type, text);
        return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    public void Save(string filePath)
    {
        var csv = new StringBuilder();
        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < cols; col++)
            {
                if (col > 0)
                    csv.Append(',');
                cells.TryGetValue((col, row), out string text);
                csv.Append(Escape(text ?? ""));
            }
            csv.Append('\n');
        }
        ES3Internal.ES3IO.WriteAllText(ES3Internal.ES3IO.FullPath(filePath), csv.ToString());
    }

    public void Load(string filePath)
    {
        string text = File.ReadAllText(ES3Internal.ES3IO.FullPath(filePath));
        cells.Clear();
        cols = rows = 0;
        int row = 0, col = 0, i = 0;
        var cell = new StringBuilder();
        bool any = false;
        while (i < text.Length)
        {
            char c = text[i++];
            if (c == '"' && cell.Length == 0)
            {
                while (i < text.Length && !(text[i] == '"' && (i + 1 >= text.Length || text[i + 1] != '"')))
                {
                    if (text[i] == '"')
                        i++;
                    cell.Append(text[i++]);
                }
                i++;
                any = true;
            }
            else if (c == ',' || c == '\n')
            {
                SetCell(col, row, cell.ToString());
                cell.Clear();
                any = false;
                if (c == ',')
                    col++;
                else
                {
                    row++;
                    col = 0;
                }
            }
            else if (c != '\r')
            {
                cell.Append(c);
                any = true;
            }
        }
        if (any || col > 0)
            SetCell(col, row, cell.ToString());
    }

    private static string Escape(string text)
    {
        if (text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0)
            return text;
        return "\"" + text.Replace("\"", "\"\"") + "\"";
    }
}
