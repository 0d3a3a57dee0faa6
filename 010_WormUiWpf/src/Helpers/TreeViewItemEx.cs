using Entity;
using System;
using System.Windows;
using Worm.Orm;
using Worm.Criteria.Joins;
using Worm.Orm.Dynamic;
using Worm.GenerationTools.Meta;
using Worm.Expressions;

namespace Worm.Ui.Wpf.Helpers
{
    /// <summary>
    /// Uses the plain EventArgs, so handlers get no drag data.
    /// </summary>
    public delegate void DragDropEvent(object sender, EventArgs args);

    /// <summary>
    /// Main is 0 and is the default value.
    /// </summary>
    public enum TreeViewItemType
    {
        Main,
        Definition,
        Item,
        Extended
    }
}
