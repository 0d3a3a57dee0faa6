/*
 * Contract for a control that manages unbound columns: it lists their names, adds a temporary
 * field or a named column built from an expression and type name, and opens an expression editor.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using System.Collections.Generic;
using System.Windows;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Designer;

namespace Worm.Ui.Wpf.Forms
{
    public interface IUnboundFildControl
    {
        IEnumerable<string> GetUnboundNames();

        DXFrameworkContentElement AddTempField();

        void AddNewUnboundColumn(string fieldHeader, string expression, string unboundTypeName);

        void RemoveTempField();

        /// <summary>
        /// When no column is passed, column is null.
        /// </summary>
        void ShowUnboundExpressionEditor(Window owner, DXFrameworkContentElement column = null);

        string GetTempFieldExpression();
    }
}
