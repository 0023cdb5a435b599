/*
 * Checks the two JSON stores in-process. The parser's getters are expected to fall back to false,
 * 0, an empty string or null for absent keys and out-of-range indices, and its setters change the
 * parsed object in place. Config is expected to create its file with defaults, read back what Save
 * wrote, and return to the defaults after Reset.
 */
using System;
using System.IO;
using System.Net.Json;
using Xunit;

// The JSON stores the programs read their settings through: MHJsonParser over System.Net.Json,
// and the cabinet's settings file (Config).
[Collection("in-process engine")]
public class JsonStoreTests
{
    /// <summary>
    /// A shared singleton instance, so every test in the class uses the same parser object.
    /// </summary>
    readonly MHJsonParser parser = SingletonA<MHJsonParser>.Instance;

    [Fact]
    public void Parser_gives_false_zero_empty_and_null_for_what_is_missing()
    {
        JsonObject json = parser.parse("{\"b\":true,\"n\":7,\"s\":\"x\",\"a\":[3,4]}");
        Assert.False(parser.GetBoolValue(json, "nope"));
        Assert.Equal(0, parser.GetIntegerValue(json, "nope"));
        Assert.Equal("", parser.GetStringValue(json, "nope"));
        Assert.Null(parser.GetJsonObject(json, "nope"));
        // Index 2 is past the end of the two-element array [3,4], so null is expected, just as for
        // a null array.
        Assert.Null(parser.GetArrayValue(parser.GetJsonObject(json, "a"), 2));
        Assert.Null(parser.GetArrayValue(null, 0));
        Assert.True(parser.GetBoolValue(json, "b"));
        Assert.Equal(7, parser.GetIntegerValue(json, "n"));
        // Array elements come back as text: element 1 of [3,4] reads as "4".
        Assert.Equal("4", parser.GetArrayValue(parser.GetJsonObject(json, "a"), 1));
    }

    [Fact]
    public void Parser_sets_values_in_place_and_the_text_reads_back()
    {
        JsonObject json = parser.parse("{\"n\":7,\"a\":[3,4]}");
        parser.SetObjectValue(json, "n", "eight");
        parser.SetObjectValue(json, "t", true);
        parser.SetArrayValue(parser.GetJsonObject(json, "a"), 0, 9);
        JsonObject again = parser.parse(json.ToString());
        // The expected order shows that the replaced key n keeps its place, the new key t is
        // appended at the end, and element 0 of a now holds 9.
        Assert.Equal("{\"n\":\"eight\",\"a\":[9,4],\"t\":true}", again.ToString());
    }

    [Fact]
    public void Config_is_made_with_defaults_keeps_what_is_saved_and_resets()
    {
        // A fresh directory on each run means Load starts with no file and must write the defaults
        // itself.
        string dir = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string old = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(dir);
        try
        {
            Config config = SingletonA<Config>.Instance;
            config.Load();
            string file = "C:/FentaDor/Fentador/Launcher/Output/config.json";
            // Load alone is expected to have created the file when none existed.
            Assert.True(File.Exists(file));
            Assert.Equal(100, config.GetValueInt("effectvolume"));
            Assert.Equal(32, config.GetValueInt("nMoSize"));
            config.SetObjectValue("effectvolume", 40);
            config.SetObjectValue("SB", true);
            config.Save();
            config.Load();
            Assert.Equal(40, config.GetValueInt("effectvolume"));
            Assert.True(config.GetValueBool("SB"));
            // After Reset and a reload, both the changed volume and the added SB key are back at
            // their defaults of 100 and false.
            config.Reset();
            config.Load();
            Assert.Equal(100, config.GetValueInt("effectvolume"));
            Assert.False(config.GetValueBool("SB"));
        }
        finally
        {
            Directory.SetCurrentDirectory(old);
        }
    }
}
