// Stand-in for I2 Localization's ScriptLocalization: a term's text in the current language.
using System.Collections.Generic;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		/// <summary>
		/// The term's text. A term that no source has reads as the term itself, so that a value that
		/// is no term (a name, a number) passes through unchanged. FixForRTL matters only for
		/// right-to-left languages, which the shipped English terms are not.
		/// </summary>
		public static string Get(string Term, bool FixForRTL = true)
		{
			if (string.IsNullOrEmpty(Term))
				return Term;
			return LocalizationManager.GetTermTranslation(Term) ?? Term;
		}

		/// <summary>The term's text with each "{key}" replaced by that key's value.</summary>
		public static string GetWithPara(string Term, Dictionary<string, string> paras)
		{
			string text = Get(Term);
			if (text == null || paras == null)
				return text;
			foreach (KeyValuePair<string, string> para in paras)
				text = text.Replace("{" + para.Key + "}", para.Value);
			return text;
		}
	}
}
