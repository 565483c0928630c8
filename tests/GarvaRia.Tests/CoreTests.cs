/*
 * Tests the Core helpers directly. It covers phone-number formatting and extensions, region
 * checks, deserializing the phone worker's settings JSON, and finding and loading a CRM plugin
 * from the Plugins folder beside the test binaries.
 */
using System.Text.Json;
using GarvaRia.Core;
using GarvaRia.Core.DatabaseModels;
using Xunit;

namespace GarvaRia.Tests;

public class PhoneNumberUtilsTests
{
    [Fact]
    public void FormatNumber_MovesSuffixedAreaCodeAndDropsCountryPrefix()
    {
        Assert.Equal("2025550123", PhoneNumberUtils.FormatNumber("(202) 555-0123"));
        // The area code "(202)" written after the number is moved to the front and "+1" is
        // dropped. An empty number gives "" even with region "bad", so the empty case returns
        // before any region check.
        Assert.Equal("2025550123", PhoneNumberUtils.FormatNumber("+1 555-0123 (202)"));
        Assert.Equal("", PhoneNumberUtils.FormatNumber("", "bad"));
    }

    [Fact]
    public void Extension_IsFoundAndTrimmed()
    {
        var utils = new PhoneNumberUtils();
        Assert.Equal("45", utils.GetExtension("2025550123x45"));
        Assert.Equal("2025550123", utils.TrimExtensionAndExtensionPrefix("2025550123x45"));
        // For "x45", the extension is still found, and trimming leaves an empty string, which the
        // popup filter test relies on.
        Assert.Equal("45", utils.GetExtension("x45"));
        Assert.Equal("", utils.TrimExtensionAndExtensionPrefix("x45"));
        Assert.Null(utils.GetExtension("2025550123"));
    }

    [Fact]
    public void Region_BadLengthAndUnsupportedCodeThrow()
    {
        // A region must be two letters. Any other length throws ArgumentException, and an unknown
        // two-letter code gives false. FormatNumber throws for that same unknown code.
        Assert.Throws<ArgumentException>(() => PhoneNumberUtils.IsPhoneNumberRegionSupported("USA"));
        Assert.False(PhoneNumberUtils.IsPhoneNumberRegionSupported("ZZ"));
        Assert.Throws<ArgumentException>(() => PhoneNumberUtils.FormatNumber("2025550123", "ZZ"));
    }
}

public class PhoneWorkerSettingsTests
{
    [Fact]
    public void Root_ReadsEverySectionIncludingDottedKey()
    {
        var json = """
        {"PhoneSystemSettings":{"PhoneSystem":"sip","Username":"u","Password":"p","SIPServer":"s","WhiteLabelAtlasID":"w"},
         "PostgresSettings":{"ConnectionString":"cs","Schema":"public","CreationString":"c"},
         "CustomerInfo":{"Identifier":"acme","Location":"main"},
         "MQTT":{"ConnectionString":"broker","Username":"mu","Password":"mp"},
         "Logging":{"LogLevel":{"Default":"Information","Microsoft.Hosting.Lifetime":"Warning"}}}
        """;
        var root = JsonSerializer.Deserialize<GarvaRia.Core.settings.PhoneWorker.Root>(json);
        Assert.Equal("w", root.PhoneSystemSettings.WhiteLabelAtlasID);
        Assert.Equal("public", root.PostgresSettings.Schema);
        Assert.Equal("main", root.CustomerInfo.Location);
        Assert.Equal("mp", root.MQTT.Password);
        // The key "Microsoft.Hosting.Lifetime" contains dots, and the test checks that it lands in
        // MicrosoftHostingLifetime.
        Assert.Equal("Warning", root.Logging.LogLevel.MicrosoftHostingLifetime);
    }
}

public class CRMPluginManagerTests
{
    [Fact]
    public void LoadsNamedPluginAndFetchClientReachesIt()
    {
        // Relies on a plugin named StubCRM, with its plugin.json, under Plugins beside the test
        // assembly. A name that matches no plugin leaves CurrentPlugin null.
        Assert.Contains(CRMPluginManager.ListPlugins(), p => p.Name == "StubCRM");
        Assert.Null(new CRMPluginManager("Other").CurrentPlugin);

        var manager = new CRMPluginManager("StubCRM");
        manager.LoadPlugin();
        var output = new StringWriter();
        var stdout = Console.Out;
        // Console.Out is swapped to catch the stub plugin's output. It is restored in finally, so
        // a throwing call doesn't leave later writes going into the StringWriter.
        Console.SetOut(output);
        try
        {
            manager.CurrentPlugin.Instance.FetchClient(new PhoneClient { ClientId = "666", FirstName = "first", LastName = "last" });
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("666", output.ToString());
    }
}
