/*
 * A read-only description of one popup row: a name, the actions offered on it, and an optional
 * template that replaces the default row layout.
 */
using System.Collections.Generic;
using System.Windows;

namespace Worm.Ui.Wpf.UiControls
{
    public sealed class RowElement
    {
        public readonly string Name;
        public readonly IEnumerable<ActionEx> Actions;
        public readonly DataTemplate RowTemplate;
        public RowElement(string name, IEnumerable<ActionEx> actions, DataTemplate rowTemplate = null)
        {
            Name = name;
            Actions = actions;
            RowTemplate = rowTemplate;
        }
    }
}
