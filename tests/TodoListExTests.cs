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

        public TodoListExTests()
        {
            File.WriteAllText(list, "Shop\n\tMilk\n\t\tOat milk\nHome\n\tmilky way\n");
            MainController controller = new MainController();
            new TodoListEx(controller);
            form = controller.MyForm;
            form.OpenList(list);
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            File.Delete(list);
        }

        private void Click(int button)
        {
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form.toolbar, new object[] { new ToolBarButtonClickEventArgs(form.toolbar.Buttons[button]) });
        }

        [Fact]
        public void LoadingAddsASeparatorAndThreeButtonsWithTheirIcons()
        {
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
    }
}
