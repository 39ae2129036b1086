// Stand-in for I2 Localization's LocalizationManager: the current language and the terms, read
// lazily from the plain CSV of key and English text that ships with the game
// (Application.dataPath/localization.csv).
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		/// <summary>The preference under which the library keeps the language that was chosen.</summary>
		const string LanguagePref = "I2 Language";

		static string currentLanguageCode;
		static Dictionary<string, string> terms;

		/// <summary>
		/// The names of the sources that the game loads its terms from. This stand-in has one source,
		/// the shipped CSV, which UpdateSources reads again.
		/// </summary>
		public static string[] GlobalSources = { "I2Languages" };

		/// <summary>The language in use; setting it keeps the choice in the player's preferences.</summary>
		public static string CurrentLanguageCode
		{
			get
			{
				if (currentLanguageCode == null)
					currentLanguageCode = PlayerPrefs.GetString(LanguagePref, "en");
				return currentLanguageCode;
			}
			set
			{
				currentLanguageCode = value;
				PlayerPrefs.SetString(LanguagePref, value);
			}
		}

		/// <summary>Drops the terms read so far; the next lookup reads the sources again.</summary>
		public static void UpdateSources()
		{
			terms = null;
		}

		/// <summary>The text of a term, or null when no source has it.</summary>
		internal static string GetTermTranslation(string term)
		{
			if (terms == null)
				terms = ReadTerms(Path.Combine(Application.dataPath, "localization.csv"));
			string text;
			return terms.TryGetValue(term, out text) ? text : null;
		}

		/// <summary>
		/// Reads "key,text" records after the first line, which names the columns: a field may be
		/// quoted ("..."), with "" for a quote inside it and line breaks kept. A missing file gives no
		/// terms.
		/// </summary>
		static Dictionary<string, string> ReadTerms(string path)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			if (!File.Exists(path))
				return result;
			string csv = File.ReadAllText(path);
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			bool header = true;
			for (int i = 0; i <= csv.Length; i++)
			{
				char c = i < csv.Length ? csv[i] : '\n';
				if (quoted)
				{
					if (c == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else if (c == '"')
						quoted = false;
					else
						field.Append(c);
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					fields.Add(field.ToString());
					field.Clear();
				}
				else if (c == '\n')
				{
					fields.Add(field.ToString().TrimEnd('\r'));
					field.Clear();
					if (!header && fields.Count >= 2 && fields[0].Length > 0)
						result[fields[0]] = fields[1];
					header = false;
					fields.Clear();
				}
				else
					field.Append(c);
			}
			return result;
		}
	}
}
