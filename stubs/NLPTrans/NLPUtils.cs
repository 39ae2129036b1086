// Stand-in for the NLPTrans machine translation client that the game's mail and chat views ask to
// translate a line. There is no translation service here: a request answers at once with the text
// as it was sent, and the language the caller named as its source.
using System;

namespace NLPTrans
{
	public class NLPUtils
	{
		private static NLPUtils _instance;

		public static NLPUtils Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new NLPUtils();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Translates text into targetLanguage for the user userId and hands the callback the
		/// text's original language and its translation.
		/// </summary>
		public void TranslateAsyc(string text, string targetLanguage, string sourceLanguage, string userId, Action<string, string> callback)
		{
			if (callback != null)
			{
				callback(sourceLanguage, text);
			}
		}
	}
}
