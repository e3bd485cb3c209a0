/*
 * Checks lookups on the "localization" translator. A known key gives its shipped string,
 * Case.Upper uppercases the result, and an unknown key comes back as itself, in the case asked
 * for.
 */
using UnityEngine;
using Xunit;

// M15: screens show translated strings in the case asked for.
public class LocalizationTests {
	[Fact]
	public void M15_Translate_GivesTheShippedStringInTheCaseAsked() {
		Restart.Game();
		Translator t = Localization.GetTranslator("localization");
		Assert.Equal("Main menu", t.Translate("main_menu"));
		t.myCase = Translator.Case.Upper;
		Assert.Equal("MAIN MENU", t.Translate("main_menu"));
	}

	[Fact]
	public void M15_Translate_MissingKeyComesBackAsItselfInTheCaseAsked() {
		Restart.Game();
		Translator t = Localization.GetTranslator("localization");
		t.myCase = Translator.Case.Upper;
		Assert.Equal("NO_SUCH_KEY", t.Translate("no_such_key"));
	}
}
