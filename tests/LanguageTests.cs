/*
 * Checks the language support: choosing the system or fallback language, switching with LoadXml,
 * and the UpdateXml and GenerateXml tools that rewrite the languages file after backing it up. It
 * also counts the analytics lines logged for screens, tracking and sessions over two runs. Texts
 * are read from every Text object, hidden ones included, and the languages file is read back
 * through XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class LanguageTests
{
	/// <summary>
	/// Single throws unless exactly one Text has the name, so a missing or duplicated name fails
	/// the test.
	/// </summary>
	private static string Text(string name) { return ((Text[])Resources.FindObjectsOfTypeAll(typeof(Text))).Single(t => t.name == name).text; }
	private static List<TextObject> Read(string file) { using (StreamReader r = new StreamReader(file)) return (List<TextObject>)new XmlSerializer(typeof(List<TextObject>)).Deserialize(r); }
	private static string[] Backups(Host host) { return Directory.GetFiles(Path.Combine(host.Data, "Scripts", "Language", "Backups")); }

	[Fact]
	public void SystemLanguageIsAppliedElseTheFallbackAndLoadXmlSwitches()
	{
		using (Host host = new Host(h => h.Settings.Language = SystemLanguage.Dutch))
		{
			host.Do("wait 1");
			Assert.Contains("[Language] Choosen system language: Dutch", host.Log);
			Assert.Equal("Richt de camera op een kleurplaat.", Text("ViewfinderText"));
			Assert.Equal("Geen internetverbinding, probeer het opnieuw.", Text("NoDataText"));
			host.Do("tap Language LoadXml English");
			Assert.Equal("Point the camera at a colouring page.", Text("ViewfinderText"));
			host.Do("tap Language LoadXml Klingon");
			// An unknown language logs an error and leaves the English texts shown.
			Assert.Contains("Error: [Language] Could not find language \"Klingon\".", host.Log);
			Assert.Equal("Point the camera at a colouring page.", Text("ViewfinderText"));

			// French has no entry, so after a restart the fallback English is chosen.
			host.Settings.Language = SystemLanguage.French;
			host.Restart();
			host.Do("wait 1");
			Assert.Contains("[Language] Choosen fallback language: English", host.Log);
			Assert.Equal("Point the camera at a colouring page.", Text("ViewfinderText"));

			// With the file gone, LoadXml must log a read error, with no exception text, and keep
			// the texts as they were.
			File.Delete(host.LanguageFile);
			host.Do("tap Language LoadXml Dutch");
			Assert.Contains("Error: [Language] Could not read the XML file", host.Log);
			Assert.DoesNotContain("Exception", host.Log);
			Assert.Equal("Point the camera at a colouring page.", Text("ViewfinderText"));
		}
	}

	[Fact]
	public void UpdateKeepsTranslationsAndGenerateWritesTheSceneBothBackingUpFirst()
	{
		// The prepare action removes the HintText entry; Singleline lets .*? cross newlines, and
		// the lazy match stops at that entry's own closing tag.
		using (Host host = new Host(h => File.WriteAllText(h.LanguageFile, Regex.Replace(File.ReadAllText(h.LanguageFile), "<TextObject Name=\"HintText\">.*?</TextObject>", "", RegexOptions.Singleline))))
		{
			string old = File.ReadAllText(host.LanguageFile);
			host.Do("wait 1", "tap Language UpdateXml");
			Assert.Equal(old, File.ReadAllText(Assert.Single(Backups(host))));
			List<TextObject> updated = Read(host.LanguageFile);
			// Translations[1] is Dutch, as the English, Dutch order checked below shows.
			Assert.Equal("Richt de camera op een kleurplaat.", updated.Single(t => t.Name == "ViewfinderText").Translations[1].Translation);
			Assert.Equal(new[] { "English", "Dutch" }, updated.Single(t => t.Name == "HintText").Translations.Select(t => t.Language));
			Assert.Equal(12, updated.Count(t => t.Translations.All(l => l.Translation != "Richt de camera op een kleurplaat.")));
			host.Do("tap Language LoadXml Dutch");
			Assert.Equal("Richt de camera op een kleurplaat.", Text("ViewfinderText"));
			// The re-added HintText carries the scene's English text in its Dutch slot too.
			Assert.Equal("Hold the phone so that the whole page is in view.", Text("HintText"));

			// Backups are named by the second.
			DateTime now = DateTime.Now;
			while (DateTime.Now.Second == now.Second) System.Threading.Thread.Sleep(50);
			host.Do("tap Language GenerateXml", "tap Language OpenXmlFile");
			// GenerateXml made a second backup, which the wait for a new second keeps from taking
			// the first one's name.
			Assert.Equal(2, Backups(host).Length);
			List<TextObject> generated = Read(host.LanguageFile);
			// Entries are written in ordinal name order, one for each Text object in the scene.
			Assert.Equal(((Text[])Resources.FindObjectsOfTypeAll(typeof(Text))).Select(t => t.name).OrderBy(n => n, StringComparer.Ordinal), generated.Select(t => t.Name));
			// Each generated entry holds the current scene text for both languages.
			Assert.All(generated, t => Assert.Equal(new[] { Text(t.Name), Text(t.Name) }, t.Translations.Select(l => l.Translation)));
			host.Do("tap Language LoadXml English");
			Assert.Contains("Loaded the language \"English\"", host.Log);
			Assert.Contains("[Application] OpenURL file://" + host.LanguageFile, host.Log);
		}
	}

	[Fact]
	public void ScreensAndTrackingAreLoggedAndUniqueOnlyOncePerDevice()
	{
		using (Host host = new Host())
		{
			host.Scan();
			host.Restart();
			host.Scan();
			// Regex.Escape makes the brackets and slashes literal; the trailing space in the event
			// names keeps page1 from matching longer names.
			Func<string, int> hits = hit => Regex.Matches(host.Log, Regex.Escape("[GoogleAnalyticsV3] " + hit)).Count;
			Assert.Equal(2, hits("screen Home"));
			Assert.Equal(2, hits("screen Tutorial"));
			Assert.Equal(2, hits("screen Scanner"));
			Assert.Equal(2, hits("event Tracking/Load/page1 "));
			Assert.Equal(2, hits("event Tracking/Tracked/page1 "));
			// Unique is counted once over both runs, because Restart keeps the data folder.
			Assert.Equal(1, hits("event Tracking/Unique/page1 "));

			AnalyticsController analytics = AnalyticsController.Instance;
			// Two toggles return to the first state and log exactly one start and one stop.
			bool was = analytics.SessionActive();
			analytics.ToggleSession();
			Assert.NotEqual(was, analytics.SessionActive());
			analytics.ToggleSession();
			Assert.Equal(was, analytics.SessionActive());
			Assert.Equal(1, hits("session start"));
			Assert.Equal(1, hits("session stop"));
		}
	}
}
