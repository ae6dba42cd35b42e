using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace VELLATIA.Android.UILogic
{
    /// <summary>
    /// A list dialog. Action shows the items under the title, and a tap on an item closes the
    /// dialog and runs the callback with the item's index. The footer, when named, is the dialog's
    /// button and runs its own handler.
    /// </summary>
    public class DialogListAction
    {
        /// <summary>
        /// A list entry with a second line; Image is a Resource.Drawable id.
        /// </summary>
        public class TitleDescriptionImageListItem
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public int Image { get; set; }
        }

        private readonly Activity _activity;
        private readonly string _title;
        private readonly string[] _items;
        private readonly Action<int> _itemCallback;
        private readonly string _footerName;
        private readonly EventHandler _footerCallback;

        public DialogListAction(Activity activity, string title, List<string> items, Action<int> callback)
        {
            _activity = activity;
            _title = title;
            _items = items.ToArray();
            _itemCallback = callback;
            Action = Show;
        }

        /// <summary>
        /// Each item shows its title, with the description on a second line when there is one.
        /// </summary>
        public DialogListAction(Activity activity, string title, List<TitleDescriptionImageListItem> items, Action<int> itemCallback, string footerName = null, EventHandler footerCallback = null)
            : this(activity, title, items.Select(item => string.IsNullOrEmpty(item.Description) ? item.Title : item.Title + "\n" + item.Description).ToList(), itemCallback)
        {
            _footerName = footerName;
            _footerCallback = footerCallback;
        }

        /// <summary>
        /// Shows the dialog; every call shows it again with the items given to the constructor.
        /// </summary>
        public Action Action { get; }

        private void Show()
        {
            var builder = new AlertDialog.Builder(_activity)
                .SetTitle(_title)
                .SetItems(_items, (sender, args) => _itemCallback(args.Which));

            if (_footerName != null)
            {
                builder.SetPositiveButton(_footerName, (sender, args) => _footerCallback?.Invoke(sender, args));
            }

            builder.Show();
        }
    }
}
