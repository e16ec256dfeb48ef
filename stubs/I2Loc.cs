// Stand-in for the I2 Localization asset (namespace I2.Loc): language sources filled from
// tab-separated text, the current language, and term lookup. Only what the game calls.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode { Replace, Merge }

    public class LanguageData { public string Name; }

    public static class LocalizationReader
    {
        /// <summary>The file's text; a missing file gives the empty string.</summary>
        public static string ReadCSVfile(string path, Encoding encoding) =>
            File.Exists(path) ? File.ReadAllText(path, encoding) : string.Empty;
    }

    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        // term -> (language name -> text)
        readonly Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();

        public int GetLanguageIndex(string name) => mLanguages.FindIndex(l => l.Name == name);

        /// <summary>The term's text in a language (the first language when that one is not held); false when the term is not held.</summary>
        public bool TryGetTranslation(string term, string language, out string text)
        {
            text = null;
            if (term == null || !terms.TryGetValue(term, out var texts)) return false;
            if (GetLanguageIndex(language) < 0 && mLanguages.Count > 0) language = mLanguages[0].Name;
            text = language != null && texts.TryGetValue(language, out var t) ? t : string.Empty;
            return true;
        }

        /// <summary>First row: Key, optional Type/Desc columns, then one column per language. Then one term a row.</summary>
        public void Import_CSV(string category, string csv, eSpreadsheetUpdateMode mode, char separator)
        {
            var rows = ParseRows(csv ?? string.Empty, separator);
            if (rows.Count == 0 || rows[0].Count == 0 || rows[0][0].Trim() != "Key")
            {
                UnityEngine.Debug.LogWarning("Import_CSV: the first row must start with a 'Key' column");
                return;
            }
            if (mode == eSpreadsheetUpdateMode.Replace) { terms.Clear(); mLanguages.Clear(); }
            var langCols = new List<(int col, string name)>();
            for (int c = 1; c < rows[0].Count; c++)
            {
                string h = rows[0][c].Trim();
                if (h == "Type" || h == "Desc" || h.Length == 0) continue;
                langCols.Add((c, h));
                if (GetLanguageIndex(h) < 0) mLanguages.Add(new LanguageData { Name = h });
            }
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                string key = row[0].Trim();
                if (key.Length == 0) continue;
                if (!string.IsNullOrEmpty(category)) key = category + "/" + key;
                if (!terms.TryGetValue(key, out var texts)) terms[key] = texts = new Dictionary<string, string>();
                foreach (var (col, name) in langCols)
                    texts[name] = col < row.Count ? row[col].Replace("\\n", "\n") : string.Empty;
            }
        }

        // Splits into rows of cells; a cell in double quotes may hold separators, line breaks and "" for a quote.
        static List<List<string>> ParseRows(string text, char sep)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') cell.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else if (ch == '"' && cell.Length == 0) { quoted = true; any = true; }
                else if (ch == sep) { row.Add(cell.ToString()); cell.Clear(); any = true; }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
                    row = new List<string>(); cell.Clear(); any = false;
                }
                else { cell.Append(ch); any = true; }
            }
            if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
            return rows;
        }
    }

    public static class LocalizationManager
    {
        public static List<LanguageSourceData> Sources = new List<LanguageSourceData> { new LanguageSourceData() };
        static string current = string.Empty;

        /// <summary>Setting a held language (or a prefix of one, e.g. "English" for "English (United States)")
        /// selects it; any other name keeps the current language.</summary>
        public static string CurrentLanguage
        {
            get => current;
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                string prefixed = null;
                foreach (var source in Sources)
                    foreach (var lang in source.mLanguages)
                    {
                        if (lang.Name == value) { current = value; return; }
                        if (prefixed == null && lang.Name.StartsWith(value)) prefixed = lang.Name;
                    }
                if (prefixed != null) current = prefixed;
            }
        }

        /// <summary>The term's text in the current language; a term no source holds gives "" and a warning.</summary>
        public static string GetTranslation(string term)
        {
            foreach (var source in Sources)
                if (source.TryGetTranslation(term, current, out var text)) return text;
            UnityEngine.Debug.LogWarning("Localization: no term '" + term + "'");
            return string.Empty;
        }

        /// <summary>Re-applies texts to localized components; the game has none (it sets its labels from
        /// GetTranslation itself), so there is nothing to refresh.</summary>
        public static void LocalizeAll() { }
    }
}
