using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using MelviLix.Helpers;
using MelviLix.Helpers.Help;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Helpers.Translations;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Translations;
using Xunit;

namespace NORSAVAN.Tests;

[Serializable]
[NodeInfo(DisplayName = "Room", Parents = "NORSAVAN.Tests.NmFolder, NORSAVAN.Tests")]
public class HtRoom : NodeBase
{
    [NodeSetting(Translate = true)] public string Title { get; set; } = "";
}

public class HelpTranslationTests
{
    public HelpTranslationTests() => TestCatalogue.Load();

    // The help page of a catalogued node type.
    [Fact]
    public void HelpPageShowsSettingsVisibleValuesAndTaskFunctions()
    {
        string html = HelpGenerator.GenerateHelpString(NamespaceBrowser.GetNodeTypeInfo(TestCatalogue.TypeOf<NmLamp>()));

        Assert.StartsWith("<html><head>", html);
        Assert.Contains("<style type=\"text/css\">", html);
        Assert.Contains("<h1>Lamp</h1><p>Dimmable lamp</p>", html);
        Assert.Contains("<tr><td>Group address</td><td>Bus address</tr>", html);
        Assert.Contains("<tr><td>Level</td>", html);
        Assert.Contains("<td>Toggle it</td><td>Switches the lamp</td>", html);
        Assert.DoesNotContain("<td>Raw</td>", html); // hidden value
        Assert.DoesNotContain("<td>Add</td>", html); // hidden function
    }

    [Fact]
    public void BracketWrapperMarksTextsOnceAndNodeJsonCarriesTheMark()
    {
        Assert.Equal("[[Kitchen]]", TranslationBracketWrapperHelper.Wrap("Kitchen"));
        Assert.Equal("[[Kitchen]]", TranslationBracketWrapperHelper.Wrap("[[Kitchen]]"));
        Assert.Equal("[[Kitchen::Küche]]", TranslationBracketWrapperHelper.Wrap("Kitchen", "Küche"));
        Assert.Equal("Kitchen", TranslationBracketWrapperHelper.Unwrap("[[Kitchen::Küche]]"));
        Assert.Equal(new[] { "  ", "a::b", "[[Kitchen" }, new[] { TranslationBracketWrapperHelper.Wrap("  "), TranslationBracketWrapperHelper.Wrap("a::b"), TranslationBracketWrapperHelper.Unwrap("[[Kitchen") });

        var host = new NodeHost { Name = "Room", NodeObject = new HtRoom { Title = "Kitchen" } };
        string json = NorsavanSerializer.Serialize(host);
        Assert.Contains("\"Title\":\"[[Kitchen]]\"", json);
        Assert.Equal("Kitchen", ((HtRoom)NorsavanSerializer.Deserialize<NodeHost>(json).NodeObject).Title);
    }

    [Fact]
    public void TranslationTablesHoldTheirOwnTextsAndFallBackToEnglish()
    {
        var manager = new ResourceManager("NORSAVAN.Tests.TranslationSample", typeof(HelpTranslationTests).Assembly);

        var tables = AssemblyTranslationsHelper.GetTranslations(manager, new[] { CultureInfo.GetCultureInfo("en"), CultureInfo.GetCultureInfo("de") });

        TranslationTable en = tables.Single(t => t.Language == "en"), de = tables.Single(t => t.Language == "de");
        Assert.Equal(new[] { "Hall", "Kitchen" }, en.Items.Select(i => i.Name));
        Assert.Equal(new[] { "Kitchen" }, de.Items.Select(i => i.Name));
        Assert.Equal(new[] { "Küche", "Hall", "Attic" }, new[] { "Kitchen", "Hall", "Attic" }.Select(n => de.Translate(n, en)));
        Assert.Equal("Küche", manager.GetString("Kitchen", CultureInfo.GetCultureInfo("de"))); // the manager still reads its sets

        // The catalogue's tables (NORSAVANTranslations): a language without a table gets the English texts.
        Assert.Equal("Import", NamespaceBrowser.GetTranslations(CultureInfo.GetCultureInfo("fr"))["Import"]);
    }

    [Fact]
    public void TranslationDataAcceptsOnlyTheCataloguesLanguages()
    {
        var data = new TranslationData("Kitchen") { ["en"] = "Kitchen area" };

        Assert.Equal("Kitchen area", data["en"]);
        Assert.True(data.HasTranslation("en"));
        Assert.Equal("Language code 'zz' is not supported.", Assert.Throws<ArgumentException>(() => data["zz"] = "x").Message.Split('\n')[0].Trim());
        Assert.False(data.TrySetTranslation("zz", "x"));
        var (valid, unsupported) = TranslationData.ValidateLanguageCodes(new[] { "en", "zz" });
        Assert.False(valid);
        Assert.Equal(new[] { "zz" }, unsupported);
        data.Translations["old"] = "gone";
        data.CleanUpUnusedLanguages(new[] { "en" });
        Assert.Equal(new[] { "en" }, data.Translations.Keys);
    }
}

[Collection("ServerInstance")]
public class HelpTranslationServerTests
{
    public HelpTranslationServerTests() => TestCatalogue.Load();

    [Fact]
    public void ConfigurationTranslatorReadsTheTranslationsNodeOfTheController()
    {
        var translations = new NORSAVANGeneral.Translations
        {
            AddedLanguages = new List<string> { "en" },
            TranslationDataList = new List<TranslationData> { new("Kitchen") { ["en"] = "Kitchen area" }, new("Hall") },
        };
        var root = new NodeHost { Name = "", NodeObject = new NORSAVANGeneral.Building() };
        NodeModelTests.Add(root, "Translations", translations);
        using var server = new RecordingServer { Configuration = root };

        Assert.Equal(new[] { "Kitchen area", "Hall", "Attic" }, new[] { "Kitchen", "Hall", "Attic" }.Select(k => ConfigurationTranslator.GetTranslation(k, CultureInfo.GetCultureInfo("en-GB"))));
        Assert.Equal(new Dictionary<string, string> { ["Kitchen"] = "Kitchen area", ["Hall"] = "Hall" }, ConfigurationTranslator.GetTranslations(CultureInfo.GetCultureInfo("en")));
        Assert.Empty(ConfigurationTranslator.GetTranslations(CultureInfo.GetCultureInfo("fr"))); // language not added
    }
}
