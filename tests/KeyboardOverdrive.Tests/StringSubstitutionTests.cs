using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using KeyboardOverdrive.Common.Config;
using KeyboardOverdrive.Common.Controls;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Macros;
using KeyboardOverdrive.Macros.Serialized;
using KeyboardOverdrive.Panels;
using Xunit;

namespace KeyboardOverdrive.Tests
{
    [Collection("Program")]
    public class StringSubstitutionTests
    {
        private static Dictionary<string, string> Options(string names)
        {
            Dictionary<string, string> options = new Dictionary<string, string> { { "ScopeName", "<All Programs>" } };
            foreach (string name in new[] { "ExpandOnEnter", "ExpandOnSpace", "DeleteMatchText", "IgnoreCase", "UseClipboard" })
            {
                options.Add(name, names.Contains(name) ? "True" : "False");
            }
            return options;
        }

        private static string[] Typed(string text)
        {
            return text.Select(c => "send down '" + c + "'").ToArray();
        }

        private static string[] Sent(IEnumerable<string> log)
        {
            return log.Where(line => line.StartsWith("send down")).ToArray();
        }

        private static StringSubstitutionMacro Macro(string matchText)
        {
            return MacroManager.GetMacros(typeof(StringSubstitutionMacro)).Cast<StringSubstitutionMacro>().SingleOrDefault(m => m.MatchText == matchText);
        }

        [Fact]
        public void StoredSubstitutionExpandsWhatIsTyped()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                Configuration.StringSubstitutionConfigFile.SaveSerializedObject("btw", new StringSubstitution("btw", "by the way", true, Options("ExpandOnSpace DeleteMatchText IgnoreCase")));
                StandIn.TakeLog();
                StandIn.Press("B", "T", "W", "Space");

                string[] log = StandIn.TakeLog();
                Assert.Equal(new[] { "send down Back", "send down Back", "send down Back" }.Concat(Typed("by the way")).Concat(new[] { "send down Space" }), Sent(log));
                Assert.Contains("swallowed down Space", log);
                Configuration.StringSubstitutionConfigFile.DeleteObject("btw");
            });
        }

        [Fact]
        public void OptionsDecideWhenAndHowTheTextExpands()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                SerialObjectArchive archive = Configuration.StringSubstitutionConfigFile;
                archive.SaveSerializedObject("ty", new StringSubstitution("ty", "thank you", true, Options("ExpandOnEnter")));
                archive.SaveSerializedObject("np", new StringSubstitution("np", "no problem", true, Options("ExpandOnSpace UseClipboard DeleteMatchText")));
                archive.SaveSerializedObject("off", new StringSubstitution("off", "never", false, Options("ExpandOnSpace")));
                StandIn.TakeLog();

                StandIn.Press("T", "Y", "Space");
                Assert.Empty(Sent(StandIn.TakeLog()));
                StandIn.Feed("down LShiftKey");
                StandIn.Press("T", "Y");
                StandIn.Feed("up LShiftKey");
                StandIn.Press("Return");
                Assert.Empty(Sent(StandIn.TakeLog()));
                StandIn.Press("T", "Y", "Return");
                Assert.Equal(Typed("thank you").Concat(new[] { "send down Return" }), Sent(StandIn.TakeLog()));

                StandIn.Press("N", "P", "Space");
                Assert.Equal("no problem", Clipboard.GetText());
                Assert.Equal(new[] { "send down Back", "send down Back", "send down LControlKey", "send down V", "send down Space" }, Sent(StandIn.TakeLog()));

                StandIn.Press("O", "F", "F", "Space");
                Assert.Empty(Sent(StandIn.TakeLog()));

                foreach (string name in new[] { "ty", "np", "off" })
                {
                    archive.DeleteObject(name);
                }
            });
        }

        [Fact]
        public void RowsEditedInTheTabAreSavedRenamedAndDeletedWithTheirMacros()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                StringSubstitutionPanel panel = ApplicationContentPanel.StringSubstitutionPage;
                DataGridViewEx grid = panel.GridView;
                ApplicationContentPanel.Singleton.SelectStringReplaceTab();

                Edit(grid, 1, grid.NewRowIndex, "omw");
                Edit(grid, 2, RowOf(grid, "omw"), "on my way");
                Assert.Equal("on my way", ((StringSubstitution)Configuration.StringSubstitutionConfigFile.GetDeserializedObject("omw")).ReplaceText);
                Assert.NotNull(Macro("omw"));

                Edit(grid, 1, RowOf(grid, "omw"), "omw2");
                Assert.Null(Configuration.StringSubstitutionConfigFile.GetDeserializedObject("omw"));
                Assert.NotNull(Configuration.StringSubstitutionConfigFile.GetDeserializedObject("omw2"));
                Assert.Null(Macro("omw"));

                grid.ClearSelection();
                grid[1, RowOf(grid, "omw2")].Selected = true;
                grid.DeleteSelectedRows();
                Assert.Null(Configuration.StringSubstitutionConfigFile.GetDeserializedObject("omw2"));
                Assert.Null(Macro("omw2"));
            });
        }

        [Fact]
        public void TextCaptureHotKeyAddsTheSelectedTextUnderTheMatchTextAskedFor()
        {
            StandIn.Run(() =>
            {
                Assert.NotNull(StandIn.Program);
                Configuration.StringSubstitutionConfigFile.SaveSerializedObject("aka", new StringSubstitution("aka", "also known as", true, Options("")));
                ApplicationContentPanel.StringSubstitutionPage.LoadStringSubstitutions();
                Clipboard.SetText("Kind regards, Ann");
                StandIn.WhenOpen<TextDialog>(dialog => true, dialog =>
                {
                    dialog.Controls.OfType<TextBox>().Single().Text = "kr";
                    dialog.DialogResult = DialogResult.OK;
                });
                StandIn.TakeLog();

                StandIn.Feed("down LControlKey", "down LMenu");
                StandIn.Press("Z");
                StandIn.Feed("up LMenu", "up LControlKey");
                StandIn.Pump(600);

                Assert.Equal(new[] { "send down LControlKey", "send down C" }, Sent(StandIn.TakeLog()));
                Assert.Equal("Kind regards, Ann", ((StringSubstitution)Configuration.StringSubstitutionConfigFile.GetDeserializedObject("kr")).ReplaceText);

                // the added row has its options, so that the scope filter can tell it apart
                Configuration.ScopesConfigFile.CreateEmptyObject("Filtered");
                ToolStripComboBox filter = (ToolStripComboBox)typeof(StringSubstitutionPanel).GetField("toolStripComboBoxScopeFilter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ApplicationContentPanel.StringSubstitutionPage);
                filter.SelectedItem = "Filtered";
                Assert.DoesNotContain(ApplicationContentPanel.StringSubstitutionPage.GridView.Rows.Cast<DataGridViewRow>(), row => "kr".Equals(row.Cells[1].Value));
                filter.SelectedItem = "<All Programs>";
                Configuration.ScopesConfigFile.DeleteObject("Filtered");
                Configuration.StringSubstitutionConfigFile.DeleteObject("kr");
                Configuration.StringSubstitutionConfigFile.DeleteObject("aka");
            });
        }

        private static int RowOf(DataGridViewEx grid, string matchText)
        {
            return grid.Rows.Cast<DataGridViewRow>().Single(row => matchText.Equals(row.Cells[1].Value)).Index;
        }

        private static void Edit(DataGridViewEx grid, int column, int row, string text)
        {
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }
    }
}
