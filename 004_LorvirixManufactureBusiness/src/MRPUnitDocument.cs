/*
 * Adds document numbering fields to unit-scoped objects: a series code of up to 10 characters, a
 * sequential number within that series, and a numeration interval. Interval is stored in the
 * NumerationType column, which the DbField name maps. Each setter raises a change notification
 * without comparing the old value with the new one.
 */
using Hydra.Core;
using Worm;
using Worm.Attachments;

namespace Lorvirix.Manufacture.Business
{
    public abstract class MRPUnitDocument<T> : MRPUnitObject<T> where T : MRPUnitDocument<T>, new()
    {
        [DbField(10, FieldFlags.View)]
        public string Series
        {
            get => _series;
            set
            {
                _series = value;
                OnPropertyChanged(nameof(Series));
            }
        }
        private string _series;

        [DbField]
        public int SeriesNr
        {
            get => _seriesNr;
            set
            {
                _seriesNr = value;
                OnPropertyChanged(nameof(SeriesNr));
            }
        }
        private int _seriesNr;

        [DbField("NumerationType")]
        public DocumentNumeration Interval
        {
            get => _interval;
            set
            {
                _interval = value;
                OnPropertyChanged(nameof(Interval));
            }
        }
        private DocumentNumeration _interval;

    }
}
