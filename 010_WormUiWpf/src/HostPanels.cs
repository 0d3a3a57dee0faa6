/*
 * Flags enum of host panels that gives each panel its own bit, so panels can be combined.
 */
using System;

namespace Worm.Ui.Wpf
{
    [Flags]
    public enum HostPanels
    {
        None = 0,
        Setting = 1,
        Log = 2,
        Navigation = 4,
        Attachment = 8,
        Feature = 16,
        ToolBox = 32,
        Messenger = 64,
        /// <summary>
        /// Base is 1|2|4 = 7 and Object is 8|16 = 24; All adds 32 and 64, giving 127.
        /// </summary>
        Base = Setting | Log | Navigation,
        Object = Attachment | Feature,
        All = Base | Object | ToolBox | Messenger
    }
}
