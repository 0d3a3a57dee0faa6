/*
 * Sorts designer elements in reading order, row first, then column; elements that share both
 * compare as equal.
 */
using System.Collections.Generic;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Designer
{
    internal sealed class PositionComparer : IComparer<UiElement>
    {
        #region IComparer<UiElement> Members

        public int Compare(UiElement x, UiElement y)
        {
            // A null on either side compares equal to anything, a non-null element included.
            if (x == null || y == null)
                return 0;

            if (x.Row == y.Row)
            {
                if (x.Column != y.Column)
                {
                    return x.Column > y.Column ? 1 : -1;
                }
                return 0;
            }
            return x.Row > y.Row ? 1 : -1;
        }

        #endregion
    }
}
