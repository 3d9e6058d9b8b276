using System;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

namespace MyTodo.Plugins
{
    public partial class TodoListEx : PluginBase
    {
        public override string Version
        {
            get { return "0.1"; }
        }

        private const Keys SearchKey = Keys.Control | Keys.F;
        private const Keys NextResultKey = Keys.F3;
        private ToolBarButton CollapseAll;
        private ToolBarButton ExpandAll;
        private ToolBarButton Search;
        private MainController Base;
        private Panel sPanel;
        private TextBox SearchBox;
        /// <summary>
        /// Zero-based position, in depth-first tree order, of the match to focus; next, previous
        /// and F3 move it, and new text resets it to 0.
        /// </summary>
        private int SearchIndex = 0;
        /// <summary>
        /// Filled during a search pass with the first match seen and the last match passed over,
        /// for use when the index wraps.
        /// </summary>
        private TodoItem FirstResult, LastResult;
        /// <summary>
        /// Set once a pass reaches the match at SearchIndex, and it stops the walk at every level
        /// of recursion.
        /// </summary>
        private bool Found = false;

        /// <summary>
        /// Icons are read by name from the executing assembly's resources and cast to Icon before
        /// going into the toolbar image list.
        /// </summary>
        private static ResourceManager rm =
            new ResourceManager("TodoListEx.Icons", Assembly.GetExecutingAssembly());

        public TodoListEx(MainController Base)
        {
            this.Base = Base;
            ToolBarButton tsep = new ToolBarButton();
            tsep.Style = ToolBarButtonStyle.Separator;
            Base.MyForm.toolbar.Buttons.Add(tsep);
            Base.MyForm.toolbar.ImageList.Images.Add((System.Drawing.Icon)rm.GetObject("CollapseAll.ico"));
            CollapseAll = new ToolBarButton();
            // The icon was added just before this button, so Count - 1 is its index; adding images
            // in another order would point buttons at the wrong picture.
            CollapseAll.ImageIndex = Base.MyForm.toolbar.ImageList.Images.Count - 1;
            // toolbar_ButtonClick switches on these Tag strings.
            CollapseAll.Tag = "c_all";
            CollapseAll.Enabled = true;
            CollapseAll.ToolTipText = "Collapse all";
            Base.MyForm.toolbar.Buttons.Add(CollapseAll);
            Base.MyForm.toolbar.ImageList.Images.Add((System.Drawing.Icon)rm.GetObject("ExpandAll.ico"));
            ExpandAll = new ToolBarButton();
            ExpandAll.ImageIndex = Base.MyForm.toolbar.ImageList.Images.Count - 1;
            ExpandAll.Tag = "e_all";
            ExpandAll.Enabled = true;
            ExpandAll.ToolTipText = "Expand all";
            Base.MyForm.toolbar.Buttons.Add(ExpandAll);
            Base.MyForm.toolbar.ImageList.Images.Add((System.Drawing.Icon)rm.GetObject("lens.ico"));
            Search = new ToolBarButton();
            Search.ImageIndex = Base.MyForm.toolbar.ImageList.Images.Count - 1;
            Search.Tag = "search";
            Search.Enabled = true;
            Search.Style = ToolBarButtonStyle.ToggleButton;
            Search.ToolTipText = "Search for todo items";
            Base.MyForm.toolbar.Buttons.Add(Search);
            Base.MyForm.ControlsCheck += new ControlsCheckEventHandler(MyForm_ControlsCheck);
            Base.MyForm.toolbar.ButtonClick += new ToolBarButtonClickEventHandler(toolbar_ButtonClick);
            // Both keys go to one handler, which tells them apart by the key it is passed.
            Base.MyForm.RegisterHotKey(SearchKey, new HotkeyPressed(OnHotKeyPressed));
            Base.MyForm.RegisterHotKey(NextResultKey, new HotkeyPressed(OnHotKeyPressed));
        }

        private void OnHotKeyPressed(Keys hotkey)
        {
            if (hotkey == SearchKey)
            {
                ToggleSearch();
            }
            // F3 does nothing while SearchBox is null; otherwise it advances to the next match.
            if (hotkey == NextResultKey && SearchBox != null)
            {
                SearchIndex++;
                SearchItem();
            }
        }

        private void MyForm_ControlsCheck(object sender, ControlsCheckEventArgs e)
        {
            if (e.ListOpened)
            {
                ExpandAll.Enabled = true;
                CollapseAll.Enabled = true;
                Search.Enabled = true;
            }
            else
            {
                ExpandAll.Enabled = false;
                CollapseAll.Enabled = false;
                Search.Enabled = false;
                // Closing the list also takes down an open search panel: it is removed from the
                // group before disposal, the field is cleared so later checks see no panel, and
                // the toggle button is released.
                if (sPanel != null)
                {
                    Base.MyForm.group_todos.Controls.Remove(sPanel);
                    sPanel.Dispose();
                    sPanel = null;
                    Search.Pushed = false;
                }
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Tags other than the three set in the constructor match no case and are ignored.
            switch ((string)e.Button.Tag)
            {
                case "c_all":
                    Base.MyForm.tview.CollapseAll();
                    break;
                case "e_all":
                    Base.MyForm.tview.ExpandAll();
                    break;
                case "search":
                    ToggleSearch();
                    break;
            }
        }

        private void SearchBox_TextChanged(object sender, EventArgs e)
        {
            // New text restarts at the first match, and the panel's controls at positions 2 and 3
            // are enabled only while there is text.
            SearchIndex = 0;
            if (SearchBox.Text.Length != 0)
            {
                SearchItem();
                sPanel.Controls[2].Enabled = true;
                sPanel.Controls[3].Enabled = true;
            }
            else
            {
                sPanel.Controls[2].Enabled = false;
                sPanel.Controls[3].Enabled = false;
            }
        }

        private void SearchItem()
        {
            // With an empty tree there is nothing to match, so the result fields are left as they
            // were.
            if (Base.MyForm.tview.Nodes.Count == 0)
            {
                return;
            }
            Found = false;
            FirstResult = null;
            LastResult = null;
            // Stepping back from the first match leaves SearchIndex at -1, and this branch wraps
            // it to the last match.
            if (SearchIndex < 0)
            {
                SearchIndex = int.MaxValue;
                // With SearchIndex at int.MaxValue no counter can equal it, so this pass counts
                // every match and leaves LastResult on the final one. The return value is that
                // match's zero-based index, so the pass below focuses it. With no matches it
                // returns -1 and LastResult stays null.
                SearchIndex = SearchNodes(Base.MyForm.tview.Nodes, -1);
                if (LastResult == null)
                {
                    Logger.Add("Item '" + SearchBox.Text + "' not found.");
                    return;
                }
                else
                {
                    RunningConfig.CurrentList.FocusItem(LastResult);
                }
            }
            // For example, with three matches, SearchIndex 1 focuses the second and returns 1;
            // after three steps forward SearchIndex is 3, the pass returns 2, so the index wraps
            // to 0 and FirstResult is focused.
            int i = SearchNodes(Base.MyForm.tview.Nodes, -1);
            if (i < SearchIndex)
            {
                SearchIndex = 0;
                if (FirstResult != null)
                {
                    if (!Found)
                    {
                        RunningConfig.CurrentList.FocusItem(FirstResult);
                    }
                }
                else
                {
                    Logger.Add("Item '" + SearchBox.Text + "' not found.");
                }
            }
        }

        /// <summary>
        /// Tests each node before its children. FoundItems starts at -1, so the first match gets
        /// index 0. The result is the last index counted, or the focused match's index when Found
        /// stops the walk, and -1 if nothing matched.
        /// </summary>
        private int SearchNodes(TreeNodeCollection nodes, int FoundItems)
        {
            TodoItem td;
            foreach (TreeNode node in nodes)
            {
                td = (TodoItem)node.Tag;
                if (td.Name.ToLower().IndexOf(SearchBox.Text.ToLower()) != -1)
                {
                    FoundItems++;
                    if (FirstResult == null)
                    {
                        FirstResult = td;
                    }
                    if (FoundItems == SearchIndex)
                    {
                        RunningConfig.CurrentList.FocusItem(td);
                        Found = true;
                        break;
                    }
                    else
                    {
                        LastResult = td;
                    }
                }
                // The count is passed through the recursion so numbering continues across
                // subtrees.
                FoundItems = SearchNodes(node.Nodes, FoundItems);
                if (Found)
                {
                    break;
                }
            }
            return FoundItems;
        }

        private void btn_next_Click(object sender, EventArgs e)
        {
            SearchIndex++;
            SearchItem();
        }

        private void b_prev_Click(object sender, EventArgs e)
        {
            // A result below zero is handled in SearchItem by jumping to the last match.
            SearchIndex--;
            SearchItem();
        }
    }
}
