/*
 * Wraps one property of a type, paired with either a user or a role, as a row for a WPF permission
 * designer, exposing a display colour, font weight, name and rights. The chained constructors
 * always store the type and property name, and the user or role overloads add the principal.
 * IsUser chooses the user branch whenever a user was given. The rights are read and written
 * through PropertyPermission, so the row keeps no rights of its own.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Designer
{
    public class PropertyPermissionItem
    {
        private readonly string _propertyName;
        /// <summary>
        /// Set only by the user constructor; when it is null, members use _role instead.
        /// </summary>
        private readonly IUser _user;
        private readonly Role _role;
        private readonly Type _objectType;


        public PropertyPermissionItem(Type objectType, string propertyName)
        {
            _objectType = objectType;
            _propertyName = propertyName;
        }


        public PropertyPermissionItem(Type objectType, string propertyName,
            IUser user)
            : this(objectType, propertyName)
        {
            _user = user;
        }


        public PropertyPermissionItem(Type objectType, string propertyName,
            Role role
        )
            : this(objectType, propertyName)
        {
            _role = role;
        }


        public SolidColorBrush ItemColor
        {
            get
            {
                // A user row that has its own permission entry is drawn dark green, and every
                // other row dark blue.
                if (IsUserPermission)
                    return new SolidColorBrush(System.Windows.Media.Colors.DarkGreen);

                return new SolidColorBrush(System.Windows.Media.Colors.DarkBlue);
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                // Bold follows the same check as ItemColor.
                if (IsUserPermission)
                    return FontWeights.Bold;

                return FontWeights.Normal;
            }
        }


        public bool IsUserPermission
        {
            get
            {
                // The lookup passes a null role, so it is made for the user alone.
                return IsUser &&
                       PropertyPermission.Get(_objectType, _propertyName, _user, null) != null;
            }
        }


        public bool IsUser 
        { get { return _user != null; } }


        public string Name
        {
            get
            {
                return (IsUser) ? _user.LoginName : _role.Name;
            }
        }


        public PropertyRights Rights
        {
            get
            {
                // The user value is aggregated with a final false argument, where RoleRights
                // passes true.
                if (IsUser)
                    return PropertyPermission.AggregateRights(_objectType, _propertyName, _user, false);

                // For a role row _user is null here, so the lookup uses the role, and a missing
                // entry reads as None.
                return
                    (PropertyPermission.Get(_objectType, _propertyName, _user, _role)?.Rights ??
                    PropertyRights.None);
            }
            set
            {
                if (IsUser)
                {
                    // The write goes to the same principal the getter reads from.
                    PropertyPermission.Set(_objectType, _propertyName, value, _user);
                }
                else
                {
                    PropertyPermission.Set(_objectType, _propertyName, value, _role);
                }
            }
        }


        public PropertyRights RoleRights
        {
            get
            {
                // Role rows always report None.
                if (_user == null)
                    return PropertyRights.None;

                return PropertyPermission.AggregateRights(_objectType, _propertyName, _user, true);
            }
        }
    }
}
