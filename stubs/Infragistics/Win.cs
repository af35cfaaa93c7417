// Stand-in for Infragistics.Win: the appearance, value list and UI element types that FinLib's grids use,
// written from FinLib's calls on the WinForms controls that Mono has.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum HAlign { Default, Left, Center, Right }

    public class Appearance
    {
        public Color BackColor = Color.Empty;
        public Color ForeColor = Color.Empty;
        public HAlign TextHAlign = HAlign.Default;
    }

    public class ValueListItem
    {
        public object DataValue;
        public string DisplayText;
    }

    public class ValueListItemsCollection : List<ValueListItem>
    {
        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem { DataValue = dataValue, DisplayText = displayText };
            base.Add(item);
            return item;
        }
    }

    public class ValueList
    {
        public ValueListItemsCollection ValueListItems = new ValueListItemsCollection();

        // The text shown for a value, or null when no item holds it.
        public string TextOf(object value)
        {
            foreach (ValueListItem item in ValueListItems)
                if (Equals(item.DataValue, value) || Equals(item.DataValue?.ToString(), value?.ToString()))
                    return item.DisplayText;
            return null;
        }
    }

    // An element of a control's surface; its context is what lies under it (a grid row, or nothing).
    public class UIElement
    {
        private readonly Func<Point, object> hitTest;
        private readonly object context;

        public UIElement(Func<Point, object> hitTest, object context)
        {
            this.hitTest = hitTest;
            this.context = context;
        }

        public UIElement ElementFromPoint(Point point)
        {
            return new UIElement(hitTest, hitTest(point));
        }

        public object GetContext(Type type)
        {
            return context != null && type.IsInstanceOfType(context) ? context : null;
        }
    }
}
