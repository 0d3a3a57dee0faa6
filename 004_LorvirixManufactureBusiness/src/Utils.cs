/*
 * Converts durations between database time strings, decimal hours, REFA minutes per piece and
 * processes per hour. String inputs are parsed with TimeSpan.TryParse, and an unparsable value
 * becomes zero. Decimal hours are split into hours, minutes, seconds and milliseconds by
 * repeatedly taking the fractional part and rounding. Every conversion back to text goes through
 * TimeSpanToString.
 */
using System;
namespace Lorvirix.Manufacture.Business
{
    // Ujednolicenie konwersji czasów zarówno dla TimeSpana jak i wartości float(wykorzystywanych np. przy produkcji)
    public static class Utils
    {
        /// <summary>
        /// Divisors and multipliers shared by the conversions. MilisecondsPerMinute is also visible
        /// to the rest of the assembly.
        /// </summary>
        static Decimal HoursPerDay = 24m;
        static Decimal MinutesPerHour = 60m;
        static Decimal SecondsPerMinute = 60m;
        static Decimal MilisecondsPerSecond = 1000m;
        static Decimal SecondsPerHour = 3600m;
        internal static Decimal MilisecondsPerMinute = 60000m;
        static Decimal MilisecondsPerHour = 3600000m;

        public static TimeSpan TimeSpanFromString(string dataBaseTimeSpan)
        {
            // A failed parse leaves result at TimeSpan.Zero, so bad input silently yields zero.
            TimeSpan.TryParse(dataBaseTimeSpan, out TimeSpan result);
            return result;
        }
        public static Decimal DecimalFromString(string dataBaseTimeSpan)
        {
            if (string.IsNullOrEmpty(dataBaseTimeSpan))
                return 0;

            var timeSpan = TimeSpanFromString(dataBaseTimeSpan);

            // Decimal hours including days. For example, "1.02:30:00" gives 24 + 2 + 30/60 = 26.5.
            var returnedDecimal = Convert.ToDecimal(timeSpan.Days) * HoursPerDay
                                + Convert.ToDecimal(timeSpan.Hours)
                                + Convert.ToDecimal(timeSpan.Minutes) / MinutesPerHour
                                + Convert.ToDecimal(timeSpan.Seconds) / SecondsPerHour
                                + Convert.ToDecimal(timeSpan.Milliseconds) / MilisecondsPerHour;
            return returnedDecimal;
        }
        public static decimal StringToRefa(string dataBaseTimeSpan)
        {
            if (string.IsNullOrEmpty(dataBaseTimeSpan))
                return 0;

            var timeSpan = TimeSpanFromString(dataBaseTimeSpan);

            // REFA value in minutes. For example, "01:30:00" is 5,400,000 ms / 60000 = 90.
            return Convert.ToDecimal(timeSpan.TotalMilliseconds) / MilisecondsPerMinute;
        }
        public static string MaskTextFormat(string dataBaseTimeSpan, string mask)
        {
            string returnedString;
            // First picks the placeholder returned for empty input for each mask.
            switch (mask)
            {
                case "((\\d{0,5}:[0-5]\\d:[0-5]\\d)|((\\d{0,5}:[0-5]\\d:[0-5]\\d)[.]\\d\\d\\d))":
                    returnedString = @"00:00:00";
                    break;
                case "n4":
                    returnedString = @"0,0000";
                    break;
                case "n3":
                    returnedString = @"0,000";
                    break;
                default:
                    returnedString = "0";
                    break;
            }
            // With a value, the regex mask returns the text unchanged, "n4" returns decimal hours,
            // "n3" returns REFA minutes, and any other mask returns a fixed message.
            if (!string.IsNullOrEmpty(dataBaseTimeSpan))
            {
                switch (mask)
                {
                    case "((\\d{0,5}:[0-5]\\d:[0-5]\\d)|((\\d{0,5}:[0-5]\\d:[0-5]\\d)[.]\\d\\d\\d))":
                        returnedString = dataBaseTimeSpan;
                        break;
                    case "n4":
                        returnedString = DecimalFromString(dataBaseTimeSpan).ToString();
                        break;
                    case "n3":
                        returnedString = StringToRefa(dataBaseTimeSpan).ToString();
                        break;
                    default:
                        returnedString = @"Brak wartości";
                        break;
                }
            }
            return returnedString;
        }
        public static TimeSpan TimeSpanFromDecimal(decimal value)
        {
            // Splits decimal hours into parts, with no days component. For example, 2.75 gives
            // hours 2, fractional part 0.75 × 60 = 45 minutes, and 0 seconds and milliseconds, so
            // 02:45:00.
            var hours = IntFromDecimal(GetRounded(value, 5));
            var minutes = IntFromDecimal(GetRounded(MinutesFromDecimal(value), 5));
            var seconds = IntFromDecimal(GetRounded(SecondsFromDecimal(value), 5));
            var milisiconds = IntFromDecimal(GetRounded(MilisecondsFromDecimal(value), 5));

            return new TimeSpan(0, hours, minutes, seconds, milisiconds);
        }
        public static string DataBaseTimeSpan(decimal value)
        {
            return TimeSpanToString(TimeSpanFromDecimal(value));
        }

        // Używać tego sposobu wyliczanie mamy pewność, że poprawnie zaokrągli czas operacji.
        public static decimal ProcessesPerHourFromDecimal(decimal value)
        {
            // Goes through the rounded TimeSpan first. For example, 0.25 hours becomes 15 minutes,
            // and 60 / 15 = 4 processes per hour.
            return ProcessesPerHourFromTimeSpan(TimeSpanFromDecimal(value));
        }

        private static decimal ProcessesPerHourFromTimeSpan(TimeSpan timeSpan)
        {
            // Zero or negative durations return 0 to avoid dividing by zero.
            if (timeSpan.TotalMilliseconds <= 0) return 0;
            return MinutesPerHour / Convert.ToDecimal(timeSpan.TotalMinutes);
        }
        /// <summary>
        /// Passes the masked text through, or returns "00:00:00" for null or empty.
        /// </summary>
        public static string DataBaseTimeSpan(string maskTimeSpan)
        {
            if (!string.IsNullOrEmpty(maskTimeSpan))
                return maskTimeSpan;
            return "00:00:00";
        }

        // Poprawiamy sposób wyliczania wartości do postaci znormalizowanej.
        public static string TimeStringFromRefa(decimal refa)
        {
            return TimeSpanToString(TimeSpanFromRefa(refa));
        }

        // Poprawiamy sposób wyliczania wartości do postaci znormalizowanej.
        public static TimeSpan TimeSpanFromRefa(decimal refa)
        {
            // REFA minutes are converted to seconds. For example, 1.5 becomes 90 s, shown as
            // 00:01:30.000. Zero or negative values give an empty TimeSpan.
            return refa <= 0 ? new TimeSpan() : TimeSpan.FromSeconds((double)(refa * SecondsPerMinute));
        }

        // Używać tego sposobu wyliczania mamy pewność, że poprawnie zaokrągli czas operacji.
        public static decimal ProcessesPerHourFromRefa(decimal refa)
        {
            // For example, a REFA value of 15 minutes gives 60 / 15 = 4 per hour.
            // RefaFromProcessPerHour is the inverse, 60 / 4 = 15.
            return refa <= 0 ? 0 : MinutesPerHour / refa;
        }
        public static decimal RefaFromProcessPerHour(decimal processesPerHour)
        {
            return processesPerHour <= 0 ? 0 : MinutesPerHour / processesPerHour;
        }

        // Używać tego sposobu wyliczania mamy pewność, że poprawnie zaokrągli czas operacji.
        public static string TimeStringFromProcessPerHour(decimal processesPerHour)
        {
            // The time of one process in hours. For example, 4 per hour gives 0.25 hours, shown as
            // 00:15:00.000.
            return processesPerHour <= 0 ? "00:00:00" : TimeSpanToString(TimeSpanFromDecimal(1 / processesPerHour));
        }

        #region Prywatne funkcje
        public static string TimeSpanToString(TimeSpan val)
        {
            // The day prefix appears only when Days is nonzero, as in "1.02:00:00.000". Otherwise
            // the format is "02:00:00.000".
            return val.Days != 0
                ? $"{val.Days}.{val.Hours:00}:{val.Minutes:00}:{val.Seconds:00}.{val.Milliseconds:000}"
                : $"{val.Hours:00}:{val.Minutes:00}:{val.Seconds:00}.{val.Milliseconds:000}";
        }
        private static int IntFromDecimal(Decimal val)
        {
            // The cast truncates toward zero, so the fractional part is dropped rather than
            // rounded.
            return (int)val;
        }
        private static Decimal MinutesFromDecimal(Decimal val)
        {
            return GetFractalFromDecimal(val, MinutesPerHour);
        }
        private static Decimal SecondsFromDecimal(Decimal val)
        {
            return GetFractalFromDecimal(MinutesFromDecimal(val), SecondsPerMinute);
        }
        /// <summary>
        /// Each level takes the fractional part of the previous level. Seconds come from the
        /// minutes remainder, and milliseconds from the seconds remainder.
        /// </summary>
        private static Decimal MilisecondsFromDecimal(Decimal value)
        {
            return GetFractalFromDecimal(SecondsFromDecimal(value), MilisecondsPerSecond);
        }
        private static Decimal GetFractalFromDecimal(Decimal valueInDecimal, Decimal multiplier)
        {
            // The fractional part times the multiplier, rounded to 15 places to suppress decimal
            // noise. For example, 2.75 with multiplier 60 gives 45.
            return GetRounded(multiplier * (valueInDecimal - Math.Truncate(valueInDecimal)), 15);
        }
        private static Decimal GetRounded(decimal value, int decimalNumber)
        {
            // Midpoints round away from zero, so 0.5 at zero places becomes 1 rather than 0.
            return Math.Round(value, decimalNumber, MidpointRounding.AwayFromZero);
        }
        #endregion
    }

}
