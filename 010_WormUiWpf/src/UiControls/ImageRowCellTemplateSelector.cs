/*
 * Builds a cell template that places a 16x16 icon left of the cell's editor. The column's Icon
 * holds a member name, and that member's value on the row object picks the image: first a file
 * named "<value>.png", then a resource. If any step yields nothing, the base selector's template
 * is used. The base template is also used when the cell value is not a DateTime, string or bool.
 */
namespace Worm.Ui.Wpf.UiControls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;

    using Worm.Ui.Wpf.Controls;

    public class ImageRowCellTemplateSelector : CellTemplateSelector {
        public override DataTemplate SelectTemplate( object item, DependencyObject container ) {
            if ( !InitializeAndValidate( item, container ) ) {
                return base.SelectTemplate( item, container );
            }

            // Icon is a member name to read from the row, not the image itself.
            var cellValue = (( GridColumnEx )this._cell.Column).Icon;
            if ( string.IsNullOrEmpty( cellValue ) ) {
                return base.SelectTemplate( item, container );
            }

            var row = this._cell.RowData.Row;
            if ( row is null ) { return base.SelectTemplate( item, container ); }

            // Example: if the member's value is "Warning", the file "Warning.png" is tried, then
            // the resource "Warning".
            var iconType = TypeHelper.GetMemberValue( row, cellValue );
            if ( iconType is null ) { return base.SelectTemplate( item, container ); }


            var iconSource = WpfProvider.GetFileImage( $"{iconType}.png" ) ?? WpfProvider.GetResImage( iconType.ToString() );
            if ( iconSource == null ) {
                return base.SelectTemplate( item, container );
            }

            // A null value becomes "", so an empty cell counts as a string and still gets the icon
            // with a text editor.
            var val = this._cell.Value ?? "";
            var isDateTimeType = TypeHelper.Is<DateTime>( val.GetType() );
            var isStringType = val is string;
            var isBoolType = val is bool;
            if ( !isDateTimeType && !isStringType && !isBoolType ) {
                return base.SelectTemplate( item, container );
            }

            var elementType = GetElementType( isBoolType, isStringType, isDateTimeType );

            // The editor is read-only when the column is read-only or when the grid does not edit
            // inline.
            var isReadOnly = this._cell.Column.ReadOnly || !(( GridColumnEx )this._cell.Column).UiDataGridTemplate.EditInline;

            // The first grid column is sized to the icon and the second takes the remaining width
            // for the editor.
            var factory = CreateGridElement( GridLength.Auto, new GridLength( 1, GridUnitType.Star ) );
            factory.AppendChild( CreateImageElement( iconSource ) );
            factory.AppendChild( CreateFrameworkElement( elementType, isReadOnly ) );

            return new DataTemplate { VisualTree = factory };
        }

        private static FrameworkElementType GetElementType( bool isBoolType, bool isStringType, bool isDateTimeType ) {
            // Bool is tested first, then string, then DateTime; the caller has already ensured one
            // of them is true.
            if ( isBoolType ) {
                return FrameworkElementType.BoolType;
            }

            if ( isStringType ) {
                return FrameworkElementType.StringType;
            }

            if ( isDateTimeType ) {
                return FrameworkElementType.DataTimeType;
            }

            return FrameworkElementType.Default;
        }

        private static FrameworkElementFactory CreateImageElement( BitmapSource iconSource ) {
            var imageFactory = new FrameworkElementFactory( typeof( Image ), "image" );
            imageFactory.SetValue( Image.SourceProperty, iconSource );
            imageFactory.SetValue( FrameworkElement.WidthProperty, 16.0 );
            imageFactory.SetValue( FrameworkElement.HeightProperty, 16.0 );
            // The 2-unit right margin separates the icon from the editor.
            imageFactory.SetValue( FrameworkElement.MarginProperty, new Thickness( 0, 0, 2, 0 ) );
            return imageFactory;
        }
    }
}
