/*
 * Describes a field by its column template and the .NET type of its data.
 */
using System;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Controls
{
    public interface IField
    {
        UiColumnBase FieldTemplate { get; }
        Type DataType { get; }
    }
}
