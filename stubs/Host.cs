// A plain stand-in for the host program, the to-do list program that loads this plug-in. It is no
// part of the plug-in: it holds only what the plug-in calls and what it takes to load the plug-in
// and show a list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MyTodo.Plugins
{
    public abstract class PluginBase
    {
        public abstract string Version { get; }
    }
}

namespace MyTodo
{
    public delegate void HotkeyPressed(Keys hotkey);

    public delegate void ControlsCheckEventHandler(object sender, ControlsCheckEventArgs e);

    public class ControlsCheckEventArgs : EventArgs
    {
        public bool ListOpened;
    }

    public class TodoItem
    {
        public string Name;
        public TreeNode Node;
    }

    public class TodoList
    {
        public void FocusItem(TodoItem item)
        {
            item.Node.TreeView.SelectedNode = item.Node;
        }
    }

    public static class RunningConfig
    {
        public static TodoList CurrentList;
    }

    public static class Logger
    {
        public static void Add(string line)
        {
            Console.WriteLine(line);
        }
    }

    public class MainController
    {
        public MainForm MyForm = new MainForm();

        [STAThread]
        public static void Main(string[] args)
        {
            MainController controller = new MainController();
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                {
                    if (type.IsSubclassOf(typeof(Plugins.PluginBase)) && !type.IsAbstract)
                    {
                        Plugins.PluginBase plugin = (Plugins.PluginBase)Activator.CreateInstance(type, controller);
                        Logger.Add(type.Name + " " + plugin.Version);
                    }
                }
            }
            if (args.Length > 0)
            {
                controller.MyForm.OpenList(args[0]);
            }
            else
            {
                controller.MyForm.CloseList();
            }
            Application.Run(controller.MyForm);
        }
    }

    public class MainForm : Form
    {
        public ToolBar toolbar = new ToolBar();
        public GroupBox group_todos = new GroupBox();
        public TreeView tview = new TreeView();
        public event ControlsCheckEventHandler ControlsCheck;
        private Dictionary<Keys, HotkeyPressed> hotkeys = new Dictionary<Keys, HotkeyPressed>();

        public MainForm()
        {
            Text = "To-do list";
            Width = 500;
            Height = 420;
            toolbar.ImageList = new ImageList();
            tview.Dock = DockStyle.Fill;
            tview.HideSelection = false;
            group_todos.Text = "Items";
            group_todos.Dock = DockStyle.Fill;
            group_todos.Controls.Add(tview);
            Controls.Add(group_todos);
            Controls.Add(toolbar);
            MenuItem list = new MenuItem("List");
            list.MenuItems.Add("Open...", new EventHandler(open_Click));
            list.MenuItems.Add("Close", new EventHandler(close_Click));
            Menu = new MainMenu(new MenuItem[] { list });
        }

        public void RegisterHotKey(Keys key, HotkeyPressed handler)
        {
            hotkeys[key] = handler;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            HotkeyPressed handler;
            if (hotkeys.TryGetValue(keyData, out handler))
            {
                handler(keyData);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        public void OpenList(string path)
        {
            tview.Nodes.Clear();
            List<TreeNodeCollection> levels = new List<TreeNodeCollection>();
            levels.Add(tview.Nodes);
            foreach (string line in File.ReadAllLines(path))
            {
                TodoItem item = new TodoItem();
                item.Name = line.TrimStart('\t');
                item.Node = new TreeNode(item.Name);
                item.Node.Tag = item;
                int depth = Math.Min(line.Length - item.Name.Length, levels.Count - 1);
                levels.RemoveRange(depth + 1, levels.Count - depth - 1);
                levels[depth].Add(item.Node);
                levels.Add(item.Node.Nodes);
            }
            RunningConfig.CurrentList = new TodoList();
            RaiseControlsCheck(true);
        }

        public void CloseList()
        {
            tview.Nodes.Clear();
            RunningConfig.CurrentList = null;
            RaiseControlsCheck(false);
        }

        private void RaiseControlsCheck(bool opened)
        {
            ControlsCheckEventArgs e = new ControlsCheckEventArgs();
            e.ListOpened = opened;
            if (ControlsCheck != null)
            {
                ControlsCheck(this, e);
            }
        }

        private void open_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                OpenList(dialog.FileName);
            }
        }

        private void close_Click(object sender, EventArgs e)
        {
            CloseList();
        }
    }
}
