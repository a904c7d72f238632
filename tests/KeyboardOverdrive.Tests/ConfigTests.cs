using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KeyboardOverdrive;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Macros.Serialized;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class ConfigTests
    {
        private static string NewPath(string name)
        {
            return Path.Combine(Path.GetTempPath(), "ko-tests-" + Guid.NewGuid().ToString("N"), name);
        }

        private static StringSubstitution Substitution(string match, string replace)
        {
            return new StringSubstitution(match, replace, true, new Dictionary<string, string> { { "ScopeName", "<All Programs>" } });
        }

        [Fact]
        public void ArchiveKeepsEntriesAcrossReopenOnlyForItsKey()
        {
            string path = NewPath("StringSubstitution.mzip");
            SerialObjectArchive archive = new SerialObjectArchive(path, "key1");
            archive.SaveSerializedObject("btw", Substitution("btw", "by the way"));
            archive.CreateEmptyObject("Work");

            SerialObjectArchive reopened = new SerialObjectArchive(path, "key1");
            Assert.Equal(new[] { "Work", "btw" }, reopened.GetDirectory(""));
            StringSubstitution stored = (StringSubstitution)reopened.GetDeserializedObject("btw");
            Assert.Equal("by the way", stored.ReplaceText);
            Assert.Equal("<All Programs>", stored.Properties["ScopeName"]);
            Assert.Null(reopened.GetDeserializedObject("Work"));
            Assert.Null(reopened.GetDeserializedObject("missing"));

            SerialObjectArchive otherKey = new SerialObjectArchive(path, "key2");
            Assert.Empty(otherKey.GetDirectory(""));
            Assert.Null(otherKey.GetDeserializedObject("btw"));

            // cut short, or held open by another program, the file is an error, not an empty archive
            for (int i = 0; i < 4; i++)
            {
                archive.SaveSerializedObject("long" + i, Substitution("long" + i, string.Concat(Enumerable.Range(0, 100).Select(n => Guid.NewGuid()))));
            }
            byte[] whole = File.ReadAllBytes(path);
            File.WriteAllBytes(path, whole.Take(whole.Length / 2).ToArray());
            Assert.ThrowsAny<IOException>(() => new SerialObjectArchive(path, "key1"));
            File.WriteAllBytes(path, whole);
            using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.ThrowsAny<IOException>(() => new SerialObjectArchive(path, "key1"));
            }
            Assert.Equal(6, new SerialObjectArchive(path, "key1").GetDirectory("").Length);
        }

        [Fact]
        public void ArchiveRaisesRenameBeforeTheUpdateOfTheRenamedEntry()
        {
            SerialObjectArchive archive = new SerialObjectArchive(NewPath("Remapping.mzip"), "key");
            archive.SaveSerializedObject("old", Substitution("old", "x"));
            List<string> events = new List<string>();
            archive.FileRename += (s, a) => events.Add("rename " + a.Text);
            archive.FileAddOrUpdate += (s, a) => events.Add("update " + a.Text);

            archive.RenameFile("old", "new");
            archive.SaveSerializedObject("new", Substitution("new", "x"));

            Assert.Equal(new[] { "rename old", "update new" }, events);
            Assert.Equal(new[] { "new" }, archive.GetDirectory(""));
        }

        [Fact]
        public void ArchiveDeleteLetsHandlersReadTheEntryThenForgetsIt()
        {
            string path = NewPath("Scopes.mzip");
            SerialObjectArchive archive = new SerialObjectArchive(path, "key");
            archive.SaveSerializedObject("btw", Substitution("btw", "by the way"));
            object seen = null;
            string[] listed = null;
            archive.FileDeleted += (s, a) => { seen = archive.GetDeserializedObject(a.Text); listed = archive.GetDirectory(""); };

            archive.DeleteObject("btw");
            archive.DeleteObject("never-there");

            Assert.Equal("by the way", ((StringSubstitution)seen).ReplaceText);
            Assert.Empty(listed);
            Assert.Null(archive.GetDeserializedObject("btw"));
            Assert.Empty(new SerialObjectArchive(path, "key").GetDirectory(""));
        }

        [Fact]
        public void IniFileRoundTripAndDefaults()
        {
            string path = NewPath("KeyboardOverdrive.ini");
            IniConfigFile ini = new IniConfigFile(path);
            ini.Load();
            Assert.Equal("", ini.GetString("Settings", "StringCaptureHotKey"));
            Assert.False(ini.GetBoolean("Settings", "DisableStickyKeys"));

            ini.Set("Settings", "DisableStickyKeys", true);
            ini.Set("Settings", "StringCaptureHotKey", "Ctrl-Alt-Q");
            ini.Set("ScriptLinks", "Link1", "Env\\a=b.lua");
            ini.Save();

            IniConfigFile reread = new IniConfigFile(path);
            reread.Load();
            Assert.True(reread.GetBoolean("Settings", "DisableStickyKeys"));
            Assert.Equal("Ctrl-Alt-Q", reread.GetString("Settings", "StringCaptureHotKey"));
            Assert.Equal("Env\\a=b.lua", reread.GetString("ScriptLinks", "Link1"));
            Assert.False(reread.GetBoolean("Settings", "StringCaptureHotKey"));
        }
    }
}
