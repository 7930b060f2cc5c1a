using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Accelerator.Registry;

namespace Accelerator
{
	/// <summary>
	/// Translates UI and solution texts from Translations.xml in the program folder.
	/// An entry is &lt;text key="..." [context="..."]&gt; with one child element per language code.
	/// </summary>
	public class Translator
	{
		private const string TranslationsFileName = "Translations.xml";
		private const string DefaultLanguageCode = "w1";

		private static Dictionary<string, XmlElement> entries;

		/// <summary>
		/// Translates a UI text into the installation language.
		/// </summary>
		public static string TranslateUI(string key, params LangContext[] ctx)
		{
			return Translate(key, AcceleratorRegistry.Instance.InstallationLocale, ctx);
		}

		/// <summary>
		/// Translates a solution text into the solution language.
		/// </summary>
		public static string TranslateSolution(string key, params LangContext[] ctx)
		{
			return Translate(key, AcceleratorRegistry.Instance.SolutionLocale, ctx);
		}

		/// <summary>
		/// Translates a solution text into the given language.
		/// </summary>
		public static string TranslateSolution(string key, string languageCode, params LangContext[] ctx)
		{
			return Translate(key, languageCode, ctx);
		}

		/// <summary>
		/// Translates a text from a report file into the solution language.
		/// </summary>
		public static string TranslateVFS(string text)
		{
			return Translate(text, AcceleratorRegistry.Instance.SolutionLocale, null);
		}

		/// <summary>
		/// Translates a text from a report file into the given language.
		/// </summary>
		public static string TranslateVFSToLanguage(string text, string languageCode)
		{
			return Translate(text, languageCode, null);
		}

		/// <summary>
		/// Looks up the entry of the first given context that has one, else the General entry,
		/// and returns its text in the language, else in English, else the key itself.
		/// </summary>
		private static string Translate(string key, string languageCode, LangContext[] ctx)
		{
			EnsureEntries();

			XmlElement entry = null;
			for (int i = 0; entry == null && ctx != null && i < ctx.Length; i++)
				entries.TryGetValue(ctx[i] + ":" + key, out entry);
			if (entry == null)
				entries.TryGetValue(LangContext.General + ":" + key, out entry);
			if (entry == null)
				return key;

			XmlElement text = String.IsNullOrEmpty(languageCode) ? null : entry[languageCode];
			if (text == null)
				text = entry[DefaultLanguageCode];
			if (text == null)
				return key;

			return text.InnerText;
		}

		private static void EnsureEntries()
		{
			if (entries != null)
				return;

			XmlDocument doc = new XmlDocument();
			// The code base is the program folder also when the assembly runs from a shadow copy.
			string folder = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
			doc.Load(Path.Combine(folder, TranslationsFileName));

			Dictionary<string, XmlElement> loaded = new Dictionary<string, XmlElement>(StringComparer.Ordinal);
			foreach (XmlElement entry in doc.SelectNodes("/translations/text"))
			{
				string context = entry.HasAttribute("context") ? entry.GetAttribute("context") : LangContext.General.ToString();
				loaded[context + ":" + entry.GetAttribute("key")] = entry;
			}
			entries = loaded;
		}
	}
}

namespace MELMETIX.Corelib
{
	/// <summary>
	/// The UI translator under the name some pages use; see Accelerator.Translator.
	/// </summary>
	public class Translator : Accelerator.Translator
	{
	}
}

namespace MELMETIX
{
	/// <summary>
	/// The UI translator under the name ConfigureMELMETIXSuite aliases; see Accelerator.Translator.
	/// </summary>
	public class Translator : Accelerator.Translator
	{
	}
}
