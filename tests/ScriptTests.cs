/*
 * Tests the `Settings` and `Language` singletons directly against files in a temporary folder,
 * without the host. The tests change the current culture and restore it afterwards.
 */
using System.Globalization;
using System.IO;
using Xunit;

public class ScriptTests
{
    /// <summary>
    /// Each test instance gets its own new folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;


    [Fact]
    public void SettingsWriteSystemDefaultsAndReadThemBack()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        string path = Path.Combine(folder, "settings.txt");
        Settings settings = Settings.GetInstance();
        settings.Initialize(path);
        settings.LoadFromFile();
        // Under de-DE the defaults are written with 0 as the language on the first line.
        Assert.Equal("0\n1\n1", File.ReadAllText(path));

        File.WriteAllText(path, "1\n0\n1");
        settings.LoadFromFile();
        Assert.Equal(1, settings.GetLanguage());

        // Only the first line changes to 0; the other two keep the loaded 0 and 1.
        settings.SetLanguage("German");
        settings.SaveToFile();
        Assert.Equal("0\n0\n1", File.ReadAllText(path));
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }


    [Fact]
    public void LanguageLoadsFromResourcesAndFromFolder()
    {
        Language language = Language.GetInstance();
        language.LoadLanguage("de");
        Assert.Equal("Optionen", language.GetString("options"));
        // Lower- and upper-case codes both load the built-in texts.
        language.LoadLanguage("EN");
        Assert.Equal("Back", language.GetString("optionsback"));
        Assert.Equal("Shield", language.GetString("upgradethree"));

        File.WriteAllText(Path.Combine(folder, "en.txt"), "A\nB");
        language.Initialize(folder);
        // After `Initialize`, index 1 reads en.txt from the folder, and dark is its second line.
        language.LoadLanguage(1);
        Assert.Equal("B", language.GetString("dark"));

        File.WriteAllText(Path.Combine(folder, "de.txt"), "0\n1\n2\n3\n4\n5\n6\n7\n8\n9\n10\n11\n12\n13\n");
        language.LoadLanguage(0);
        // Index 0 reads de.txt, and upgradethree is its fourteenth line.
        Assert.Equal("13", language.GetString("upgradethree"));
    }
}
