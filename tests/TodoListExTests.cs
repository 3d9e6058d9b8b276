/*
 * Runs the plug-in inside the host form with xUnit, which builds a new instance and form for each
 * test. Each form has a six-line, tab-indented list loaded. Toolbar clicks and command keys are
 * protected, so the tests reach them by reflection. The search tests open the panel with Ctrl+F,
 * set its text box and read back the selected tree node. Console output is captured so the
 * not-found message can be checked.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MyTodo.Plugins;
using Xunit;

namespace MyTodo.Tests
{
    public class TodoListExTests : IDisposable
    {
        private MainForm form;
        private string list = Path.GetTempFileName();
        private StringWriter log = new StringWriter();

        public TodoListExTests()
        {
            // The tabs give Shop > Milk > Oat milk, Shop > milky way and Home > bread. Searching
            // "milk" without regard to case matches Milk, Oat milk and milky way, in that tree
            // order.
            File.WriteAllText(list, "Shop\n\tMilk\n\t\tOat milk\n\tmilky way\nHome\n\tbread\n");
            MainController controller = new MainController();
            // The instance is not kept. The tests depend on its constructor having added toolbar
            // buttons and hotkeys to controller.MyForm.
            new TodoListEx(controller);
            form = controller.MyForm;
            form.OpenList(list);
            form.Show();
            // The output is redirected only after setup, so the log holds only what the test body
            // writes.
            Console.SetOut(log);
        }

        public void Dispose()
        {
            form.Dispose();
            File.Delete(list);
        }

        private void Click(int button)
        {
            // Calls the protected OnButtonClick so that ButtonClick is raised as it is for a real
            // click, without a window or a mouse message.
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form.toolbar, new object[] { new ToolBarButtonClickEventArgs(form.toolbar.Buttons[button]) });
        }

        private void Press(Keys keys)
        {
            // An empty Message is enough here: when keys match a registered hotkey, the override
            // calls the handler and never reads the message.
            typeof(MainForm).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { new Message(), keys });
        }

        private Control.ControlCollection Find(string text)
        {
            // Ctrl+F toggles the panel, so this opens it only because every test starts with it
            // closed. Control 0 is the tree view and control 1 is the panel. Setting Text on
            // control 1 of the panel, the text box, raises TextChanged as typing would.
            Press(Keys.Control | Keys.F);
            Control.ControlCollection panel = form.group_todos.Controls[1].Controls;
            panel[1].Text = text;
            return panel;
        }

        private string Selected
        {
            get { return form.tview.SelectedNode.Text; }
        }

        private void AssertPanel(bool open)
        {
            // With the panel open, the group box holds the tree view and the panel. Buttons[3] is
            // the search toggle, whose Pushed flag must follow the panel.
            Assert.Equal(open ? 2 : 1, form.group_todos.Controls.Count);
            Assert.Equal(open, form.toolbar.Buttons[3].Pushed);
        }

        [Fact]
        public void LoadingAddsASeparatorAndThreeButtonsWithTheirIcons()
        {
            // The separator is at index 0 and the three buttons follow, so button i uses image i -
            // 1, giving image indexes 0 to 2.
            Assert.Equal(4, form.toolbar.Buttons.Count);
            Assert.Equal(ToolBarButtonStyle.Separator, form.toolbar.Buttons[0].Style);
            Assert.Equal(3, form.toolbar.ImageList.Images.Count);
            for (int i = 1; i < 4; i++)
            {
                Assert.Equal(i - 1, form.toolbar.Buttons[i].ImageIndex);
            }
        }

        [Fact]
        public void CollapseAllAndExpandAllActOnTheWholeTree()
        {
            // Buttons[2] expands and Buttons[1] collapses. Checking a nested node shows that the
            // action reaches below the top level.
            Click(2);
            Assert.True(form.tview.Nodes[0].Nodes[0].IsExpanded);
            Assert.True(form.tview.Nodes[1].IsExpanded);
            Click(1);
            Assert.False(form.tview.Nodes[0].IsExpanded);
            Assert.False(form.tview.Nodes[0].Nodes[0].IsExpanded);
        }

        [Fact]
        public void ClosingTheListDisablesTheButtonsAndOpeningEnablesThem()
        {
            form.CloseList();
            for (int i = 1; i < 4; i++)
            {
                Assert.False(form.toolbar.Buttons[i].Enabled);
            }
            form.OpenList(list);
            for (int i = 1; i < 4; i++)
            {
                Assert.True(form.toolbar.Buttons[i].Enabled);
            }
        }

        [Fact]
        public void SearchButtonAndCtrlFOpenAndCloseThePanel()
        {
            Click(3);
            AssertPanel(true);
            Click(3);
            AssertPanel(false);
            Press(Keys.Control | Keys.F);
            AssertPanel(true);
            Press(Keys.Control | Keys.F);
            AssertPanel(false);
        }

        [Fact]
        public void TypingFocusesTheFirstMatchAndEnablesNextAndPrevious()
        {
            Control.ControlCollection panel = Find("MILK");
            Assert.Equal("Milk", Selected);
            Assert.True(panel[2].Enabled && panel[3].Enabled);
            // Clearing the text must disable both buttons, and "zzz" matches no item, so only the
            // log shows a result.
            panel[1].Text = "";
            Assert.False(panel[2].Enabled || panel[3].Enabled);
            panel[1].Text = "zzz";
            Assert.Contains("Item 'zzz' not found.", log.ToString());
        }

        [Fact]
        public void NextAndF3StepForwardAndWrapToTheFirstMatch()
        {
            // F3 is pressed here with no panel and no search text. The trace below only holds if
            // this press does not shift where the search starts.
            Press(Keys.F3);
            Control.ControlCollection panel = Find("milk");
            ((Button)panel[2]).PerformClick();
            Assert.Equal("Oat milk", Selected);
            Press(Keys.F3);
            Assert.Equal("milky way", Selected);
            ((Button)panel[2]).PerformClick();
            Assert.Equal("Milk", Selected);
        }

        [Fact]
        public void PreviousStepsBackAndWrapsToTheLastMatch()
        {
            Control.ControlCollection panel = Find("milk");
            ((Button)panel[3]).PerformClick();
            Assert.Equal("milky way", Selected);
            ((Button)panel[3]).PerformClick();
            Assert.Equal("Oat milk", Selected);
        }

        [Fact]
        public void ClosingTheListRemovesThePanelAndReleasesTheToggle()
        {
            Find("milk");
            // Closing the list while the panel is open must remove the panel and release the
            // toggle button.
            form.CloseList();
            AssertPanel(false);
        }

        [Fact]
        public void PreviousAfterASearchWithNoMatchFocusesNothingNew()
        {
            Control.ControlCollection panel = Find("milk");
            ((Button)panel[2]).PerformClick();
            panel[1].Text = "zzz";
            // The log is cleared so that the assertion sees the message written by Previous, not
            // the one written when "zzz" was typed.
            log.GetStringBuilder().Clear();
            ((Button)panel[3]).PerformClick();
            Assert.Equal("Oat milk", Selected);
            Assert.Contains("Item 'zzz' not found.", log.ToString());
        }
    }
}
