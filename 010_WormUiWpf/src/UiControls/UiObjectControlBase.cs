/*
 * Serves as the base for labeled editor controls whose value is picked from a set of database
 * objects. LoadDbObjects finds the target type from the template's Context and the current
 * DataContext. It then either reads a static property named by ItemsSource or runs a filtered,
 * ordered query, and it logs errors and returns null. ElipsisButtonClick runs that load under a
 * wait window and hands the set to a chooser window, which reports the pick through the caller's
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.UiControls
{
    public abstract class UiObjectControlBase : LabeledControl
    {
        protected UiObjectControlBase()
        {
        }

        protected UiObjectControlBase(UiControl uiObject, object obj) : base(uiObject, obj)
        {
            // ControlTemplate is read later: LoadDbObjects checks it for UiMultiObject, and
            // GetOrderByDbFieldName reads OrderBy when it is a UiObject.
            ControlTemplate = uiObject;
        }

        protected internal IDbSet LoadDbObjects(UiObjectBase uiObject)
        {
            var nestedPropType = UiControlCore.GetNestedPropertyType(uiObject.Context,
                UiHelper.GetGenericObjectType(DataContext), DataContext);
            if (nestedPropType == null)
            {
                return null;
            }

            var itemsSource = uiObject.ItemsSource;
            // A non-blank ItemsSource skips the database query, so Filter and OrderBy have no
            // effect for static sources.
            if (!string.IsNullOrWhiteSpace(itemsSource))
            {
                return LoadStaticSource(nestedPropType, itemsSource);
            }

            // A multi-object template bound to a generic collection such as List<Customer> must
            // query the element type, not the collection.
            if (ControlTemplate is UiMultiObject && nestedPropType.IsGenericType &&
                typeof(IEnumerable).IsAssignableFrom(nestedPropType))
            {
                nestedPropType = nestedPropType.GetGenericArguments().FirstOrDefault();
            }

            var filter = GetFilter(uiObject, nestedPropType);
            var orderByDbFieldName = GetOrderByDbFieldName(nestedPropType);
            try
            {
                return UiHelper.SelectDbObjects(nestedPropType.FullName, filter, null, orderByDbFieldName).Load();
            }
            catch (Exception exc)
            {
                Log.Add(new Result().AddError(
                            $"Ładowanie źródła UiObjectControl Binding:{uiObject.Binding}").AddError(exc),
                    true);

                return null;
            }
        }

        /// <summary>
        /// Maps the template's OrderBy, a CLR property name, to the database column name through
        /// the type's table adapter; a missing template, OrderBy, adapter or field yields null.
        /// </summary>
        private string GetOrderByDbFieldName(Type type)
        {
            var uiObject = ControlTemplate as UiObject;
            if (uiObject == null || string.IsNullOrEmpty(uiObject.OrderBy))
            {
                return null;
            }

            var fieldDef = Factory.GetTableAdapter(type)?.GetFieldDefByClrName(uiObject.OrderBy);
            if (fieldDef == null)
            {
                return null;
            }

            return fieldDef.DbName;
        }

        private string GetFilter(UiObjectBase uiObject, Type contextType)
        {
            // For IState types, (State=1) is appended, joined with AND when a filter already
            // exists. It is written back into uiObject.Filter, so the Contains check keeps
            // repeated loads from adding it twice.
            if (typeof(IState).IsAssignableFrom(contextType))
            {
                if (uiObject.Filter == null || !uiObject.Filter.Contains("(State=1)"))
                {
                    uiObject.Filter += $"{(!string.IsNullOrEmpty(uiObject.Filter) ? " AND " : " ")}" +
                                       "(State=1)";
                }
            }

            if (!string.IsNullOrEmpty(uiObject.Filter))
            {
                // Placeholders matched by FilterPropertiesRegex are replaced with values taken
                // from the current DataContext, so one template filter gives different conditions
                // per bound object.
                return UiUserControl.FilterPropertiesRegex
                    .Replace(uiObject.Filter, m => UiUserControl.PropertyNameToValue(m, DataContext, contextType));
            }

            return null;
        }

        protected void ElipsisButtonClick(UiObjectBase uiObject, PropertyInfo contextProperty,
            UiChoosenFormEventHandler chosenFormEventHandler, bool multiChoose = false)
        {
            if (uiObject.Context == null)
            {
                Log.Add("Nie można wczytać listy obiektów ponieważ właściwość 'Context' jest pusta.",
                    ResultMessageType.Error);
                return;
            }

            WaitWindow.BeginLongOperation("Trwa wczytywanie listy obiektów");
            var dbObjects = LoadDbObjects(uiObject);
            var form = new UiChooseWindow(ParentForm, dbObjects, null, multiChoose);
            var uiForm = ParentForm;
            if (uiForm != null)
            {
                form.Owner = uiForm;
            }

            form.ElementChoosed += chosenFormEventHandler;
            WaitWindow.EndLongOperation();
            // The dialog opens only when the window reports Succeed after construction; otherwise
            // the click ends once the wait window has closed.
            if (form.Succeed)
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Returns the value of a static IDbSet property. With a dotted name such as
        /// Ns.Catalog.Items, the type is resolved from Ns.Catalog and the property is Items. A
        /// single name is looked up on the given type, or on its element type if it is a generic
        /// collection. A missing property gives null.
        /// </summary>
        protected IDbSet LoadStaticSource(Type type, string itemsSourceProperty)
        {
            //splitowanie na okoliczności gdzie źródło to coś trójczłonowego typu: namespace.Class.Property 
            var typeSplit = itemsSourceProperty.Split('.');
            if (typeSplit.Length > 1)
            {
                type = TypeResolver.ResolveType(string.Join(".", typeSplit.Take(typeSplit.Length - 1)));
                itemsSourceProperty = typeSplit[typeSplit.Length - 1];
            }

            if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
            {
                type = type.GetGenericArguments().FirstOrDefault();
            }

            return type.GetProperty(itemsSourceProperty,
                    BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                ?.GetValue(null, null) as IDbSet;
        }

        /// <summary>
        /// Requires the inner control to be a BaseEdit, and keeps the editor waiting for valid
        /// input before the base setup runs.
        /// </summary>
        protected override void SetBaseProperties()
        {
            ((BaseEdit)_innerControl).InvalidValueBehavior = InvalidValueBehavior.WaitForValidValue;
            base.SetBaseProperties();
        }

        protected BaseEdit _baseEdit;
    }
}
