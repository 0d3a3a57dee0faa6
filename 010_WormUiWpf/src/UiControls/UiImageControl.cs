/*
 * Shows an attachment as an image inside a labelled DevExpress ImageEdit. The attachment is read
 * and written by reflection through an optional Context path and the template's Binding. Reading
 * resolves the member path from DataContext. Writing stores the attachment either in an indexed
 * feature or in a property of the context object, saves that object, and then reloads the picture
 * through SetBindings. When the data cannot be decoded as an image, an icon chosen by file
 * extension is shown instead.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Worm.Attachments;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Helpers;
using DevExpress.Xpf.Editors;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiImageControl : LabeledControl
    {
        private ImageEdit _imageEdit;

        public UiImageControl(UiImage uiImage, object dataContext) 
            : base(uiImage, dataContext)
        {
            Content = CreateUiImage();
        }

        public UiImage UiImageTemplate => UiLabeledControl as UiImage;

        private string Binding => UiImageTemplate.Binding;

        #region Attachment

        internal Attachment Attachment
        {
            get
            {
                // The path is the Context path, a dot, and then Binding; for example, Context
                // "Owner" with Binding "Photo" gives "Owner.Photo", and an empty Context gives
                // just "Photo".
                var memberPath = (string.IsNullOrEmpty(UiImageTemplate.Context) ? "" : UiImageTemplate.Context + ".") + Binding;
                // When both parts are empty, DataContext itself is treated as the attachment.
                if (string.IsNullOrEmpty(memberPath))
                    return DataContext as Attachment;

                // Any exception raised while resolving the path is swallowed, and the image is
                // then treated as having no attachment.
                try
                {
                    return TypeHelper.GetMemberValue(DataContext, memberPath) as Attachment;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                // With no attachable context there is nowhere to store the value, so the
                // assignment is ignored.
                if (Context == null)
                    return;

                // A feature binding stores the value in the feature at the binding's index and
                // saves only that feature.
                if (Binding.IsFeatureBinding() && Context.IsFeaturedObject())
                {
                    if (Context is IFeaturable entity)
                    {
                        var feature = entity.Features[Binding.GetFeatureBindingIndex()]?.SetValue(value);
                        feature?.Save();
                    }
                }

                else
                {
                    // Otherwise the value goes to the context property named by Binding, and the
                    // whole context object is saved; a missing property leaves it unchanged.
                    PropertyInfo propertyInfo = Context.GetType().GetProperty(Binding);
                    if (propertyInfo != null)
                    {
                        propertyInfo.SetValue(Context, value, null);
                        Context.Save();
                    }
                }

                // The image is reloaded from the stored attachment after every assignment,
                // including one that stored nothing.
                SetBindings();
            }
        }

        public IAttachable Context
        {
            get
            {
                // An empty Context path means the DataContext itself must be the attachable
                // object.
                if (string.IsNullOrEmpty(UiImageTemplate.Context))
                    return DataContext as IAttachable;

                try
                {
                    return TypeHelper.GetMemberValue(DataContext, UiImageTemplate.Context) as IAttachable;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion

        private UIElement CreateUiImage()
        {
            _imageEdit = CreateUiControl<ImageEdit>(UiImageTemplate, DataContext);
            _imageEdit.ShowMenu = UiImageTemplate.ShowMenu;
            _imageEdit.ShowMenuMode = (DevExpress.Xpf.Editors.ShowMenuMode)UiImageTemplate.ShowMenuMode;

            // Clicking the editor always opens the load dialog, and images scale uniformly without
            // a border.
            _imageEdit.ShowLoadDialogOnClickMode = ShowLoadDialogOnClickMode.Always;
            _imageEdit.ShowBorder = false;
            _imageEdit.Stretch = Stretch.Uniform;
            _imageEdit.MenuTemplate = ResourceHelper.ImageEditMenuTemplate;

            // Without a binding the bare editor is returned, with no label, no double-click
            // handler and no image loaded.
            if (string.IsNullOrEmpty(UiImageTemplate.Binding))
                return _imageEdit;

            _imageEdit.MouseDoubleClick += ImageEditMouseDoubleClick;
            SetBindings();

            return GetLabeledElement(_imageEdit, UiImageTemplate);
        }


        private void ImageEditMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double-clicking opens the attachment's file, and any error is shown in a message
                // box instead of being thrown.
                Attachment.OpenFile();
            }
            catch (Exception exception)
            {
                UiMessageBox.Show(exception.Message, "", MessageBoxButton.OK, MessageBoxImage.Error, null, true);
            }
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);

            // A null argument keeps the editor's current DataContext.
            if (dataContext != null)
                _imageEdit.DataContext = dataContext;

            var attachment = Attachment;
            // With no attachment the extension is empty, so the fallback icon is "unknown".
            var source = SetImageSource(attachment == null ? "" : attachment.Extension, attachment);
            if (source != null)
            {
                // Capping the editor at the image's own size stops uniform stretching from
                // enlarging small pictures.
                _imageEdit.MaxHeight = source.Height;
                _imageEdit.MaxWidth = source.Width;
            }

            _imageEdit.BeginInit();
            // Clearing Source before assigning it makes the editor register a change even when the
            // same image object is set again.
            _imageEdit.Source = null;
            _imageEdit.Source = source;
            _imageEdit.EndInit();
        }

        private static ImageSource SetImageSource(string extension, Attachment attachment = null)
        {
            if (attachment != null)
            {
                // The attachment's bytes are tried as an image first, so the extension is used
                // only when they cannot be decoded.
                ImageSource imageSource = WpfProvider.ByteArrayToImage(attachment.Data);
                if (imageSource != null)
                    return imageSource;
            }

            if (!string.IsNullOrEmpty(extension))
                switch (extension.ToLower())
                {
                    case ".txt":
                    case ".doc":
                        return WpfProvider.GetResImage("text");
                    case ".exe":
                        return WpfProvider.GetResImage("exe");
                    case ".xls":
                    case ".csv":
                        return WpfProvider.GetResImage("sheet");
                    case ".pdf":
                        return WpfProvider.GetResImage("pdf");
                    case ".jpg":
                    case ".jpeg":
                    case ".png":
                    case ".bmp":
                        return WpfProvider.GetResImage("picture");
                }

            return WpfProvider.GetResImage("unknown");
        }
    }
}
