// Stand-in for the NativeUI menu library: a small working replacement with only the members that
// WorkingAvenger calls. The visible menu is driven by the game's frontend controls and written to the
// console, instead of drawn, when it opens or its selection or a list value changes.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public class UIMenuItem
    {
        internal UIMenu SubMenu;

        public UIMenuItem(string text) { Text = text; }

        public string Text { get; }

        internal virtual string Shown => Text;
    }

    public class UIMenuListItem : UIMenuItem
    {
        readonly List<object> items;

        public UIMenuListItem(string text, List<object> items, int index) : base(text)
        {
            this.items = items;
            Index = index;
        }

        public int Index { get; set; }

        internal void Move(int step) => Index = (Index + step + items.Count) % items.Count;

        internal override string Shown => Text + " < " + items[Index] + " >";
    }

    public class UIMenu
    {
        internal readonly List<UIMenuItem> Items = new List<UIMenuItem>();
        internal UIMenu Parent;
        internal int Selected;

        public UIMenu(string title, string subtitle)
        {
            Title = title;
            Subtitle = subtitle;
        }

        public string Title { get; }
        public string Subtitle { get; }
        public bool Visible { get; set; }

        public event ItemSelectEvent OnItemSelect;

        public void AddItem(UIMenuItem item) => Items.Add(item);

        internal void Select() => OnItemSelect?.Invoke(this, Items[Selected], Selected);

        public override string ToString() => "[" + Title + "] " + Subtitle + Environment.NewLine
            + string.Join(Environment.NewLine, Items.Select((item, i) => (i == Selected ? " > " : "   ") + item.Shown));
    }

    public class MenuPool
    {
        readonly List<UIMenu> menus = new List<UIMenu>();
        string shown;

        public void Add(UIMenu menu) => menus.Add(menu);

        /// <summary>Adds a menu, and an item to the parent that opens it.</summary>
        public UIMenu AddSubMenu(UIMenu parent, string text)
        {
            var menu = new UIMenu(parent.Title, text) { Parent = parent };
            parent.AddItem(new UIMenuItem(text) { SubMenu = menu });
            Add(menu);
            return menu;
        }

        /// <summary>
        /// Unlike NativeUI, nothing is drawn: only the first visible menu reacts, to the control in
        /// Host.Pressed, and it is printed when its text changes.
        /// </summary>
        public void ProcessMenus()
        {
            var menu = menus.FirstOrDefault(m => m.Visible);
            if (menu == null)
            {
                shown = null;
                return;
            }
            var item = menu.Items[menu.Selected];
            switch (Host.Pressed)
            {
                case Control.FrontendUp: menu.Selected = (menu.Selected + menu.Items.Count - 1) % menu.Items.Count; break;
                case Control.FrontendDown: menu.Selected = (menu.Selected + 1) % menu.Items.Count; break;
                case Control.FrontendLeft: (item as UIMenuListItem)?.Move(-1); break;
                case Control.FrontendRight: (item as UIMenuListItem)?.Move(1); break;
                case Control.FrontendAccept:
                    if (item.SubMenu == null) menu.Select();
                    else
                    {
                        menu.Visible = false;
                        item.SubMenu.Visible = true;
                    }
                    break;
                case Control.FrontendCancel:
                    menu.Visible = false;
                    if (menu.Parent != null) menu.Parent.Visible = true;
                    break;
            }
            var now = menus.FirstOrDefault(m => m.Visible)?.ToString();
            if (now != null && now != shown) Console.WriteLine(now);
            shown = now;
        }
    }
}
