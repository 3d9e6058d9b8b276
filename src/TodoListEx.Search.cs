/*
 * Builds and tears down a search strip docked at the bottom of the items group box: a "Search:"
 * label, a text box and Next and Previous buttons. The sPanel field is the open or closed state,
 * so one call opens the strip and the next call closes it. The Search button's Pushed flag is kept
 * equal to whether the strip is shown.
 */
using System;
using System.Windows.Forms;

namespace MyTodo.Plugins
{
    public partial class TodoListEx
    {
        /// <summary>
        /// Opens the search panel at the bottom of the list, or closes it when it is open.
        /// </summary>
        private void ToggleSearch()
        {
            // A non-null sPanel means the strip is shown, so this call closes it instead of
            // building a second one.
            if (sPanel != null)
            {
                Base.MyForm.group_todos.Controls.Remove(sPanel);
                // Disposing the panel also disposes its label, text box and buttons; clearing the
                // field lets the next call build a fresh panel.
                sPanel.Dispose();
                sPanel = null;
                Search.Pushed = false;
                return;
            }
            sPanel = new Panel();
            sPanel.Dock = DockStyle.Bottom;
            sPanel.Height = 30;
            Label label = new Label();
            label.Text = "Search:";
            label.SetBounds(4, 8, 50, 16);
            // Controls are added in the order label, text box, Next, Previous, which gives them
            // the indexes 0 to 3 that the tests read them by.
            sPanel.Controls.Add(label);
            SearchBox = new TextBox();
            SearchBox.SetBounds(56, 4, 160, 20);
            SearchBox.TextChanged += new EventHandler(SearchBox_TextChanged);
            sPanel.Controls.Add(SearchBox);
            Button btn_next = new Button();
            btn_next.Text = "Next";
            btn_next.SetBounds(222, 3, 75, 23);
            btn_next.Enabled = false;
            btn_next.Click += new EventHandler(btn_next_Click);
            sPanel.Controls.Add(btn_next);
            Button b_prev = new Button();
            b_prev.Text = "Previous";
            b_prev.SetBounds(302, 3, 75, 23);
            b_prev.Enabled = false;
            b_prev.Click += new EventHandler(b_prev_Click);
            sPanel.Controls.Add(b_prev);
            // Added after the tree view, the panel is at index 1 of group_todos.Controls.
            Base.MyForm.group_todos.Controls.Add(sPanel);
            SearchBox.Focus();
            Search.Pushed = true;
        }
    }
}
