using UnityEngine;
using Xunit;

namespace LiftOff.Tests
{
    // The string tables that StringDB reads from Resources (StringsEN, CreditsEN, GlobalStrings), as the screens ask for their texts.
    [Collection("Saved game")]
    public class StringsTests
    {
        public StringsTests()
        {
            // Each test starts from a fresh save, so no unlock or setting from an earlier test
            // leaks in.
            GameReset.NewSave();
        }

        [Fact]
        public void EnglishDevice_AnswersTheTextsOfAllThreeTables_AndFormatsCounts()
        {
            StringDB db = StringDB.instance;

            Assert.True(db.IsE());
            Assert.Equal("Paused", db.GetString("ID_PAUSED"));
            Assert.Equal("Twitter", db.GetString("ID_SOCIAL2"));
            Assert.Equal("Thanks for playing!", db.GetString("ID_CREDS_P8"));
            // The HUD formats the objective with the number of enemies.
            Assert.Equal("Destroy 3 enemies!", string.Format(db.GetString("ID_GOAL_EN2"), 3));
            Assert.Equal("Gold Standard", db.GetString("ID_ACH02"));
        }

        [Fact]
        public void MissingKeyOrLanguage_FallsBackToTheMarkedKey_GlobalStringsStayForEveryLanguage()
        {
            StringDB db = StringDB.instance;
            // An unknown key comes back marked with the language and its underscores turned to
            // hyphens: ID_NO_SUCH_TEXT gives (EN)ID-NO-SUCH-TEXT.
            Assert.Equal("(EN)ID-NO-SUCH-TEXT", db.GetString("ID_NO_SUCH_TEXT"));

            // French has no table of its own: its texts fall back, the global ones are still there.
            db.LangIndex = (int)LiftOff.Defs.LANG.FR;
            Assert.Equal("(FR)ID-PAUSED", db.GetString("ID_PAUSED"));
            // Global keys give the same text whatever the language.
            Assert.Equal("Facebook", db.GetString("ID_SOCIAL1"));

            // Japanese reads only the global table.
            db.LangIndex = (int)LiftOff.Defs.LANG.JA;
            Assert.Equal("(JA)ID-CREDS-P8", db.GetString("ID_CREDS_P8"));
            Assert.Equal("Facebook", db.GetString("ID_SOCIAL1"));

            // StringDB.instance is shared, so English is set back for the tests that follow.
            db.LangIndex = (int)LiftOff.Defs.LANG.EN;
            Assert.Equal("Paused", db.GetString("ID_PAUSED"));
        }
    }
}
