using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.Units
{
    public static class UnitExtensions
    {

        /// <summary>
        /// Imperial results keep three decimals and metric results two, so a round trip can drift
        /// by the last digit.
        /// </summary>
        public const int ImperialConversionResultPrecision = 3;
        public const int MetricConversionResultPrecision = 2;

        /// <summary>
        ///     Converts a value in a specific <see cref="IUnit" /> to metric or imperial depending on the <see cref="UnitSystem" />
        /// </summary>
        /// <param name="unit">Based on what unit to convert.</param>
        /// <param name="metricValue">Which value to convert.</param>
        /// <param name="unitSystem">Convert to which <see cref="UnitSystem" />?</param>
        /// <returns>The converted value.</returns>
        public static double FromMetric(this IUnit unit, double metricValue, UnitSystem unitSystem)
        {
            // A null unit leaves the value unchanged, and so does the metric system.
            return unit == null ? metricValue : unitSystem == UnitSystem.Metric ? metricValue : unit.ToImperial(metricValue);
        }

        /// <summary>
        ///     Convert a <see cref="Size" /> into the correct <see cref="UnitSystem" />.
        /// </summary>
        /// <param name="unitSystem">System to convert into.</param>
        /// <returns>The converted value.</returns>
        public static Size FromMetric(this Size size, UnitSystem unitSystem)
        {
            // Size is copied and each axis is converted with the length unit (mm to in), so X, Y
            // and Z must all be millimetres.
            if (unitSystem == UnitSystem.Metric) return size;

            var convertedSize = size;
            convertedSize = convertedSize with { X = UnitSets.Length.ToImperial(size.X) };
            convertedSize = convertedSize with { Y = UnitSets.Length.ToImperial(size.Y) };
            convertedSize = convertedSize with { Z = UnitSets.Length.ToImperial(size.Z) };
            return convertedSize;
        }

        /// <summary>
        ///     Converts a value in a specific <see cref="UnitSystem" /> to its metric value.
        /// </summary>
        /// <param name="unit">Based on what unit to convert.</param>
        /// <param name="value">Which value to convert.</param>
        /// <param name="unitSystem">Converts from which <see cref="UnitSystem" />?</param>
        /// <returns>The converted value.</returns>
        public static double AsMetric(this IUnit unit, double value, UnitSystem unitSystem)
        {
            return unit == null ? value : unitSystem == UnitSystem.Metric ? value : unit.ToMetric(value);
        }

        /// <summary>
        ///     Converts a value in a specific <see cref="UnitSystem" /> to its imperial value.
        /// </summary>
        /// <param name="unit">Based on what unit to convert.</param>
        /// <param name="value">Which value to convert.</param>
        /// <param name="unitSystem">Converts from which <see cref="UnitSystem" />?</param>
        /// <returns>The converted value.</returns>
        public static double AsImperial(this IUnit unit, double value, UnitSystem unitSystem)
        {
            return unit == null ? value : unitSystem == UnitSystem.Imperial ? value : unit.ToImperial(value);
        }

        /// <summary>
        ///     Convert a <see cref="Size" /> object into the correct <see cref="UnitSystem" />.
        /// </summary>
        /// <param name="unitSystem">Unit to convert to</param>
        /// <returns>The converted value.</returns>
        public static Size AsMetric(this Size size, UnitSystem unitSystem)
        {
            // Only the Imperial branch converts. Inches come back as millimetres rounded to two
            // decimals.
            if (unitSystem == UnitSystem.Metric) return size;

            var convertedSize = size;
            convertedSize = convertedSize with { X = UnitSets.Length.ToMetric(size.X) };
            convertedSize = convertedSize with { Y = UnitSets.Length.ToMetric(size.Y) };
            convertedSize = convertedSize with { Z = UnitSets.Length.ToMetric(size.Z) };
            return convertedSize;
        }

        /// <summary>
        ///     Converts a value from metrics into imperial.
        /// </summary>
        /// <param name="unit">On which unit base the conversion.</param>
        /// <param name="metricValue">Which value to convert.</param>
        /// <returns>The converted value.</returns>
        public static double ToImperial(this IUnit unit, double metricValue)
        {
            // The factor maps metric to imperial by multiplying. For example 100 mm × 0.0393700787
            // gives 3.937 in after rounding to three places.
            return unit == null
                    ? metricValue
                    : Math.Round(metricValue * unit.FromMetricsConversionFactor, ImperialConversionResultPrecision)
                ;
        }

        /// <summary>
        ///     Converts a value from imperial into metric.
        /// </summary>
        /// <param name="unit">On which unit base the conversion.</param>
        /// <param name="imperialValue">Which value to convert.</param>
        /// <returns>The converted value.</returns>
        public static double ToMetric(this IUnit unit, double imperialValue)
        {
            // This divides by the same factor. For example 3.937 in / 0.0393700787 gives 100.0 mm
            // after rounding to two places.
            return unit == null
                    ? imperialValue
                    : Math.Round(imperialValue / unit.FromMetricsConversionFactor, MetricConversionResultPrecision)
                ;
        }

        /// <summary>
        ///     Get the string representation of the appropriate unit.
        /// </summary>
        /// <param name="unit">On which unit base.</param>
        /// <param name="unitSystem">Which unit to return. Metric or imperial</param>
        /// <returns>The unit as string.</returns>
        public static string GetAbbreviation(this IUnit unit, UnitSystem unitSystem)
        {
            // Any system other than Imperial yields the metric abbreviation. A null unit throws
            // here, unlike the conversion methods.
            return unitSystem == UnitSystem.Imperial ? unit.ImperialAbbreviation : unit.MetricAbbreviation;
        }

        /// <summary>
        ///     Get the string representation of the appropriate unit.
        /// </summary>
        /// <param name="unitGroup"></param>
        /// <param name="unitSystem">On which unit base.</param>
        /// <param name="relativeUnitType">Measurement unit</param>
        /// <returns>The unit as string.</returns>
        public static string GetAbbreviation(this IUnitGroup unitGroup, UnitSystem unitSystem,
            RelativeUnitType relativeUnitType)
        {
            var unit = GetByRelativeUnitType(unitGroup, relativeUnitType);
            return unit.GetAbbreviation(unitSystem);
        }

        public static IUnit GetByRelativeUnitType(this IUnitGroup unitGroup, RelativeUnitType relativeUnitType)
        {
            // Any type other than Length or Area, including unknown enum values, falls back to the
            // single unit.
            return relativeUnitType switch
                {
                    RelativeUnitType.Length => unitGroup.LengthBased,
                    RelativeUnitType.Area => unitGroup.AreaBased,
                    _ => unitGroup.Single
                }
                ;
        }

        /// <summary>
        ///     Will based on the give inputValue and unitSystem will return a string with the correct unit for reading.
        /// </summary>
        /// <param name="inputValue">The double value to be returned as string.</param>
        /// <param name="unitSystem">In what unit system the value should be based.</param>
        /// <returns>The value as string in the correct unit system.</returns>
        public static string AsStringInUnitSystem(this double inputValue, UnitSystem unitSystem)
        {
            // The value is rounded to one decimal first, so imperial fractions only ever see
            // tenths, for example 2.35 becomes 2.4 and then 2 1/2.
            return unitSystem == UnitSystem.Metric ? Math.Round(inputValue, 1).ToString() : Math.Round(inputValue, 1).ToFractions();
        }

        /// <summary>
        ///     Converts a double value to a fractional representation so that for example from 2.5 to 2 1/2.
        /// </summary>
        /// <param name="value">The double value to be converted.</param>
        /// <param name="fracBase">
        ///     The base in wich the fraction will be displayed. If 4 then the fraction parts will be x/4
        ///     (3/4). If 8 then x/8 (3/8) and so forth
        /// </param>
        /// <returns>Fractional representation of value</returns>
        public static string GetImpFractions(this double value, int fracBase = 8)
        {
            // The slots are the whole part, the numerator and the denominator. With no fractional
            // part the result reads "n 0/0".
            int[] parts = new int[3];

            parts[0] = (int)Math.Truncate(value); // the whole
            var frac = value - parts[0]; // we want to round this value to 1/8 s
            frac *= fracBase;
            double def = fracBase;
            if (frac > 0)
            {
                // This halves both terms while the scaled fraction stays even. For example 0.5
                // with base 8 becomes 4/8, then 2/4, then 1/2.
                while (frac % 2 == 0)
                {
                    frac /= 2;
                    def /= 2;
                }

                // if division is just 1/1 then just increase whole part by 1
                if (frac == 1 && def == 1)
                {
                    parts[0] += 1;
                    frac = 0;
                    def = 0;
                }

                // Truncation drops any remainder that does not land exactly on a base step, so 0.3
                // with base 8 (2.4/8) shows as 2/8 → 1/4 only after the halving loop.
                parts[1] = (int)Math.Truncate(frac);
                parts[2] = (int)Math.Truncate(def);
            }

            var res = $"{parts[0]} {parts[1]}/{parts[2]}";

            return res;
        }

        /// <summary>
        ///     Converts numbers to fractions
        /// </summary>
        /// <param name="number">The number to convert to fractions</param>
        /// <param name="precision">the division for the fraction - by default it's 4.</param>
        /// <returns>Fractional representation of value</returns>
        public static string ToFractions(this double number, int precision = 4)
        {
            RoundToMixedFraction(number, precision, out var whole, out var numerator, out var denominator);
            var output = $"{whole}";
            // A zero whole part prints the fraction alone, keeping the sign of a negative value.
            if (whole != 0)
            {
                if (numerator > 0)
                {
                    output = $"{whole} {numerator}/{denominator}";
                }
            }
            else
            {
                if (numerator > 0)
                {
                    output = $"{(number < 0 ? "-" : "")}{numerator}/{denominator}";
                }
            }
            return output;
        }

        /// <summary>
        /// Rounds the absolute fractional part to the nearest step of 1/accuracy and reduces it. A
        /// fraction that rounds up to a full step carries into the whole part.
        /// </summary>
        private static void RoundToMixedFraction(double input, int accuracy, out int whole, out int numerator,
            out int denominator)
        {
            double dblAccuracy = accuracy;

            whole = (int)Math.Truncate(input);
            var fraction = Math.Abs(input - whole);

            if (fraction == 0)
            {
                numerator = 0;
                denominator = 1;
                return;
            }

            // This finds the first step at or above the fraction. For example 0.3 with accuracy 4
            // gives 2, because 2/4 ≥ 0.3.
            var wholeFraction = Enumerable.Range(0, accuracy + 1)
                .SkipWhile(e => (e / dblAccuracy) < fraction)
                .First();

            double lowerFraction = wholeFraction / dblAccuracy;
            // Despite its name, this is the step just below the fraction. The comparison moves
            // down when that step is strictly closer, so ties round up.
            double higherFraction = (wholeFraction - 1) / dblAccuracy;

            if ((fraction - higherFraction) < (lowerFraction - fraction))
            {
                wholeFraction--;
            }

            // Rounding up to accuracy/accuracy means a whole unit. For example 2.9 with accuracy 4
            // becomes 3.
            if (wholeFraction == accuracy)
            {
                whole += input < 0 ? -1 : 1;
                numerator = 0;
                denominator = 1;
                return;
            }

            // This reduces the fraction, so 2/4 becomes 1/2.
            var gcd = GCD(wholeFraction, accuracy);
            numerator = wholeFraction / gcd;
            denominator = accuracy / gcd;
        }

        private static int GCD(int a, int b)
        {
            return b == 0 ? a : GCD(b, a % b);
        }
    }
}
