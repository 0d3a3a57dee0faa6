/*
 * Wraps a dynamic record object, tracing each call to the debug output and turning every field
 * value into text before it is set.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Forte.Api;

namespace Hydra.Forte
{
    [HmType("BIORec", HmBase.None)]
    public class CIoRec : CHmObject
    {
        private static CultureInfo _cultureInfo;
        private static CultureInfo CultureInfo
        {
            get
            {
                if (_cultureInfo == null)
                {
                    // GetCultureInfo returns a read-only culture, so it is cloned before the group
                    // separator is cleared; numbers then use '.' for decimals and no grouping.
                    _cultureInfo = (CultureInfo)CultureInfo.GetCultureInfo("en-US").Clone();
                    _cultureInfo.NumberFormat.NumberGroupSeparator = "";
                }
                return _cultureInfo;
            }
        }

        public void BeginSection(string name)
        {
            Debug.WriteLine("BeginSec=" + name);
            _instance.BeginSection(name);
        }

        public void EndSection()
        {
            Debug.WriteLine("EndSec");
            _instance.EndSection();
        }

        public void SetField(string field, object value)
        {
            string convValue = "";
            // Dates keep only the day. An int 12345 becomes "12345" and a double 1234.5 becomes
            // "1234.5000". Any other type, or null, is sent as an empty string.
            switch (value)
            {
                case string s: convValue = s; break;
                case DateTime date: convValue = date.ToString("yyyy-MM-dd"); break;
                case int i: convValue = i.ToString("N0", CultureInfo); break;
                case double d: convValue = d.ToString("N4", CultureInfo); break;
                case decimal de: convValue = de.ToString("N4", CultureInfo); break;
            }
            Debug.WriteLine(field + "=" + convValue);
            _instance.SetField(field, convValue);
        }
    }
}
